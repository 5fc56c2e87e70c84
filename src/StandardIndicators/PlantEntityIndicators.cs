/*
 * Registers a daily rain accumulation scalar indicator for plant entities. The rain comes from the
 * raw rain series of the plant's nearest rain area ancestor in the default hierarchy. Samples are
 * integrated per compute period, and missing slots are replaced with zero.
 */
namespace FendaVia.Influx.Monitoring.StandardIndicators
{
    using FendaVia.Em2s;
    using FendaVia.Influx.Entities;
    using FendaVia.Influx.Indicators;
    using FendaVia.Influx.TimeSeries;

    /// <summary>
    /// Factory for plant entity indicators.
    /// </summary>
    public class PlantEntityIndicators : IIndicatorFactory
    {
        /// <summary>Name of the rain accumulation indicator.</summary>
        public static readonly string RainAccumulationIndicator = "RainAccumulation";

        /// <inheritdoc/>
        public void Build(IIndicatorManager indicatorManager, IServiceProvider serviceProvider)
        {
            _ = ValidationHelper.IsNotNull(indicatorManager);
            _ = ValidationHelper.IsNotNull(serviceProvider);

            ScalarIndicator rainAccumulation = ScalarIndicator.Create<PlantEntity>(
                RainAccumulationIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.RainAccumulation),
                StandardQuantities.Rainfall,
                static async (instance, context) => await ComputeRainAccumulation(instance, context));
            rainAccumulation.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            _ = indicatorManager.Register(rainAccumulation);
        }

        internal static async Task<IEnumerable<DataSample<double>>> ComputeRainAccumulation(PlantEntity instance, IIndicatorComputeContext context)
        {
            _ = ValidationHelper.IsNotNull(instance);
            _ = ValidationHelper.IsNotNull(context);

            // A plant with no rain area ancestor, or whose rain area has no raw rain series, gets
            // an empty result.
            RainArea? rainArea = context.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(instance);
            if (rainArea is not null)
            {
                ScalarTimeSeries? rainContributionWithDownStreamRainTimeSeries = rainArea.GetRawRainTimeSeries();

                if (rainContributionWithDownStreamRainTimeSeries is not null)
                {
                    ComputePeriod computePeriod = context.ComputePeriod;
                    // Uses GetDataSamplesAsync rather than the valid-samples call used by the
                    // synthesis indicator.
                    DataSample<double>[] rainSamples = await rainContributionWithDownStreamRainTimeSeries.GetDataSamplesAsync(computePeriod.StartTime, computePeriod.EndTime, true, flags: default, storeTime: context.SnapshotTime);

                    // Missing aggregated values become 0, so every period slot produced by the
                    // aggregation carries a number.
                    return InfluxDataSampleHelper.AggregateDataSamples(computePeriod, AggregationFunction.Integral, rainSamples).ReplaceMissing(0D);
                }
            }

            return Array.Empty<DataSample<double>>();
        }
    }
}
