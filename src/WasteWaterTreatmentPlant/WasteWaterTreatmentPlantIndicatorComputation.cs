/*
 * Static indicator functions that turn a waste water treatment plant's flow series into volumes.
 * Each entry method picks one series from the plant and delegates to one of two helpers.
 * ComputeVolumeAsync yields volume samples through the scalar indicator computer, while
 * ComputeVolumeNamedIndicator yields a single named total through the instant indicator computer.
 * Both helpers integrate flow over each period with
 * WasteWaterTreatmentPlantIndicatorComputeVolume, and both resolve their computer from the
 * context's service provider at call time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime.Abstractions;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring.WasteWaterTreatmentPlant.Indicators.ComputationMethods;

namespace FendaVia.Influx.Monitoring.WasteWaterTreatmentPlant
{
    using WasteWaterTreatmentPlant = FendaVia.Influx.Entities.WasteWaterTreatmentPlant;

    internal static class WasteWaterTreatmentPlantIndicatorComputation
    {
        /// <summary>
        /// ComputeSpilledVolumeName and ComputeExternalIncomeVolumeName are also used by the
        /// publication configurator, both as web property names and as the indicator names those
        /// properties bind to.
        /// </summary>
        public const string ComputeIncomingVolumeName = "ComputeIncomingVolume";
        public const string ComputeIncomingVolumeOverPeriodName = "ComputeIncomingVolumeOverPeriod";
        public const string ComputeTreatedVolumeName = "ComputeTreatedVolume";
        public const string ComputeTreatedVolumeOverPeriodName = "ComputeTreatedVolumeOverPeriod";
        public const string ComputeBypassVolumeName = "ComputeBypassVolume";
        public const string ComputeBypassVolumeOverPeriodName = "ComputeBypassVolumeOverPeriod";
        public const string ComputeSpilledVolumeName = "ComputeSpilledVolume";
        public const string ComputeSpilledVolumeOverPeriodName = "ComputeSpilledVolumeOverPeriod";
        public const string ComputeExternalIncomeVolumeName = "ComputeExternalIncomeVolume";
        public const string ComputeExternalIncomeVolumeOverPeriodName = "ComputeExternalIncomeVolumeOverPeriod";
        /// <summary>
        /// Per-series sample methods pass the plant's chosen series straight to the shared helper;
        /// the incoming volume uses IncommingFlowTimeSeries.
        /// </summary>
        internal static Task<IEnumerable<DataSample<double>>> ComputeIncomingVolumeAsync(
            WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
        {
            return ComputeVolumeAsync(context, instance.IncommingFlowTimeSeries);
        }

        internal static Task<IEnumerable<DataSample<double>>> ComputeSpilledVolumeAsync(
            WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
        {
            // Spilled volume is derived from the upstream overflows series.
            return ComputeVolumeAsync(context, instance.UpStreamOverflowsTimeSeries);
        }
        internal static Task<IEnumerable<DataSample<double>>> ComputeExternalInflowVolumeAsync(
            WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
        {
            return ComputeVolumeAsync(context, instance.ExternalInflowsTimeSeries);
        }
        internal static Task<IEnumerable<DataSample<double>>> ComputeTreatedVolumeAsync(
            WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
        {
            return ComputeVolumeAsync(context, instance.TreatedFlowTimeSeries);
        }
        internal static Task<IEnumerable<DataSample<double>>> ComputeBypassesVolumeAsync(
            WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
        {
            return ComputeVolumeAsync(context, instance.BypassFlowTimeSeries);
        }
        
        /// <summary>
        /// Over-period variants also pass a localized display name, which labels the single
        /// aggregated result.
        /// </summary>
        internal static Task<IEnumerable<DoubleNamedValue>> ComputeIncomingVolumeOverPeriodAsync(
            WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
        {
            return ComputeVolumeNamedIndicator(context, IndicatorsResources.IncomingVolumeOverPeriod, 
                instance.IncommingFlowTimeSeries);
        }

        internal static Task<IEnumerable<DoubleNamedValue>> ComputeSpilledVolumeOverPeriodAsync(
            WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
        {
            return ComputeVolumeNamedIndicator(context, IndicatorsResources.SpilledVolumeOverPeriod, instance.UpStreamOverflowsTimeSeries);
        }
     
        internal static Task<IEnumerable<DoubleNamedValue>> ComputeExternalInflowVolumeOverPeriodAsync(
            WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
        {
            return ComputeVolumeNamedIndicator(context, IndicatorsResources.ExternalInflowVolumeOverPeriod, instance.ExternalInflowsTimeSeries);
        }
        
        internal static Task<IEnumerable<DoubleNamedValue>> ComputeTreatedVolumeOverPeriodAsync(
            WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
        {
            return ComputeVolumeNamedIndicator(context, IndicatorsResources.TreatedVolumeOverPeriod, instance.TreatedFlowTimeSeries);
        }

        internal static Task<IEnumerable<DoubleNamedValue>> ComputeBypassesVolumeOverPeriodAsync(
            WasteWaterTreatmentPlant instance, IIndicatorComputeContext context)
        {
            return ComputeVolumeNamedIndicator(context, IndicatorsResources.BypassesVolumeOverPeriod, 
                instance.BypassFlowTimeSeries);
        }


        private static async Task<IEnumerable<DataSample<double>>> ComputeVolumeAsync(
            IIndicatorComputeContext context, ScalarTimeSeries timeSeries)
        {
            // A plant without this series gets an empty sequence, and no indicator computer is
            // resolved.
            if (timeSeries == null)
                return new List<DataSample<double>>();
            // The samples computer integrates the samples between each period's start and end time
            // using the context's aggregation period. It returns null for contexts that carry no
            // period.
            var computer = new WasteWaterTreatmentPlantIndicatorComputeVolume(context);
            // The series is registered before the options and computers are attached. Sum is used
            // as the series computer, with a single series registered here.
            var ctx = ScalarIndicatorContextBuilder.Create(context)
                .RegisterTimeSeries(timeSeries)
                .IncludePreviousSample()
                .ShouldBePositive()
                .UseSamplesComputer(computer)
                .UseSeriesComputer(AggregationFunction.Sum)
                .BuildIndicatorContext();
            // The scalar computer is looked up per call, so it must be registered in the context's
            // service provider.
            return await context.ServiceProvider.GetService<IScalarIndicatorComputer>().ComputeAsync(ctx);
        }

        /// <summary>
        /// Unlike ComputeVolumeAsync, this helper does not check timeSeries for null before
        /// building the context.
        /// </summary>
        private static async Task<IEnumerable<DoubleNamedValue>> ComputeVolumeNamedIndicator(
            IIndicatorComputeContext context, string displayName, ScalarTimeSeries timeSeries)
        {
            var computer = new WasteWaterTreatmentPlantIndicatorComputeVolume(context);
            // The pipeline matches the scalar helper, but the instant builder also applies Sum as
            // the results computer to fold the per-period results into one value.
            var ctx = InstantIndicatorContextBuilder.Create(context)
                .RegisterTimeSeries(timeSeries)
                .IncludePreviousSample()
                .ShouldBePositive()
                .UseSamplesComputer(computer)
                .UseSeriesComputer(AggregationFunction.Sum)
                .UseResultsComputer(AggregationFunction.Sum)
                .BuildIndicatorContext();
            // The instant computer likewise comes from the service provider on every call.
            var sample = await context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(ctx);
            // The single value is paired with the display name and returned as a one-item
            // sequence.
            return DoubleNamedValue.Create(displayName, sample).AsEnumerable();
        }
    }
}
