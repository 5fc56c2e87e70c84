/*
 * Registers the pumping station indicators in an indicator manager, each keyed by one of the
 * string constants and bound to IPumpingStation. Each compute delegate only forwards the instance
 * and compute context to a matching method of PumpingStationIndicatorsComputation, which does the
 * actual computing. The five scalar indicators each get a one-day default aggregation period
 * before they are registered. The instant pumped-volume indicator is registered without one. Build
 * checks both arguments for null before creating anything.
 */
using System;

using FendaVia.Em2s;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring;
using FendaVia.Influx.Monitoring.StandardIndicators;

namespace FendaVia.Influx.Monitoring.StandardIndicators
{
    public class PumpingStationIndicators : IIndicatorFactory
    {
        public static readonly string EstimatedFlowIndicator = "EstimatedFlow";
        /// <summary>
        /// These string values match the keys in PumpIndicators, but here they name indicators of a
        /// pumping station rather than of a single pump.
        /// </summary>
        public static readonly string PumpingFunctioningTimeIndicator = "PumpingFunctioningTime";
        public static readonly string PumpingNumberStartsIndicator = "PumpingNumberStarts";
        public static readonly string PumpingNumberDefaultIndicator = "PumpingNumberDefault";
        public static readonly string PumpingNumberRunsIndicator = "PumpingNumberRuns";

        public static readonly string PumpedVolumeIndicator = "PumpedVolume";
        public static readonly string InstantPumpedVolumeIndicator = "InstantPumpedVolume";

        /// <summary>
        /// Registers the indicators in the <paramref name="indicatorManager"/>.
        /// </summary>
        public void Build(IIndicatorManager indicatorManager, Em2s.IServiceProvider serviceProvider)
        {
            ValidationHelper.IsNotNull(indicatorManager, null);
            ValidationHelper.IsNotNull(serviceProvider, null);

            // Functioning time and pumped volume are created with a quantity (time, volume). The
            // three counters below use the overload without one.
            ScalarIndicator functioningTime = ScalarIndicator.Create<IPumpingStation>(PumpingFunctioningTimeIndicator, 
                LocalizableString.FromResource(() => IndicatorsResources.PumpingFunctioningTime),
                StandardQuantities.Time, (instance, context) =>
                {
                    return PumpingStationIndicatorsComputation.ComputePumpFunctioningTime(instance, context);
                });
            // Each scalar indicator here gets one day as its default aggregation period before it
            // is passed to Register.
            functioningTime.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(functioningTime);

            ScalarIndicator numberStarts = ScalarIndicator.Create<IPumpingStation>(PumpingNumberStartsIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.PumpingNumberStarts),
                (instance, context) =>
                {
                    return PumpingStationIndicatorsComputation.ComputeNumberOfStarts(instance, context);
                });
            numberStarts.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(numberStarts);

            ScalarIndicator pumpedVolume = ScalarIndicator.Create<IPumpingStation>(PumpedVolumeIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.PumpedVolume),
                StandardQuantities.Volume, (instance, context) =>
                {
                    // The daily volume delegates to the method named ComputePumpedVolume24H, and
                    // its default period below is likewise one day.
                    return PumpingStationIndicatorsComputation.ComputePumpedVolume24H(instance, context);
                }
                );
            pumpedVolume.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(pumpedVolume);

            ScalarIndicator pumpingNumberDefault = ScalarIndicator.Create<IPumpingStation>(PumpingNumberDefaultIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.PumpingNumberDefault),
                (instance, context) =>
                {
                    return PumpingStationIndicatorsComputation.ComputeNumberOfDefaults(instance, context);
                });
            pumpingNumberDefault.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(pumpingNumberDefault);

            ScalarIndicator pumpingNumberRuns = ScalarIndicator.Create<IPumpingStation>(PumpingNumberRunsIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.PumpingNumberRuns),
                (instance, context) =>
                {
                    return PumpingStationIndicatorsComputation.ComputeNumberOfRuns(instance, context);
                });
            pumpingNumberRuns.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(pumpingNumberRuns);

            // The instant volume reuses the PumpedVolume resource as its display name, so it
            // differs from the daily volume indicator only by its key InstantPumpedVolume and its
            // indicator type.
            InstantIndicator instantPumpedVolume = InstantIndicator.Create<IPumpingStation>(InstantPumpedVolumeIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.PumpedVolume),
                StandardQuantities.Volume, (instance, context) =>
                {
                    return PumpingStationIndicatorsComputation.ComputeInstantPumpedVolume(instance, context);
                });
            // Unlike the five scalar indicators above, this instant indicator has no
            // DefaultAggregationPeriod set.
            indicatorManager.Register(instantPumpedVolume);
        }
    }
}
