/*
 * Registers three rain indicators for a RainGauge, each with a one-day default aggregation period,
 * and supplies their compute functions. Build creates each ScalarIndicator from a name, a
 * localized label, a quantity and a compute delegate, then registers it with the indicator
 * manager. Each compute function validates its inputs and reads the gauge's precipitation samples
 * for the context's compute period at the context's snapshot time. It then reduces those samples
 * into buckets of the context's aggregation period, either by summing them or through the
 * RainIntensity extension.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.StandardIndicators;

/// <summary>
/// Default indicators for <c>RainGauge</c>
/// </summary>
public class RainGaugeIndicators : IIndicatorFactory
{
    /// <summary>
    /// The <see cref="RainIncrementalAccumulation" /> indicator for <see cref="RainGauge" />
    /// </summary>
    public static readonly string RainIncrementalAccumulationIndicator = "RainIncrementalAccumulation";

    /// <summary>
    /// The <see cref="RainIntensity" /> indicator for <see cref="RainGauge" />
    /// </summary>
    public static readonly string RainIntensityIndicator = "RainIntensity";

    /// <summary>
    /// The <see cref="RainAccumulation" /> indicator for <see cref="RainGauge" />
    /// </summary>
    public static readonly string RainAccumulationIndicator = "RainGaugeAccumulation";

    /// <inheritdoc />
    public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
    {
        // Both arguments are checked before any indicator is created, so a null argument fails
        // before anything is registered.
        ValidationHelper.IsNotNull(indicatorManager);
        ValidationHelper.IsNotNull(serviceProvider);

        var rainIntensityIndicator = ScalarIndicator.Create<RainGauge>(RainIncrementalAccumulationIndicator, LocalizableString.FromResource(() => IndicatorsResources.RainIncrementalAccumulation), StandardQuantities.Rain, ComputeIncrementalRainAccumulation);
        // With a one-day default and Sum aggregation, the indicator yields daily totals unless the
        // context asks for another period.
        rainIntensityIndicator.DefaultAggregationPeriod = TimeSpan.FromDays(1.0d);
        indicatorManager.Register(rainIntensityIndicator);

        // The variable is reused for the intensity indicator because the previous instance has
        // already been registered.
        rainIntensityIndicator = ScalarIndicator.Create<RainGauge>(RainIntensityIndicator, LocalizableString.FromResource(() => IndicatorsResources.RainIntensity), StandardQuantities.IncomingRainIntensity, ComputeRainIntensity);
        rainIntensityIndicator.DefaultAggregationPeriod = TimeSpan.FromDays(1.0d);
        indicatorManager.Register(rainIntensityIndicator);

        var rainAccumulationIndicator = ScalarIndicator.Create<RainGauge>(RainAccumulationIndicator, LocalizableString.FromResource(() => IndicatorsResources.RainGaugeAccumulation), StandardQuantities.Rain, ComputeRainAccumulation);
        rainAccumulationIndicator.DefaultAggregationPeriod = TimeSpan.FromDays(1.0d);
        indicatorManager.Register(rainAccumulationIndicator);
    }

    /// <summary>
    /// Rain total per aggregation bucket over the compute period. For example, a two-day compute
    /// period with the one-day default gives two samples, each the sum of that day's precipitation
    /// samples.
    /// </summary>
    internal static async Task<IEnumerable<DataSample<double>>> ComputeRainAccumulation(RainGauge instance, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(instance);
        // The series is checked on its own because the fetch below dereferences it.
        ValidationHelper.IsNotNull(instance.PrecipitationTimeSeries);
        ValidationHelper.IsNotNull(context);

        // The snapshot time from the context is passed unchanged to the series read.
        var precipitationSamples = await instance.PrecipitationTimeSeries.GetDataSamplesAsync(context.ComputePeriod.StartTime, context.ComputePeriod.EndTime, snapshot: context.SnapshotTime);

        // Buckets span AggregationPeriod between the compute period's start and end, and Sum adds
        // the samples that fall in each bucket.
        return precipitationSamples.AggregateDataSamples(context.ComputePeriod.StartTime, context.ComputePeriod.EndTime, context.AggregationPeriod, AggregationFunction.Sum);

    }

    /// <summary>
    /// Rain per aggregation bucket: the per-interval precipitation samples in each bucket are
    /// summed. For example, samples 1, 3 and 4 in one bucket give 8.
    /// </summary>
    internal static async Task<IEnumerable<DataSample<double>>> ComputeIncrementalRainAccumulation(RainGauge instance, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(instance);
        ValidationHelper.IsNotNull(instance.PrecipitationTimeSeries);
        ValidationHelper.IsNotNull(context);

        var precipitationSamples = await instance.PrecipitationTimeSeries.GetDataSamplesAsync(context.ComputePeriod.StartTime, context.ComputePeriod.EndTime, snapshot: context.SnapshotTime);

        // Uses the same range, bucket length and Sum as ComputeRainAccumulation, so both give
        // equal values for the same inputs.
        return precipitationSamples.AggregateDataSamples(context.ComputePeriod.StartTime, context.ComputePeriod.EndTime, context.AggregationPeriod, AggregationFunction.Sum);

    }

    /// <summary>
    /// Intensity per aggregation bucket, derived by the RainIntensity extension from the raw
    /// precipitation samples rather than by a plain aggregation function.
    /// </summary>
    internal static async Task<IEnumerable<DataSample<double>>> ComputeRainIntensity(RainGauge instance, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(instance);
        ValidationHelper.IsNotNull(instance.PrecipitationTimeSeries);
        ValidationHelper.IsNotNull(context);

        var precipitationSamples = await instance.PrecipitationTimeSeries.GetDataSamplesAsync(context.ComputePeriod.StartTime, context.ComputePeriod.EndTime, snapshot: context.SnapshotTime);

        // Uses the same start, end and bucket length as the accumulation indicators, so intensity
        // buckets line up with their sum buckets.
        return precipitationSamples.RainIntensity(context.ComputePeriod.StartTime, context.ComputePeriod.EndTime, context.AggregationPeriod);

    }

}
