using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

using FendaVia.Em2s;
using FendaVia.Em2s.Core;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.Monitoring.StandardIndicators;

/// <summary>
/// Default indicators for <c>StorageTank</c>
/// </summary>
public class StorageTankIndicators : IIndicatorFactory
{
    internal const string DynamicStoredVolume = "DynamicStoredVolume";

    internal const string InstantDynamicStoredVolume = "InstantDynamicStoredVolume";

    internal const string MaxStoredVolume = "MaxStoredVolume";

    internal const string InstantMaxStoredVolume = "InstantMaxStoredVolume";

    /// <summary>
    /// Returns the list of <see cref="DataSample{TValue}" /> corresponding to the maximum stored volume by comparing with the maximal volume. Quantity id is
    /// <see cref="StandardQuantities.IntensiveVolume" />.
    /// The implicit interval defined by <see cref="DataSample{TValue}.Period" /> begins at the begining of the consolidation period
    /// </summary>
    /// <param name="instance">The <c>StorageTank</c> containing the <see cref="ScalarTimeSeries" /> to compare.</param>
    /// <param name="context"><c>IIndicatorContext</c> instance.</param>
    /// <returns>The result of <see cref="DataSample{TValue}" />.</returns>
    public static Task<IEnumerable<DataSample<double>>> ComputeMaxStoredVolume(StorageTank instance, IIndicatorComputeContext context)
    {
        ValidationHelper.IsNotNull(instance);
        ValidationHelper.IsNotNull(context);

        // Each sample of the volume series is reduced with Max per bucket, and the per-series
        // results are then summed. With a single registered series, the sum returns that series'
        // maximum unchanged.
        var builder = ScalarIndicatorContextBuilder.Create(context)
                                                   .RegisterTimeSeries(instance.VolumeTimeSeries)
                                                   .ShouldBePositive()
                                                   .UseSamplesComputer(AggregationFunction.Max)
                                                   .UseSeriesComputer(AggregationFunction.Sum);

        var indicatorContext = builder.BuildIndicatorContext();
        var indicatorComputer = context.ServiceProvider.GetService<IScalarIndicatorComputer>();
        return indicatorComputer.ComputeAsync(indicatorContext, default);
    }

    /// <summary>
    /// Returns the list of <see cref="DataSample{TValue}" /> corresponding to the dynamic stored volume. Quantity id is <see cref="StandardQuantities.IntensiveVolume" />.
    /// The implicit interval defined by <see cref="DataSample{TValue}.Period" /> begins at the begining of the consolidation period
    /// </summary>
    /// <param name="instance">The <c>StorageTank</c> containing the <see cref="ScalarTimeSeries" /> to compare.</param>
    /// <param name="context"><c>IIndicatorContext</c> instance.</param>
    /// <returns>The result of <see cref="DataSample{TValue}" />.</returns>
    public static Task<IEnumerable<DataSample<double>>> ComputeDynamicStoredVolumeIndicator(StorageTank instance, IIndicatorComputeContext context)
    {
        // Unlike ComputeMaxStoredVolume, this path also requires the attached properties.
        // CheckContextAndGetAttachedProperty throws if the volume series is missing, the interval
        // is reversed, or the properties are absent.
        ValidationHelper.IsNotNull(instance);
        ValidationHelper.IsNotNull(context);

        var properties = CheckContextAndGetAttachedProperty(instance, context);
        // The properties are never null at this point, because the check above throws otherwise.
        // The fallback to a threshold of 0 therefore only guards the nullable return type.
        var computeDynamicVolume = new StorageTankComputeDynamicStoredVolume(properties?.Threshold ?? 0);

        var builder = ScalarIndicatorContextBuilder.Create(context)
                                                   .RegisterTimeSeries(instance.VolumeTimeSeries)
                                                   .ShouldBePositive()
                                                   .UseSamplesComputer(computeDynamicVolume)
                                                   .UseSeriesComputer(AggregationFunction.Sum);

        var indicatorContext = builder.BuildIndicatorContext();
        var indicatorComputer = context.ServiceProvider.GetService<IScalarIndicatorComputer>();
        return indicatorComputer.ComputeAsync(indicatorContext, default);
    }

    /// <summary>
    /// Returns the dynamic stored volume in the last period that has been observed. Quantity id is <see cref="StandardQuantities.IntensiveVolume" />.
    /// The implicit interval defined that ends at the <see cref="IIndicatorComputeContext.EndTime" />.
    /// The resource id corresponds to <paramref name="resource" />.
    /// </summary>
    /// <param name="instance">The <c>StorageTank</c> containing the <see cref="ScalarTimeSeries" /> to compare.</param>
    /// <param name="context">The <see cref="IIndicatorComputeContext"/> context.</param>
    /// <param name="resource">The resource.</param>
    /// <returns>The result of <see cref="DoubleNamedValue" />.</returns>
    public static async Task<IEnumerable<DoubleNamedValue>> ComputeInstantDynamicStoredVolume(StorageTank instance, IIndicatorComputeContext context, string resource)
    {
        // This method does not call IsNotNull on its arguments. A null instance or context first
        // fails inside CheckContextAndGetAttachedProperty.
        var properties = CheckContextAndGetAttachedProperty(instance, context);
        var computeDynamicVolume = new StorageTankComputeDynamicStoredVolume(properties?.Threshold ?? 0);

        var builder = InstantIndicatorContextBuilder.Create(context)
                                                    .RegisterTimeSeries(instance.VolumeTimeSeries)
                                                    .ShouldBePositive()
                                                    .UseSamplesComputer(computeDynamicVolume)
                                                    .UseSeriesComputer(AggregationFunction.Sum)
                                                    .UseResultsComputer(AggregationFunction.Sum);

        var indicatorContext = builder.BuildIndicatorContext();
        var indicatorInstantComputer = context.ServiceProvider.GetService<IInstantIndicatorComputer>();
        var resultValue = await indicatorInstantComputer.ComputeAsync(indicatorContext, default);

        // The result is always a one-element sequence, tagged IntensiveVolume under the given
        // resource name.
        return DoubleNamedValue.Create(resource, resultValue, StandardQuantities.IntensiveVolume).AsEnumerable();
    }

    /// <summary>
    /// Returns the max stored volume in the last period that has been observed. Quantity id is <see cref="StandardQuantities.IntensiveVolume" />.
    /// The implicit interval defined that ends at the <see cref="IIndicatorComputeContext.EndTime" />.
    /// The resource id corresponds to <paramref name="resource" />.
    /// </summary>
    /// <param name="instance">The <c>StorageTank</c> containing the <see cref="ScalarTimeSeries" /> to compare.</param>
    /// <param name="context">The <see cref="IIndicatorComputeContext"/> context.</param>
    /// <param name="resource">The resource.</param>
    /// <returns>The result of <see cref="DoubleNamedValue" />.</returns>
    public static async Task<IEnumerable<DoubleNamedValue>> ComputeInstantMaxStoredVolume(StorageTank instance, IIndicatorComputeContext context, string resource)
    {
        ValidationHelper.IsNotNull(instance);
        ValidationHelper.IsNotNull(context);

        var builder = InstantIndicatorContextBuilder.Create(context)
                                                    .RegisterTimeSeries(instance.VolumeTimeSeries)
                                                    .ShouldBePositive()
                                                    .UseSamplesComputer(AggregationFunction.Max)
                                                    .UseSeriesComputer(AggregationFunction.Sum)
                                                    .UseResultsComputer(AggregationFunction.Sum);

        var indicatorContext = builder.BuildIndicatorContext();
        var indicatorInstantComputer = context.ServiceProvider.GetService<IInstantIndicatorComputer>();
        var resultValue = await indicatorInstantComputer.ComputeAsync(indicatorContext, default);

        return DoubleNamedValue.Create(resource, resultValue, StandardQuantities.IntensiveVolume).AsEnumerable();
    }

    /// <inheritdoc />
    public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
    {
        ValidationHelper.IsNotNull(indicatorManager);
        ValidationHelper.IsNotNull(serviceProvider);

        // One hour is shared by both scalar indicators. The inline notes state that a default
        // aggregation period must not be zero.
        var aggregationPeriod = TimeSpan.FromHours(1);

        // The scalar indicators are bound to StorageTankIndicatorsComputation. The instant ones go
        // through the private wrappers below, which supply a resource name.
        var indicator = ScalarIndicator.Create<StorageTank>(DynamicStoredVolume, LocalizableString.FromResource(() => IndicatorsResources.DynamicStoredVolume), StandardQuantities.IntensiveVolume, StorageTankIndicatorsComputation.ComputeDynamicStoredVolumeIndicator);
        indicator.DefaultAggregationPeriod = aggregationPeriod; // Default aggregation time period may not be 0 !
        indicatorManager.Register(indicator);

        // Both instant indicators set no DefaultAggregationPeriod, unlike their scalar
        // counterparts.
        var instantIndicator = InstantIndicator.Create<StorageTank>(InstantDynamicStoredVolume, LocalizableString.FromResource(() => IndicatorsResources.DynamicStoredVolume), StandardQuantities.IntensiveVolume, ComputeInstantDynamicStoredVolume);
        indicatorManager.Register(instantIndicator);

        // Max stored volume
        indicator = ScalarIndicator.Create<StorageTank>(MaxStoredVolume, LocalizableString.FromResource(() => IndicatorsResources.MaxStoredVolume), StandardQuantities.IntensiveVolume, StorageTankIndicatorsComputation.ComputeMaxStoredVolume);
        indicator.DefaultAggregationPeriod = aggregationPeriod; // Default aggregation time period may not be 0 !
        indicatorManager.Register(indicator);

        instantIndicator = InstantIndicator.Create<StorageTank>(InstantMaxStoredVolume, LocalizableString.FromResource(() => IndicatorsResources.MaxStoredVolume), StandardQuantities.IntensiveVolume, ComputeInstantMaxStoredVolume);
        indicatorManager.Register(instantIndicator);
    }

    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    [SuppressMessage("ReSharper", "NotResolvedInText")]
    private static StorageTankCoreIndicatorProperties? CheckContextAndGetAttachedProperty(StorageTank instance, IIndicatorComputeContext context)
    {
        if (instance.VolumeTimeSeries is null)
        {
            throw new InvalidOperationException($"Storage tank {instance.Id} Volume time series is null.");
        }

        // An interval whose start equals its end is accepted; only a start after the end is
        // rejected.
        if (context.StartTime > context.EndTime)
        {
            throw new InvalidOperationException($"Invalid interval [start: {context.StartTime}, end: {context.EndTime}].");
        }

        // The threshold for the dynamic-volume computation comes from these attached properties.
        // The method throws when they are missing rather than using a default.
        var properties = instance.GetAttachedProperty<StorageTankCoreIndicatorProperties>();
        if (properties is null)
        {
            throw new InvalidOperationException($"No SteadyFlow property attached to the curent entity {instance.Id}.");
        }

        return properties;
    }

    /// <param name="instance">The <c>StorageTank</c> containing the <see cref="ScalarTimeSeries" /> to compare.</param>
    /// <param name="context">The <c>IIndicatorContext</c> instance.</param>
    private Task<IEnumerable<DoubleNamedValue>> ComputeInstantDynamicStoredVolume(StorageTank instance, IIndicatorComputeContext context)
    {
        // The localized DynamicStoredVolume resource string is used as the result name.
        return StorageTankIndicatorsComputation.ComputeInstantDynamicStoredVolume(instance, context, IndicatorsResources.DynamicStoredVolume);
    }

    /// <summary>
    /// Returns the max stored volume in the last period that has been observed. Quantity id is <see cref="StandardQuantities.IntensiveVolume" />.
    /// The implicit interval defined that ends at the <c>IIndicatorContext.EndTime</c>.
    /// The resource id corresponds to <c>IndicatorsResources.MaxStoredVolume</c>
    /// </summary>
    /// <param name="instance">The <c>StorageTank</c> containing the <see cref="ScalarTimeSeries" /> to compare.</param>
    /// <param name="context">The <c>IIndicatorContext</c> instance.</param>
    /// <returns>The result of <see cref="DoubleNamedValue" />.</returns>
    private Task<IEnumerable<DoubleNamedValue>> ComputeInstantMaxStoredVolume(StorageTank instance, IIndicatorComputeContext context)
    {
        // The localized MaxStoredVolume resource string is used as the result name.
        return StorageTankIndicatorsComputation.ComputeInstantMaxStoredVolume(instance, context, IndicatorsResources.MaxStoredVolume);
    }
}
