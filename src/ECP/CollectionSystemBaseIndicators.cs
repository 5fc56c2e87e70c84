/*
 * Registers the standard indicator set for any CollectionSystemBase with an IIndicatorManager. The
 * set covers minimum flow; produced, ECP, waste-water, ECPM and total volumes; ECP validation
 * status; several volume ratios; a linear infiltration factor; a theoretical population
 * equivalent; and an hourly rain-over volume. Most flow and volume measures come as a pair: a
 * ScalarIndicator and an InstantIndicator that share a display label but have separate names and
 * compute methods on AreaIndicatorsComputation. Each indicator is created, optionally given a
 * default aggregation period, and then registered, so any configuration is in place before the
 * manager receives it.
 */
using System;
using System.Linq.Expressions;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Em2s;

namespace FendaVia.Influx.Monitoring.ECP
{
	/// <summary>
	/// Describes standard set of indicators related to a <see cref="CollectionSystemBase"/> and should be relevant
	/// for any child classes.
	/// </summary>
	public class CollectionSystemBaseIndicators : IIndicatorFactory
	{
		/// <summary>
		/// Builds and registers the indicators one by one in a fixed order, each typed to
		/// CollectionSystemBase, so they are computed for that entity type and its subclasses.
		/// </summary>
		public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
		{
			// Both arguments go through ValidationHelper.IsNotNull before any indicator is created
			// or registered.
			ValidationHelper.IsNotNull(indicatorManager);
			ValidationHelper.IsNotNull(serviceProvider);

			// One shared one-day span, assigned as DefaultAggregationPeriod to the scalar flow and
			// volume indicators and to the hourly rain-over volume, but not to the
			// validation-status scalar.
			TimeSpan daySpan = TimeSpan.FromDays(1);

			// Scalar minimum flow, measured in StandardQuantities.Flow; with the one-day default
			// set below, it is aggregated per day unless another period is chosen.
			ScalarIndicator areaMinimumFlowMediumIndicator = ScalarIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaMinimumFlow, LocalizableString.FromResource(() => IndicatorResources.MinimumFlow),
				StandardQuantities.Flow, AreaIndicatorsComputation.ComputeAreaMinimumFlow);
			// Set before Register so the indicator reaches the manager already configured.
			areaMinimumFlowMediumIndicator.DefaultAggregationPeriod = daySpan;
			indicatorManager.Register(areaMinimumFlowMediumIndicator);

			// The instant counterpart of minimum flow; like every InstantIndicator here, it gets
			// no DefaultAggregationPeriod.
			InstantIndicator areaMinimumFlowInstantIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaInstantMinimumFlow, LocalizableString.FromResource(() => IndicatorResources.MinimumFlow),
				StandardQuantities.Flow, AreaIndicatorsComputation.ComputeAreaInstantMinimumFlow);
			indicatorManager.Register(areaMinimumFlowInstantIndicator);

			// Produced volume follows the same pattern as minimum flow: a daily scalar plus an
			// instant indicator, both in StandardQuantities.Volume.
			ScalarIndicator areaProducedVolumeIndicator = ScalarIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaProducedVolume, LocalizableString.FromResource(() => IndicatorResources.ProducedVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeAreaProducedVolume);
			areaProducedVolumeIndicator.DefaultAggregationPeriod = daySpan;
			indicatorManager.Register(areaProducedVolumeIndicator);

			InstantIndicator areaProducedVolumeInstantIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaInstantProducedVolume, LocalizableString.FromResource(() => IndicatorResources.ProducedVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeAreaInstantProducedVolume);
			indicatorManager.Register(areaProducedVolumeInstantIndicator);

			// ECP volume pair, built the same way as the produced volume pair.
			ScalarIndicator areaEcpVolumeIndicator = ScalarIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaECPVolume, LocalizableString.FromResource(() => IndicatorResources.ECPVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeAreaECPVolume);
			areaEcpVolumeIndicator.DefaultAggregationPeriod = daySpan;
			indicatorManager.Register(areaEcpVolumeIndicator);

			InstantIndicator areaEcpInstantIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaInstantECPVolume, LocalizableString.FromResource(() => IndicatorResources.ECPVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeAreaInstantECPVolume);
			indicatorManager.Register(areaEcpInstantIndicator);

			// Validation-status indicators pass no quantity and use the asynchronous compute
			// methods; this scalar also leaves DefaultAggregationPeriod unset.
			ScalarIndicator areaEcpStatusIndicator = ScalarIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaECPVolumesValidationStatus, LocalizableString.FromResource(() => IndicatorResources.ECPVolumesValidationStatus),
				AreaIndicatorsComputation.ComputeAreaECPVolumesValidationStatusAsync);
			indicatorManager.Register(areaEcpStatusIndicator);

			// The name is a string literal rather than a member of AreaIndicatorsComputation, so
			// renaming this indicator means editing this literal.
			InstantIndicator areaEcpInstantStatusIndicator = InstantIndicator.Create<CollectionSystemBase>("AreaInstantECPVolumesValidationStatus", LocalizableString.FromResource(() => IndicatorResources.ECPVolumesValidationStatus),
				AreaIndicatorsComputation.ComputeAreaInstantECPVolumesValidationStatusAsync);
			indicatorManager.Register(areaEcpInstantStatusIndicator);

			// Waste-water volume pair: a daily scalar plus an instant indicator, both in
			// StandardQuantities.Volume.
			ScalarIndicator areaWasteWaterVolumeIndicator = ScalarIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaWasteWaterVolume, LocalizableString.FromResource(() => IndicatorResources.WasteWaterVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeAreaWasteWaterVolume);
			areaWasteWaterVolumeIndicator.DefaultAggregationPeriod = daySpan;
			indicatorManager.Register(areaWasteWaterVolumeIndicator);

			InstantIndicator areaWasteWaterVolumeInstantIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaInstantWasteWaterVolume, LocalizableString.FromResource(() => IndicatorResources.WasteWaterVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeAreaInstantWasteWaterVolume);
			indicatorManager.Register(areaWasteWaterVolumeInstantIndicator);

			// ECPM volume pair, with the same daily-scalar and instant structure as the other
			// volume pairs.
			ScalarIndicator areaEcpmVolumeIndicator = ScalarIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaECPMVolume, LocalizableString.FromResource(() => IndicatorResources.ECPMVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeAreaECPMVolume);
			areaEcpmVolumeIndicator.DefaultAggregationPeriod = daySpan;
			indicatorManager.Register(areaEcpmVolumeIndicator);

			InstantIndicator areaEcpmInstantIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaInstantECPMVolume, LocalizableString.FromResource(() => IndicatorResources.ECPMVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeAreaInstantECPMVolume);
			indicatorManager.Register(areaEcpmInstantIndicator);

			// The three ratio indicators that follow are instant-only, in
			// StandardQuantities.Percent, with no daily scalar counterpart.
			InstantIndicator parasiticClearWaterVolumeRatioIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.ParasiticClearWaterVolumeRatio, LocalizableString.FromResource(() => IndicatorResources.ParasiticClearWaterVolumeRatio),
				StandardQuantities.Percent, AreaIndicatorsComputation.ComputeParasiticClearWaterVolumeRatio);
			indicatorManager.Register(parasiticClearWaterVolumeRatioIndicator);

			InstantIndicator wasteWaterVolumeRatioIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.WasteWaterVolumeRatio, LocalizableString.FromResource(() => IndicatorResources.WasteWaterVolumeRatio),
				StandardQuantities.Percent, AreaIndicatorsComputation.ComputeWasteWaterVolumeRatio);
			indicatorManager.Register(wasteWaterVolumeRatioIndicator);

			InstantIndicator meteoricClearWaterVolumeRatioIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.MeteoricClearWaterVolumeRatio, LocalizableString.FromResource(() => IndicatorResources.MeteoricClearWaterVolumeRatio),
				StandardQuantities.Percent, AreaIndicatorsComputation.ComputeMeteoricClearWaterVolumeRatio);
			indicatorManager.Register(meteoricClearWaterVolumeRatioIndicator);

			// The linear infiltration factor passes no quantity argument, unlike the volume and
			// ratio indicators.
			InstantIndicator infiltrationRateInstantIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.LinearInfiltrationFactor, LocalizableString.FromResource(() => IndicatorResources.LinearInfiltrationFactor),
				AreaIndicatorsComputation.ComputeAreaLinearInfiltrationFactor);
			indicatorManager.Register(infiltrationRateInstantIndicator);

			// default(Quantity) is passed explicitly as the quantity, so this overload differs
			// from the one used for the infiltration factor above.
			InstantIndicator theoreticalPopulationEquivalentInstantIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.TheoreticalPopulationEquivalent, LocalizableString.FromResource(() => IndicatorResources.TheoreticalPopulationEquivalent),
				default(Quantity), AreaIndicatorsComputation.ComputeAreaInstantTheoreticalPopulationEquivalent);
			indicatorManager.Register(theoreticalPopulationEquivalentInstantIndicator);

			// Valid total volume ratio, instant-only and in percent like the other ratios.
			InstantIndicator validTotalVolumeRatioInstantIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.ValidTotalVolumeRatio, LocalizableString.FromResource(() => IndicatorResources.ValidTotalVolumeRatio),
				StandardQuantities.Percent, AreaIndicatorsComputation.ComputeValidTotalVolumeRatio);
			indicatorManager.Register(validTotalVolumeRatioInstantIndicator);

			// Total volume pair, following the daily-scalar plus instant pattern of the other
			// volumes.
			ScalarIndicator areaTotalVolumeIndicator = ScalarIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaTotalVolume, LocalizableString.FromResource(() => IndicatorResources.TotalVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeAreaTotalVolume);
			areaTotalVolumeIndicator.DefaultAggregationPeriod = daySpan;
			indicatorManager.Register(areaTotalVolumeIndicator);

			InstantIndicator areaTotalVolumeInstantIndicator = InstantIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.AreaInstantTotalVolume, LocalizableString.FromResource(() => IndicatorResources.TotalVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeAreaInstantTotalVolume);
			indicatorManager.Register(areaTotalVolumeInstantIndicator);

			// Hourly rain-over volume has only a scalar form, with no instant counterpart, and
			// takes the same one-day default period; its label comes from the
			// ComputeHourlyRainOverVolume resource.
			ScalarIndicator hourlyRainOverVolume = ScalarIndicator.Create<CollectionSystemBase>(AreaIndicatorsComputation.CollectionSewageSystemHourlyRainOverVolume, LocalizableString.FromResource(() => IndicatorResources.ComputeHourlyRainOverVolume),
				StandardQuantities.Volume, AreaIndicatorsComputation.ComputeHourlyRainOverVolume);
			hourlyRainOverVolume.DefaultAggregationPeriod = daySpan;
			indicatorManager.Register(hourlyRainOverVolume);
		}
	}
}
