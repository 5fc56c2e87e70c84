/*
 * Defines the computation type strings for spilled flow and spilled-flow volume across three weir
 * categories, along with the maps between them. One map turns each flow type into its volume type,
 * another turns each forecast type into its observed type, and four maps pick a flow variant by
 * weir type. Two arrays split the twelve flow types into observed and forecast groups, and two
 * private sets back the observed-flow and observed-volume checks.
 */
using FendaVia.Influx.Entities;
using System.Diagnostics.CodeAnalysis;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

[ExcludeFromCodeCoverage]
internal static class Constants
{
	/// <summary>
	/// Each category has four flow types formed by two independent "Model" markers, one after the
	/// category and one after "SpilledFlow". For example, SewerNetworkModelSpilledFlowType and
	/// SewerNetworkSpilledFlowModelType are different types. Every value equals its constant's
	/// name.
	/// </summary>
	internal const string SewerNetworkSpilledFlowType = "SewerNetworkSpilledFlowType";
	internal const string SewerNetworkModelSpilledFlowType = "SewerNetworkModelSpilledFlowType";
	internal const string SewerNetworkSpilledFlowModelType = "SewerNetworkSpilledFlowModelType";
	internal const string SewerNetworkModelSpilledFlowModelType = "SewerNetworkModelSpilledFlowModelType";

	/// <summary>
	/// The volume types mirror the four flow types of each category with a "VolumeOf" prefix.
	/// </summary>
	internal const string VolumeOfSewerNetworkSpilledFlowType = "VolumeOfSewerNetworkSpilledFlowType";
	internal const string VolumeOfSewerNetworkModelSpilledFlowType = "VolumeOfSewerNetworkModelSpilledFlowType";
	internal const string VolumeOfSewerNetworkSpilledFlowModelType = "VolumeOfSewerNetworkSpilledFlowModelType";
	internal const string VolumeOfSewerNetworkModelSpilledFlowModelType = "VolumeOfSewerNetworkModelSpilledFlowModelType";

	internal const string StormWaterSpilledFlowType = "StormWaterSpilledFlowType";
	internal const string StormWaterModelSpilledFlowType = "StormWaterModelSpilledFlowType";
	internal const string StormWaterSpilledFlowModelType = "StormWaterSpilledFlowModelType";
	internal const string StormWaterModelSpilledFlowModelType = "StormWaterModelSpilledFlowModelType";

	internal const string VolumeOfStormWaterSpilledFlowType = "VolumeOfStormWaterSpilledFlowType";
	internal const string VolumeOfStormWaterModelSpilledFlowType = "VolumeOfStormWaterModelSpilledFlowType";
	internal const string VolumeOfStormWaterSpilledFlowModelType = "VolumeOfStormWaterSpilledFlowModelType";
	internal const string VolumeOfStormWaterModelSpilledFlowModelType = "VolumeOfStormWaterModelSpilledFlowModelType";

	internal const string WaterResourceSpilledFlowType = "WaterResourceSpilledFlowType";
	internal const string WaterResourceModelSpilledFlowType = "WaterResourceModelSpilledFlowType";
	internal const string WaterResourceSpilledFlowModelType = "WaterResourceSpilledFlowModelType";
	internal const string WaterResourceModelSpilledFlowModelType = "WaterResourceModelSpilledFlowModelType";

	internal const string VolumeOfWaterResourceSpilledFlowType = "VolumeOfWaterResourceSpilledFlowType";
	internal const string VolumeOfWaterResourceModelSpilledFlowType = "VolumeOfWaterResourceModelSpilledFlowType";
	internal const string VolumeOfWaterResourceSpilledFlowModelType = "VolumeOfWaterResourceSpilledFlowModelType";
	internal const string VolumeOfWaterResourceModelSpilledFlowModelType = "VolumeOfWaterResourceModelSpilledFlowModelType";

	/// <summary>
	/// Maps each of the twelve flow types to its volume type by adding the prefix, e.g.
	/// StormWaterSpilledFlowModelType becomes VolumeOfStormWaterSpilledFlowModelType. Volume types
	/// are not keys here, so indexing with one throws KeyNotFoundException.
	/// </summary>
	internal static readonly Dictionary<string, string> ComputationTypeToVolumeComputationType = new()
	{
		{ SewerNetworkSpilledFlowType, VolumeOfSewerNetworkSpilledFlowType },
		{ SewerNetworkModelSpilledFlowType, VolumeOfSewerNetworkModelSpilledFlowType },
		{ SewerNetworkSpilledFlowModelType, VolumeOfSewerNetworkSpilledFlowModelType },
		{ SewerNetworkModelSpilledFlowModelType, VolumeOfSewerNetworkModelSpilledFlowModelType },
		{ StormWaterSpilledFlowType, VolumeOfStormWaterSpilledFlowType },
		{ StormWaterModelSpilledFlowType, VolumeOfStormWaterModelSpilledFlowType },
		{ StormWaterSpilledFlowModelType, VolumeOfStormWaterSpilledFlowModelType },
		{ StormWaterModelSpilledFlowModelType, VolumeOfStormWaterModelSpilledFlowModelType },
		{ WaterResourceSpilledFlowType, VolumeOfWaterResourceSpilledFlowType },
		{ WaterResourceModelSpilledFlowType, VolumeOfWaterResourceModelSpilledFlowType },
		{ WaterResourceSpilledFlowModelType, VolumeOfWaterResourceSpilledFlowModelType },
		{ WaterResourceModelSpilledFlowModelType, VolumeOfWaterResourceModelSpilledFlowModelType }};

	/// <summary>
	/// Removes only the trailing "Model" marker: both flow and volume forecast types are keys, e.g.
	/// VolumeOfSewerNetworkModelSpilledFlowModelType maps to
	/// VolumeOfSewerNetworkModelSpilledFlowType. Observed types are not keys.
	/// </summary>
	internal static readonly Dictionary<string, string> ModelTypeToObsType= new()
	{
		{ VolumeOfSewerNetworkSpilledFlowModelType, VolumeOfSewerNetworkSpilledFlowType },
		{ VolumeOfSewerNetworkModelSpilledFlowModelType, VolumeOfSewerNetworkModelSpilledFlowType },
		{ SewerNetworkSpilledFlowModelType, SewerNetworkSpilledFlowType },
		{ SewerNetworkModelSpilledFlowModelType, SewerNetworkModelSpilledFlowType },
		{ VolumeOfStormWaterSpilledFlowModelType, VolumeOfStormWaterSpilledFlowType },
		{ VolumeOfStormWaterModelSpilledFlowModelType, VolumeOfStormWaterModelSpilledFlowType },
		{ StormWaterSpilledFlowModelType, StormWaterSpilledFlowType },
		{ StormWaterModelSpilledFlowModelType, StormWaterModelSpilledFlowType },
		{ VolumeOfWaterResourceSpilledFlowModelType, VolumeOfWaterResourceSpilledFlowType },
		{ VolumeOfWaterResourceModelSpilledFlowModelType, VolumeOfWaterResourceModelSpilledFlowType },
		{ WaterResourceSpilledFlowModelType, WaterResourceSpilledFlowType },
		{ WaterResourceModelSpilledFlowModelType, WaterResourceModelSpilledFlowType }};

	/// <summary>
	/// The four weir maps choose one of a category's four flow variants, with Collector picking the
	/// SewerNetwork types. Each holds only Collector, StormWater and WaterResource, so indexing
	/// with any other WeirType value throws.
	/// </summary>
	internal static readonly Dictionary<WeirType, string> ComputationTypeForWeirType =
		new()
		{
			{ WeirType.Collector, SewerNetworkSpilledFlowType },
			{ WeirType.StormWater, StormWaterSpilledFlowType },
			{ WeirType.WaterResource, WaterResourceSpilledFlowType }
		};

	/// <summary>
	/// This map uses the variant carrying only the trailing Model marker.
	/// </summary>
	internal static readonly Dictionary<WeirType, string> ModelComputationTypeForWeirType =
		new()
		{
			{ WeirType.Collector, SewerNetworkSpilledFlowModelType },
			{ WeirType.StormWater, StormWaterSpilledFlowModelType },
			{ WeirType.WaterResource, WaterResourceSpilledFlowModelType }
		};

	/// <summary>
	/// This map uses the variant carrying only the Model marker after the category.
	/// </summary>
	internal static readonly Dictionary<WeirType, string> ComputationModelTypeForWeirType =
		new()
		{
			{ WeirType.Collector, SewerNetworkModelSpilledFlowType },
			{ WeirType.StormWater, StormWaterModelSpilledFlowType },
			{ WeirType.WaterResource, WaterResourceModelSpilledFlowType }
		};

	/// <summary>
	/// This map uses the variant carrying both Model markers.
	/// </summary>
	internal static readonly Dictionary<WeirType, string> ModelComputationModelTypeForWeirType =
		new()
		{
			{ WeirType.Collector, SewerNetworkModelSpilledFlowModelType },
			{ WeirType.StormWater, StormWaterModelSpilledFlowModelType },
			{ WeirType.WaterResource, WaterResourceModelSpilledFlowModelType }
		};

	/// <summary>
	/// Holds the six flow types without the trailing Model marker, including the category-Model
	/// variants. Together with ForecastComputationTypes it covers each of the twelve flow types
	/// once, but no volume type.
	/// </summary>
	internal static readonly string[] ObsComputationTypes =
	{
		StormWaterSpilledFlowType,
		SewerNetworkSpilledFlowType,
		WaterResourceSpilledFlowType,
		StormWaterModelSpilledFlowType,
		SewerNetworkModelSpilledFlowType,
		WaterResourceModelSpilledFlowType
	};

	internal static readonly string[] ForecastComputationTypes =
	{
		StormWaterSpilledFlowModelType,
		SewerNetworkSpilledFlowModelType,
		WaterResourceSpilledFlowModelType,
		StormWaterModelSpilledFlowModelType,
		SewerNetworkModelSpilledFlowModelType,
		WaterResourceModelSpilledFlowModelType
	};

	/// <summary>
	/// Unlike ObsComputationTypes, these sets hold only the three types with no Model marker at
	/// all. A type such as StormWaterModelSpilledFlowType therefore tests false in
	/// IsObservedFlowComputationType.
	/// </summary>
	private static readonly HashSet<string> ObservedFlowComputationTypes = new()
	{
		StormWaterSpilledFlowType,
		SewerNetworkSpilledFlowType,
		WaterResourceSpilledFlowType
	};

	private static readonly HashSet<string> ObservedVolumeComputationTypes = new()
	{
		VolumeOfStormWaterSpilledFlowType,
		VolumeOfSewerNetworkSpilledFlowType,
		VolumeOfWaterResourceSpilledFlowType
	};

	/// <summary>
	/// Exact, case-sensitive lookup in the set; a null argument returns false.
	/// </summary>
	internal static bool IsObservedVolumeComputationType(string computationType)
	{
		return ObservedVolumeComputationTypes.Contains(computationType);
	}

	internal static bool IsObservedFlowComputationType(string computationType)
	{
		return ObservedFlowComputationTypes.Contains(computationType);
	}
}
