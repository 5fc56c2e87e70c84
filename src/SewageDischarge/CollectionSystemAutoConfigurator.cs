/*
 * For every collection system, adds or removes twelve attached series: one flow series and one
 * volume series for each of six computation switches on the single area spillover model. An
 * enabled switch gets or creates its series by tag and assigns a model source and a standard
 * quantity; a disabled switch deletes any series found under that tag. Nothing is done when there
 * is no model, or when the cubic-metre volume or the cubic-metre-per-second flow quantity is
 * missing.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.AutoConfigurators;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.SewageDischarge.Entities;
using FendaVia.Influx.Monitoring.SewageDischarge.Indicators;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

public sealed class CollectionSystemAutoConfigurator : IConfigurationVersionAutoConfigurator
{
	/// <summary>
	/// These tags are the only link between a collection system and its attached series here:
	/// lookup, creation and deletion all use them. Changing a value means series stored under the
	/// old tag are no longer found or deleted by this code.
	/// </summary>
	internal static readonly string SewerNetworkSpilledFlowTag = "SewerNetworkSpilledFlow";
	internal static readonly string SewerNetworkModelSpilledFlowTag = "SewerNetworkModelSpilledFlow";
	internal static readonly string StormWaterSpilledFlowTag = "StormWaterSpilledFlow";
	internal static readonly string StormWaterModelSpilledFlowTag = "StormWaterModelSpilledFlow";
	internal static readonly string WaterResourceSpilledflowTag = "WaterResourceSpilledflow";
	internal static readonly string WaterResourceModelSpilledflowTag = "WaterResourceModelSpilledflow";
	internal static readonly string VolumeOfSewerNetworkSpilledFlowTag = "VolumeOfSewerNetworkSpilledFlow";
	internal static readonly string VolumeOfSewerNetworkModelSpilledFlowTag = "VolumeOfSewerNetworkModelSpilledFlow";
	internal static readonly string VolumeOfStormWaterSpilledFlowTag = "VolumeOfStormWaterSpilledFlow";
	internal static readonly string VolumeOfStormWaterModelSpilledFlowTag = "VolumeOfStormWaterModelSpilledFlow";
	internal static readonly string VolumeOfWaterResourceSpilledflowTag = "VolumeOfWaterResourceSpilledflow";
	internal static readonly string VolumeOfWaterResourceModelSpilledflowTag = "VolumeOfWaterResourceModelSpilledflow";

	public void Configure(IAutoConfigurationVersionContext context)
	{
		var collectionSystems = context.Entities.OfType<CollectionSystemBase>();
		// SingleOrDefault throws if more than one model exists. A missing model skips all
		// registration, so series appear only after a model has been added, such as the one
		// AreaSpilloverAutoConfigurator creates.
		var areaSpilloverModel = context.Entities.GetAll<AreaSpilloverModel>().SingleOrDefault();
		if (areaSpilloverModel is null)
		{
			return;
		}

		var volumeQuantity = context.GetQuantity(StandardQuantities.VolumeM3);
		var flowQuantity = context.GetQuantity(StandardQuantities.FlowCubicMeterPerSecond);
		// Every call below needs one of these two quantities, so a missing one stops all
		// registration rather than leaving only some series configured.
		if (volumeQuantity is null || flowQuantity is null)
		{
			return;
		}

		foreach (var collectionSystem in collectionSystems)
		{
			RegisterAttachedSeries(context, areaSpilloverModel, collectionSystem, volumeQuantity, flowQuantity);
		}
	}

	/// <summary>
	/// Each of the six switches drives a pair of calls: the flow tag with the flow quantity and the
	/// volume tag with the volume quantity. Turning a switch off therefore removes both series of
	/// its pair on the next run.
	/// </summary>
	private void RegisterAttachedSeries(
		IAutoConfigurationVersionContext context,
		AreaSpilloverModel areaSpillover,
		CollectionSystemBase collectionSystem,
		StandardQuantity volumeQuantity,
		StandardQuantity flowQuantity)
	{
		// SewerNetworkSpilledFlow and VolumeOfSewerNetworkSpilledFlow series
		AddOrDeleteSerie(areaSpillover.SewerNetworkFlowAndVolumeComputationEnabled, context, collectionSystem, SewerNetworkSpilledFlowTag, IndicatorsResources.SewerNetworkSpilledFlow, flowQuantity);
		AddOrDeleteSerie(areaSpillover.SewerNetworkFlowAndVolumeComputationEnabled, context, collectionSystem, VolumeOfSewerNetworkSpilledFlowTag, IndicatorsResources.VolumeOfSewerNetworkSpilledFlow, volumeQuantity);
		// SewerNetworkModelSpilledFlow and VolumeOfSewerNetworkModelSpilledFlow series
		AddOrDeleteSerie(areaSpillover.SewerNetworkModelOnlyFlowAndVolumeComputationEnabled, context, collectionSystem, SewerNetworkModelSpilledFlowTag, IndicatorsResources.SewerNetworkModelSpilledFlow, flowQuantity);
		AddOrDeleteSerie(areaSpillover.SewerNetworkModelOnlyFlowAndVolumeComputationEnabled, context, collectionSystem, VolumeOfSewerNetworkModelSpilledFlowTag, IndicatorsResources.VolumeOfSewerNetworkModelSpilledFlow, volumeQuantity);
		// StormWaterSpilledFlow and VolumeOfStormWaterSpilledFlow series
		AddOrDeleteSerie(areaSpillover.StormWaterFlowAndVolumeComputationEnabled, context, collectionSystem, StormWaterSpilledFlowTag, IndicatorsResources.StormwaterSpilledFlow, flowQuantity);
		AddOrDeleteSerie(areaSpillover.StormWaterFlowAndVolumeComputationEnabled, context, collectionSystem, VolumeOfStormWaterSpilledFlowTag, IndicatorsResources.VolumeOfStormwaterSpilledFlow, volumeQuantity);
		// StormWaterModelSpilledFlow and VolumeOfStormWaterModelSpilledFlow series
		AddOrDeleteSerie(areaSpillover.StormWaterModelOnlyFlowAndVolumeComputationEnabled, context, collectionSystem, StormWaterModelSpilledFlowTag, IndicatorsResources.StormwaterModelSpilledFlow, flowQuantity);
		AddOrDeleteSerie(areaSpillover.StormWaterModelOnlyFlowAndVolumeComputationEnabled, context, collectionSystem, VolumeOfStormWaterModelSpilledFlowTag, IndicatorsResources.VolumeOfStormwaterModelSpilledFlow, volumeQuantity);
		// WaterResourceSpilledflow and VolumeOfWaterResourceSpilledflow series
		AddOrDeleteSerie(areaSpillover.WaterResourceFlowAndVolumeComputationEnabled, context, collectionSystem, WaterResourceSpilledflowTag, IndicatorsResources.WaterResourceSpilledFlow, flowQuantity);
		AddOrDeleteSerie(areaSpillover.WaterResourceFlowAndVolumeComputationEnabled, context, collectionSystem, VolumeOfWaterResourceSpilledflowTag, IndicatorsResources.VolumeOfWaterResourceSpilledFlow, volumeQuantity);
		// WaterResourceModelSpilledflow and VolumeOfWaterResourceModelSpilledflow series
		AddOrDeleteSerie(areaSpillover.WaterResourceModelOnlyFlowAndVolumeComputationEnabled, context, collectionSystem, WaterResourceModelSpilledflowTag, IndicatorsResources.WaterResourceModelSpilledFlow, flowQuantity);
		AddOrDeleteSerie(areaSpillover.WaterResourceModelOnlyFlowAndVolumeComputationEnabled, context, collectionSystem, VolumeOfWaterResourceModelSpilledflowTag, IndicatorsResources.VolumeOfWaterResourceModelSpilledFlow, volumeQuantity);
	}

	private void AddOrDeleteSerie(
		bool isSerieToBeAdded,
		IAutoConfigurationVersionContext context,
		CollectionSystemBase collectionSystem,
		string serieTag,
		string serieName,
		StandardQuantity serieQuantity)
	{
		// The same flag decides both directions, so the attached series for each tag follow the
		// model's current switch value on every run.
		if (isSerieToBeAdded)
		{
			// The series is fetched or created under its tag and then given a model source and a
			// standard quantity through the two Assign calls.
			var serie = context.GetOrCreateAttachedSeries(collectionSystem, serieTag, serieName);
			serie.AssignModelSourceIfNotConfigured();
			serie.AssignStandardQuantityIfNotConfigured(serieQuantity);
		}
		else
		{
			DeleteSerie(context, collectionSystem, serieTag);
		}
	}

	private void DeleteSerie(IAutoConfigurationVersionContext context, CollectionSystemBase collectionSystem, string serieTag)
	{
		// A missing series is not an error: a null lookup result just means there is nothing to
		// delete.
		var serie = context.GetAttachedSeries(collectionSystem, serieTag);
		if (serie is not null)
		{
			context.DeleteEntity(serie);
		}
	}
}
