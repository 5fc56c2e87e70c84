/*
 * Registers two discharged-volume indicators for sewer overflows and provides the functions that
 * compute them. Build creates a scalar indicator backed by ComputeDischargedVolume and an instant
 * indicator backed by ComputeInstantDischargedVolume. Both share the DischargedVolume label and
 * the volume quantity. Each compute function describes its work through a context builder and
 * passes it to a computer service taken from the context's service provider.
 */
using FendaVia.Em2s;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Monitoring.SewageDischarge.Indicators;
using System;
using System.Linq;

namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    /// <summary>
    /// The Spillover indicator factory
    /// </summary>
    public class SewerOverflowBaseIndicators : IIndicatorFactory
    {
        #region Indicator names

        /// <summary>
        /// These names identify the indicators when they are registered.
        /// </summary>
        internal const string DischargedVolumeIndicator = "DischargedVolume";

        internal const string InstantDischargedVolumeIndicator = "InstantDischargedVolume";

        #endregion
        /// <inheritdoc/>
        public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
        {
            indicatorManager.IsNotNull();
            serviceProvider.IsNotNull();

            #region Scalar indicators
            var dischargedVolumeIndicator = ScalarIndicator.Create<SewerOverflowBase>(DischargedVolumeIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.DischargedVolume), StandardQuantities.Volume,
                ComputeDischargedVolume);
            // Without another period chosen, scalar results are aggregated per day.
            dischargedVolumeIndicator.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(dischargedVolumeIndicator);

            var instantDischargedVolumeIndicator = InstantIndicator.Create<SewerOverflowBase>(InstantDischargedVolumeIndicator,
                LocalizableString.FromResource(() => IndicatorsResources.DischargedVolume),
                StandardQuantities.Volume, ComputeInstantDischargedVolume);
            indicatorManager.Register(instantDischargedVolumeIndicator);
            #endregion // Scalar indicators
        }

        #region IndicatorFunctions
        internal static Task<IEnumerable<DataSample<double>>> ComputeDischargedVolume(SewerOverflowBase instance, IIndicatorComputeContext context)
        {
            instance.IsNotNull();
            context.IsNotNull();

            // Registers the Flow hourly volume series, or null when Flow is null. Samples must be
            // positive and the previous sample is requested. Values are summed within each period,
            // then the series results are summed.
            var dischargedVolumeContext = ScalarIndicatorContextBuilder.Create(context)
                .RegisterTimeSeries(instance.Flow?.HourlyVolumeTimeSeries)
                .ShouldBePositive()
                .IncludePreviousSample()
                .UseSamplesComputer(AggregationFunction.Sum)
                .UseSeriesComputer(AggregationFunction.Sum)
                .BuildIndicatorContext();

            // The computer service is resolved at call time, so one must be registered with the
            // provider.
            return context.ServiceProvider.GetService<IScalarIndicatorComputer>().ComputeAsync(dischargedVolumeContext);
        }

        internal static async Task<IEnumerable<DoubleNamedValue>> ComputeInstantDischargedVolume(SewerOverflowBase instance, IIndicatorComputeContext context)
        {
            instance.IsNotNull();
            context.IsNotNull();

            // Unlike the scalar indicator, this reads the raw flow series and uses an
            // AreaIndicatorComputeDischargedVolume instance as samples computer instead of a plain
            // sum. A results computer then sums everything to one value.
            var samplesComputer = new AreaIndicatorComputeDischargedVolume(context);
            var dischargedVolumeContext = InstantIndicatorContextBuilder.Create(context)
                .RegisterTimeSeries(instance.FlowTimeSeries)
                .ShouldBePositive()
                .IncludePreviousSample()
                .UseSamplesComputer(samplesComputer)
                .UseSeriesComputer(AggregationFunction.Sum)
                .UseResultsComputer(AggregationFunction.Sum)
                .BuildIndicatorContext();

            var result = await context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(dischargedVolumeContext);
            // The single result is wrapped as a one-element sequence labelled DischargedVolume in
            // volume units.
            return DoubleNamedValue.Create(IndicatorsResources.DischargedVolume, result, StandardQuantities.Volume).AsEnumerable();
        }

        #endregion // IndicatorFunctions
    }
}
