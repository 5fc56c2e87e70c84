/*
 * Key built from an area id and a type string; equality and hash both use these two fields, so two
 * separately built keys reach the same dictionary entry.
 */
namespace FendaVia.Influx.Monitoring.SewageDischarge;

internal sealed class AreaSpilloverComputationDependenciesKey
{
	public AreaSpilloverComputationDependenciesKey(Guid areaId, string type)
	{
		AreaId = areaId;
		Type = type;
	}

	public Guid AreaId { get; set; }
	public string Type { get; set; }

	public override bool Equals(object? obj)
	{
		if (obj is not AreaSpilloverComputationDependenciesKey other)
		{
			return false;
		}

		return AreaId == other.AreaId &&
			   Type == other.Type;
	}

	// override object.GetHashCode
	public override int GetHashCode()
	{
		return HashCode.Combine(AreaId, Type);
	}
}
