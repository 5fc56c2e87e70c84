/*
 * Keeps a two-way index between (area id, type) keys and the scalar time series each key depends
 * on. Add fills both maps at once, and lookups read them by key, by series, or as one flat
 * distinct list. Clear empties both maps together so neither points at entries the other lacks.
 */
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

internal sealed class AreaSpilloverComputationDependencies
{
	private readonly Dictionary<AreaSpilloverComputationDependenciesKey, List<ScalarTimeSeries>> dependenciesSeriesByAreaTypeKey = new();
	private readonly Dictionary<ScalarTimeSeries, List<AreaSpilloverComputationDependenciesKey>> areaTypesBySerie = new();

	public void Clear()
	{
		dependenciesSeriesByAreaTypeKey.Clear();
		areaTypesBySerie.Clear();
	}

	public IReadOnlyList<KeyValuePair<AreaSpilloverComputationDependenciesKey, List<ScalarTimeSeries> >> Get()
	{
		return dependenciesSeriesByAreaTypeKey.ToList();
	}

	public void Add(Guid areaId, string type, ScalarTimeSeries dependency)
	{
		var dependenciesKey = new AreaSpilloverComputationDependenciesKey(
			areaId,
			type);

		if (dependenciesSeriesByAreaTypeKey.ContainsKey(dependenciesKey))
		{
			// No duplicate check on this side: adding the same series twice under one key lists it
			// twice.
			dependenciesSeriesByAreaTypeKey[dependenciesKey].Add(dependency);
		}
		else
		{
			dependenciesSeriesByAreaTypeKey.Add(dependenciesKey, new()
			{
				dependency
			});
		}

		if (areaTypesBySerie.ContainsKey(dependency))
		{
			// The reverse list stays duplicate-free, because the key compares equal by area id and
			// type.
			if (!areaTypesBySerie[dependency].Contains(dependenciesKey))
			{
				areaTypesBySerie[dependency].Add(dependenciesKey);
			}
		}
		else
		{
			areaTypesBySerie.Add(dependency, new()
			{
				dependenciesKey
			});
		}
	}

	public List<ScalarTimeSeries> GetDependencies(Guid areaId, string type)
	{
		var key = new AreaSpilloverComputationDependenciesKey(
			areaId,
			type);

		if (dependenciesSeriesByAreaTypeKey.ContainsKey(key))
		{
			// Returns the stored list itself, so a caller that modifies it changes the index; a
			// missing key yields a fresh empty list instead.
			return dependenciesSeriesByAreaTypeKey[key];
		}

		return Enumerable.Empty<ScalarTimeSeries>().ToList();
	}

	public List<AreaSpilloverComputationDependenciesKey> GetAreaTypeAssociationsForSerie(ScalarTimeSeries series)
	{
		if (areaTypesBySerie.ContainsKey(series))
		{
			return areaTypesBySerie[series];
		}

		return Enumerable.Empty<AreaSpilloverComputationDependenciesKey>().ToList();
	}

	public IEnumerable<ScalarTimeSeries> GetAllDependenciesTimeSeries()
	{
		// Flattens every key's list and keeps the first series per Id, so a series registered
		// under two keys appears once.
		return dependenciesSeriesByAreaTypeKey.SelectMany(kvp => kvp.Value).DistinctBy(kvp => kvp.Id);
	}
}
