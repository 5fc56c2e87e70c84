/*
 * Registers a transited-volume instant indicator for flow meters, with a default aggregation
 * period of one day. The computation builds an indicator context on the meter's flow series and
 * requires its values to be positive. It plugs in WasteWaterTreatmentPlantComputeVolume as the
 * samples computer and uses integral aggregation for both series and results. The context is
 * handed to the IInstantIndicatorComputer service resolved from the compute context, and the
 * single sample returned is wrapped as one named volume value.
 */
namespace FendaVia.Influx.Monitoring.StandardIndicators
{
    using FendaVia.Em2s;
    using FendaVia.Influx.Entities;
    using FendaVia.Influx.Indicators;

    /// <summary>
    /// Factory for flow meter indicators.
    /// </summary>
    public class FlowMeterIndicators : IIndicatorFactory
    {
        /// <summary>Name of the instant transited volume indicator.</summary>
        public static readonly string TransitedVolumeIndicator = "TransitedInstantVolume";

        /// <inheritdoc/>
        public void Build(IIndicatorManager indicatorManager, IServiceProvider serviceProvider)
        {
            _ = ValidationHelper.IsNotNull(indicatorManager);
            _ = ValidationHelper.IsNotNull(serviceProvider);

            InstantIndicator instantVolume = InstantIndicator.Create<FlowMeter>(
                TransitedVolumeIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.TransitedVolumeIndicator),
                StandardQuantities.Volume,
                static async (instance, context) => await ComputeInstantTransitedVolume(instance, context));
            // The default period is set on the indicator object before it is registered.
            instantVolume.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            _ = indicatorManager.Register(instantVolume);
        }

        internal static async Task<IEnumerable<DoubleNamedValue>> ComputeInstantTransitedVolume(FlowMeter instance, IIndicatorComputeContext context)
        {
            _ = ValidationHelper.IsNotNull(instance);
            _ = ValidationHelper.IsNotNull(context);

            // The samples computer integrates each period's samples linearly, with truncation,
            // using the compute context's aggregation period.
            var computer = new WasteWaterTreatmentPlantComputeVolume(context);
            InstantIndicatorContext indicatorContext = InstantIndicatorContextBuilder.Create(context)
                                                                              .RegisterTimeSeries(instance.FlowTimeSeries!)
                                                                              .ShouldBePositive()
                                                                              .UseSamplesComputer(computer)
                                                                              .UseSeriesComputer(AggregationFunction.Integral)
                                                                              .UseResultsComputer(AggregationFunction.Integral)
                                                                              .BuildIndicatorContext();

            DataSample<double> instant = await context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(indicatorContext);
            // Always returns exactly one named value.
            return DoubleNamedValue.Create(IndicatorsResources.TransitedVolumeIndicator, instant, StandardQuantities.Volume).AsEnumerable();
        }
    }
}
