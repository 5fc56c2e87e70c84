using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using System;
using FendaVia.Influx.Hierarchies;
using System.Threading.Tasks;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.TimeSeries;
using FendaVia.Influx.Monitoring.SewageDischarge.Indicators;

namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    /// <summary>
    /// Contain a static method to compute the scalar sewer overflow spilled volume of an area
    /// (from sewer overflows weir-type with hourly-volume or flow/volume in model but not belonging to the area model)
    /// </summary>
    public static class ScalarSewerOverflowSpilledVolumeComputation
    {
        #region Computed (Indicators)

        /// <summary>
        /// Overflow volume name of the computed model output
        /// </summary>
        public static readonly string OverflowVolumeName = "OverflowVolume";

        /// <summary>
        /// context exclusion of sewer overflows
        /// </summary>
        private static Func<SewerOverflowBase, bool> SewerOverflowExclusion = sewerOverflow =>
            sewerOverflow is Weir weir && (weir.Type == WeirType.Flap || !weir.IncludeInOverflowCalculation);

        /// <summary>
        /// Computes the scalar sewer overflow spilled volume of an area. Default value.
        /// In this method, the provided <see cref="IArea"/> will be used to define a starting point
        /// in area's hierarchy from where we will list all descendant overflow sewers.
        /// </summary>
        /// <param name="area">The <see cref="IArea"/> from which we wish to get the scalar sewer overflow spilled volume</param>
        /// <param name="context">The indicator compute context</param>
        /// <returns>A collection of sewer overflow scalar spilled volume</returns>
        public static Task<IEnumerable<DataSample<double>>> ComputeScalarSewerOverflowSpilledVolumeAsync(IArea area, IIndicatorComputeContext context)
        {
            // The overload with the default exclusion drops flap weirs and weirs not flagged for
            // inclusion in overflow calculation.
            area.IsNotNull();
            context.IsNotNull();
            return ComputeScalarSewerOverflowSpilledVolumeAsync(area, context, SewerOverflowExclusion);
        }

        /// <summary>
        /// Computes the scalar sewer overflow spilled volume of an area. Default value.
        /// In this method, the provided <see cref="IArea"/> will be used to define a starting point
        /// in area's hierarchy from where we will list all descendant overflow sewers.
        /// </summary>
        /// <param name="area">The <see cref="IArea"/> from which we wish to get the scalar sewer overflow spilled volume</param>
        /// <param name="context">The indicator compute context</param>
        /// <param name="sewerOverflowExclusion">Function to exclude certain sewers (Weirs that are not flap for example)</param>
        /// <returns>A collection of sewer overflow scalar spilled volume</returns>
        public static Task<IEnumerable<DataSample<double>>> ComputeScalarSewerOverflowSpilledVolumeAsync(IArea area,
            IIndicatorComputeContext context, Func<SewerOverflowBase, bool> sewerOverflowExclusion)
        {
            area.IsNotNull();
            context.IsNotNull();
            var service = context.EntityStore.GetService<IInfluxSettingsService>();
            // Gets all the sewer overflows that are used in the computing (hourly-volume) of scalar
            var sewerOverflows = context.HierarchyService
                .GetDescendantsUsingDefaultHierarchy<SewerOverflowBase>(area.Id)
                .Where(so => !sewerOverflowExclusion(so));
            // The setting chooses the source: with it on, overflows lacking their own
            // hourly-volume series fall back to modelled volumes; with it off, only measured flow
            // series count.
            var timeSeries = service.UseVirtualWeirForAreaIndicatorsInSettings(area) ?
                sewerOverflows.GetHourlyVolumeTimeSeriesWithModelFallback() : sewerOverflows.GetHourlyVolumeTimeSeries();
            return ComputeSewerOverflowSpilledVolumeAsync(context, timeSeries);
        }

        /// <summary>
        /// Computes an instant sewer overflow spilled volume of an area.
        /// </summary>
        /// <param name="area">The <see cref="IArea"/> from which we wish to get the scalar sewer overslow spilled volume</param>
        /// <param name="context">The indicator compute context</param>
        /// <returns>An indicator value.</returns>
        public static async Task<IEnumerable<DoubleNamedValue>> ComputeInstantSewerOverflowSpilledVolumeAsync(IArea area,
            IIndicatorComputeContext context)
        {
            area.IsNotNull();
            context.IsNotNull();
            // Invalid or missing samples are dropped before summing, so they neither add zero nor
            // break the total.
            var sewerOverflowSpilledVolumeList = (await ComputeScalarSewerOverflowSpilledVolumeAsync(area, context).ConfigureAwait(false)).Where(ds => ds.IsValidAndNotMissing()).ToList();
            // With no usable sample, no value is returned at all rather than a zero volume.
            if (sewerOverflowSpilledVolumeList.Any())
            {
                return DoubleNamedValue.Create(IndicatorsResources.VolumeOfWeirSpilledFlow, sewerOverflowSpilledVolumeList.Sum(v => v.Value), StandardQuantities.Volume).AsEnumerable();
            }

            return Enumerable.Empty<DoubleNamedValue>();
        }
        #endregion // Computed

        #region Helpers
        /// <summary>
        /// Computes the spilled volume for an indicator (used by indicators and computer)
        /// </summary>
        /// <param name="context">Indicator context to build</param>
        /// <param name="volumesTimeSeries">Region volumes timeseries</param>
        /// <returns>The computed values of indicator</returns>
        internal static async Task<IEnumerable<DataSample<double>>> ComputeSewerOverflowSpilledVolumeAsync(
            IIndicatorComputeContext context, ScalarTimeSeries[] volumesTimeSeries)
        {
            var overflowVolumes = await ComputeVolumeFromVolumes(context, volumesTimeSeries);

            // Per-overflow arrays are summed across overflows, giving one area sample per compute
            // period.
            return InfluxDataSampleHelper.AggregateTimeSeries(overflowVolumes, AggregationFunction.Sum);
        }

        /// <summary>
        /// Sums the volumes of each time series over the compute period
        /// </summary>
        /// <param name="context">Indicator context to build</param>
        /// <param name="volumesTimeSeries">Region volumes timeseries</param>
        /// <returns>The computed arrays of DataSample</returns>
        internal static async Task<List<DataSample<double>[]>> ComputeVolumeFromVolumes(
            IIndicatorComputeContext context, ScalarTimeSeries[] volumesTimeSeries)
        {
            var allWeirVolumesSamples = new List<DataSample<double>[]>();
            foreach (var volumeTs in volumesTimeSeries)
            {
                // The sample before the start time is fetched too, so the first period has the
                // value that was current at the start.
                var previousSamples =
                    await volumeTs.GetValidDataSamplesAsync(
                        startTime: context.StartTime,
                        endTime: context.EndTime,
                        previousSample: true
                    );
                // Aggregation can give buckets outside the window because of the previous sample;
                // the filter keeps only start inclusive to end exclusive.
                var weirVolumes = InfluxDataSampleHelper.AggregateDataSamples(context.ComputePeriod,
                        AggregationFunction.Sum, previousSamples)
                    .Where(x => x.Time >= context.StartTime && x.Time < context.EndTime)
                    .ToArray();
                // One array is added per time series, in input order, even when it ends up empty.
                allWeirVolumesSamples.Add(weirVolumes);
            }
            return allWeirVolumesSamples;
        }

        /// <summary>
        /// Returns the hourly volume time series for sewer overflows.
        /// </summary>
        /// <param name="sewerOverflows">Sewer overflows</param>
        /// <returns>An array of ScalarTimeSeries.</returns>
        internal static ScalarTimeSeries[] GetHourlyVolumeTimeSeries(this IEnumerable<SewerOverflowBase> sewerOverflows)
            => sewerOverflows
                .Where(sewerOverflow => sewerOverflow.Flow is not null)
                .SelectNonNull(x => x.Flow.HourlyVolumeTimeSeries)
                .ToArray();

        /// <summary>
        /// Returns the hourly volume time series for sewer overflows with flow/volume model fallback
        /// </summary>
        /// <param name="sewerOverflows">Sewer overflows</param>
        /// <returns>An array of ScalarTimeSeries.</returns>
        internal static ScalarTimeSeries[] GetHourlyVolumeTimeSeriesWithModelFallback(
            this IEnumerable<SewerOverflowBase> sewerOverflows)
        {
            // Overflows with their own hourly-volume series are measured; the rest fall back to
            // the model.
            var modelSewerOverflows = sewerOverflows.Where(sewerOverflow => sewerOverflow.HourlyVolumeTimeSeries is null);
            var realSewerOverflows = sewerOverflows.Where(sewerOverflow => !(sewerOverflow.HourlyVolumeTimeSeries is null));
            var tsList = new List<ScalarTimeSeries>();
            tsList.AddRange(realSewerOverflows.SelectNonNull(x => x.HourlyVolumeTimeSeries));
            // Embedded model output wins over the model flow; an overflow with neither adds no
            // series.
            tsList.AddRange(modelSewerOverflows.SelectNonNull(x =>
                x.ModelFlowEmbeddedTimeSeries?.HourlyVolumeTimeSeries ??
                x.ModelFlow?.HourlyVolumeTimeSeries));

            // Measured series come before modelled ones in the array.
            return tsList.ToArray();
        }
        #endregion // Helpers
    }
}
