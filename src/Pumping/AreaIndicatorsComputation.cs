/*
 * Computes pumping indicators for an area from the pumping stations found below it in the default
 * hierarchy. Daily functioning time, start count and 24-hour volume pass their series to the
 * context's GetAggregatedData, which sums across series and then over one-day buckets. Scalar and
 * instant pumped volume instead build an indicator context with a builder and hand it to a
 * computer service resolved from the context's service provider. The calendar table reads each
 * station's year-to-date data and builds one row per station. The public name constants are the
 * names under which CollectionSewageSystemIndicators registers these methods.
 */
using FendaVia.Influx.Monitoring.Pumping.Indicators.ComputationMethods;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Extensions.Structures;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Sewerage.Entities;
using FendaVia.Influx.TimeSeries;
using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Water.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace FendaVia.Influx.Monitoring.Pumping
{
    public static class AreaIndicatorsComputation
    {
        /// <summary>
        /// Indicator names used at registration time; renaming one changes the name the indicator
        /// is registered under.
        /// </summary>
        public static readonly string PumpingFunctioningTimeName = "PumpingFunctioningTime";
        public static readonly string PumpingNumberStartsName = "PumpingNumberStarts";
        public static readonly string PumpedVolume24HName = "PumpedVolume24H";
        public static readonly string AreaPumpedVolumeName = "AreaPumpedVolume";
        public static readonly string AreaInstantPumpedVolumeName = "AreaInstantPumpedVolume";
        public static readonly string CalendarPumpingName = "CalendarPumping";

        /// <summary>
        /// Column headers for the calendar table. Their order must match the order in which
        /// ComputeCalendarPumping adds values to each row: volume, starts, then functioning time.
        /// </summary>
        private static readonly LocalizableString[] calendarPumping = new LocalizableString[] {
            LocalizableString.FromResource(() => IndicatorsResources.PumpedVolume),
            LocalizableString.FromResource(() => IndicatorsResources.PumpingNumberStarts),
            LocalizableString.FromResource(() => IndicatorsResources.PumpingFunctioningTime)
        };

        /// <summary>
        /// Compute the pump functioning time of the specified <see cref="IArea"/>.
        /// </summary>
        /// <param name="instance">the area.</param>
        /// <param name="context">the current context of execution.</param>
        /// <returns>The pump functioning time of the specified <see cref="IArea"/>.</returns>
        internal static async Task<IEnumerable<DataSample<double>>> ComputePumpFunctioningTime(IArea instance, IIndicatorComputeContext context)
        {
            // Each pump is cast with `as Pump`, so any pump that is not a Pump reaches
            // GetAggregatedData as a null entry. Hourly functioning times are summed across pumps
            // and then per day.
            ValidationHelper.IsNotNull(instance, null);
            ValidationHelper.IsNotNull(context, null);

            //Step 1  we search the collection of attachedPump : call the hierarchy system to get all the children, filter only IPump 
            var pumps = context.GetDescendantsUsingDefaultHierarchy<IPumpingStation>(instance).SelectMany(p => p.Pumps);

            // Step 2 get the sum of the attached time series for the current time interval
            // Per-pump hourly functioning times are summed across pumps and then per one-day
            // bucket.
            return await context.GetAggregatedData(pumps.Select(p => p as Pump),
                "FunctioningTime1h",
                AggregationFunction.Sum,
                AggregationFunction.Sum, TimeSpan.FromDays(1), 0);
        }

        /// <summary>
        /// Compute the pump starts of the specified <see cref="IArea"/>.
        /// </summary>
        /// <param name="instance">the area.</param>
        /// <param name="context">the current context of execution.</param>
        /// <returns>The pump starts of the specified <see cref="IArea"/>.</returns>
        internal static async Task<IEnumerable<DataSample<double>>> ComputeNumberOfStarts(IArea instance, IIndicatorComputeContext context)
        {

            // Same shape as the functioning-time computation but over the hourly start counts. For
            // example, two pumps with 3 and 5 starts on the same day give 8 for that day.
            ValidationHelper.IsNotNull(instance, null);
            ValidationHelper.IsNotNull(context, null);

            // Step 1  we search the collection of attachedPump : call the hierarchy system to get all the children, filter only IPump 
            var pumps = context.GetDescendantsUsingDefaultHierarchy<IPumpingStation>(instance).SelectMany(p => p.Pumps);

            // Step 2 get the sum of the attached time series for the current time interval
            return await context.GetAggregatedData(pumps.Select(p => p as Pump),
                "NumberOfStart1h",
                AggregationFunction.Sum,
                AggregationFunction.Sum, TimeSpan.FromDays(1), 0);
        }

        /// <summary>
        /// Daily pumped volume of the area, taken from each station's reference-flow daily volume
        /// series rather than from its pumps.
        /// </summary>
        internal static async Task<IEnumerable<DataSample<double>>> ComputePumpedVolume24H(IArea instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance, null);
            ValidationHelper.IsNotNull(context, null);

            // Unlike the pumped-volume builders below, this lookup takes the area itself and
            // applies no rights filter.
            var pumpingStations = context.GetDescendantsUsingDefaultHierarchy<IPumpingStation>(instance);

            // Step 2 get the sum of the attached time series for the current time interval
            var dailyVolumeTimeSeries = pumpingStations.Select(ps => ps.ReferenceFlow?.DailyVolumeTimeSeries);

            // A station without a ReferenceFlow contributes a null series through the `?.` in the
            // projection above. Series are summed together and then per one-day bucket.
            return await context.GetAggregatedData(dailyVolumeTimeSeries, AggregationFunction.Sum, AggregationFunction.Sum, TimeSpan.FromDays(1), 0);
        }

        /// <summary>
        /// Pumped volume over the requested period; the work is done by the scalar builder pipeline
        /// in RegisterScalarPumpedVolumeComputation.
        /// </summary>
        internal static async Task<IEnumerable<DataSample<double>>> ComputePumpedVolume(IArea instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance, null);
            ValidationHelper.IsNotNull(context, null);

            return await RegisterScalarPumpedVolumeComputation(instance, context);
        }

        /// <summary>
        /// Returns the single instant sample wrapped as one named volume value, so the sequence
        /// always has exactly one element.
        /// </summary>
        internal static async Task<IEnumerable<DoubleNamedValue>> ComputeInstantPumpedVolume(IArea instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance, null);
            ValidationHelper.IsNotNull(context, null);

            var result = await RegisterInstantPumpedVolumeComputation(instance, context);
            return DoubleNamedValue.Create(IndicatorsResources.PumpedVolume, result, StandardQuantities.Volume).AsEnumerable();
        }

        /// <summary>
        /// Builds one row per pumping station with year-to-date volume, start count and functioning
        /// time.
        /// </summary>
        internal static async Task<TableValues> ComputeCalendarPumping(IArea instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance, null);
            ValidationHelper.IsNotNull(context, null);

            // Prepare result dedicated calendar pompage object
            var headerResult = calendarPumping;
            // The window runs from the value RoundToBegenningOfYear returns for the context end
            // time up to that end time.
            var endTime = context.EndTime;
            var startTime = context.EndTime.RoundToBegenningOfYear();

            var pumpingStations = context.GetDescendantsUsingDefaultHierarchy<IPumpingStation>(instance);
            var rowsResult = new List<TableRow>();

            foreach (var pumpingStation in pumpingStations)
            {
                // Evaluates to null when the station has no reference flow or no hourly volume
                // series. In that case no query runs and the row's volume is null.
                var dataSamplesTask = pumpingStation.ReferenceFlow?.HourlyVolumeTimeSeries?.GetDataSamplesAsync(startTime, endTime, false,
                    queryFlags: TimeSeriesExtensionQueryFlags.None,
                    snapshotTime: context.SnapshotTime);
                var dataSamples = dataSamplesTask != null ? await dataSamplesTask : null;

                var yearVolumePumped = dataSamples?.AggregateDataSamples(AggregationFunction.Sum);
                // These stay null for a station with no pumps, so the row shows no value rather
                // than zero.
                double? yearNumberStarts = default;
                double? yearTimeDuration = default;

                var pumps = pumpingStation.Pumps?.Select(p => p as Pump);

                if (pumps != null && pumps.Any())
                {

                    // Starting at 0 makes the additions below work, but nullable addition is
                    // lifted. If any pump lacks a series, the total becomes null and stays null.
                    // For example, 0 + 4 + null gives null, not 4.
                    yearNumberStarts = 0;
                    yearTimeDuration = 0;

                    foreach (var pump in pumps)
                    {
                        yearNumberStarts = yearNumberStarts + await GetAggregatedData(
                            pump,
                            "NumberOfStart1h",
                            AggregationFunction.Sum,
                            startTime,
                            endTime,
                            context.SnapshotTime);

                        yearTimeDuration = yearTimeDuration + await GetAggregatedData(
                            pump,
                            "FunctioningTime1h",
                            AggregationFunction.Sum,
                            startTime,
                            endTime,
                            context.SnapshotTime);
                    }
                }

                // Values are added in the same order as the header columns. Start counts carry no
                // quantity, while volume and duration are tagged.
                var row = new TableRow(pumpingStation.Name);
                rowsResult.Add(row);
                row.AddValues(StandardQuantities.Volume, yearVolumePumped);
                row.AddValue(yearNumberStarts);
                row.AddValues(StandardQuantities.Duration, yearTimeDuration);
            }

            // Each LocalizableString header is cast to string when the table is built.
            return new TableValues(headerResult.Select(c => (string)c), rowsResult);
        }

        /// <summary>
        /// Looks up the entity's attached scalar series by tag and aggregates its samples over the
        /// window. Returns null when no series is attached under that tag.
        /// </summary>
        private static async Task<double?> GetAggregatedData(
            IInfluxEntity entity,
            string attachedEntityTagName,
            AggregationFunction aggregationFunction,
            DateTime startTime,
            DateTime endTime,
            DateTime? snapshotTime)
        {
            var dataSamplesTask = entity
                .GetAttachedScalarTimeSeries(attachedEntityTagName)
                ?.GetDataSamplesAsync(startTime, endTime, false,
                queryFlags: TimeSeriesExtensionQueryFlags.None,
                snapshotTime: snapshotTime);
            var dataSamples = dataSamplesTask != null ? await dataSamplesTask : null;

            var result = dataSamples?.AggregateDataSamples(aggregationFunction);
            return result;
        }

        private static Task<IEnumerable<DataSample<double>>> RegisterScalarPumpedVolumeComputation(IArea instance, IIndicatorComputeContext context)
        {
            // This lookup goes through the hierarchy service by area id and applies the rights
            // filter, unlike the direct descendant lookups above.
            var pumpingStations = context.HierarchyService.GetDescendantsUsingDefaultHierarchyAndRightsFilter<IPumpingStation>(instance.Id);
            var computePumpedVolume = new AreaIndicatorComputePumpedVolume(context);

            // Each station's FlowTimeSeries is registered and constrained to be positive.
            // AreaIndicatorComputePumpedVolume computes each series' samples, and the series are
            // summed together.
            var result = ScalarIndicatorContextBuilder.Create(context)
                .RegisterTimeSeries(pumpingStations.Select(ps => ps.FlowTimeSeries).ToArray())
                .ShouldBePositive()
                .UseSamplesComputer(computePumpedVolume)
                .UseSeriesComputer(AggregationFunction.Sum)
                .BuildIndicatorContext();

            // The scalar computer is resolved on each call, and its task is returned without
            // awaiting.
            return context.ServiceProvider.GetService<IScalarIndicatorComputer>().ComputeAsync(result);
        }

        private static Task<DataSample<double>> RegisterInstantPumpedVolumeComputation(IArea instance, IIndicatorComputeContext context)
        {
            var pumpingStations = context.HierarchyService.GetDescendantsUsingDefaultHierarchyAndRightsFilter<IPumpingStation>(instance.Id);
            var computePumpedVolume = new AreaIndicatorComputePumpedVolume(context);

            // Same pipeline as the scalar version, plus a results computer that sums the
            // per-series results into the single instant sample.
            var result = InstantIndicatorContextBuilder.Create(context)
                .RegisterTimeSeries(pumpingStations.Select(ps => ps.FlowTimeSeries).ToArray())
                .ShouldBePositive()
                .UseSamplesComputer(computePumpedVolume)
                .UseSeriesComputer(AggregationFunction.Sum)
                .UseResultsComputer(AggregationFunction.Sum)
                .BuildIndicatorContext();

            return context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(result);
        }
    }
}
