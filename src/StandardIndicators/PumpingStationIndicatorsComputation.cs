using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.TimeSeries;
using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Water.Entities;

namespace FendaVia.Influx.Monitoring.StandardIndicators
{
    /// <summary>
    /// Computes monitoring indicators specific for pumping station entities
    /// </summary>
    public static class PumpingStationIndicatorsComputation
    {
        /// <summary>
        /// Compute <see cref="IndicatorsResources.PumpNumberOfHourFunctioning"/> value
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static async Task<IEnumerable<DataSample<double>>> ComputePumpFunctioningTime(IPumpingStation instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            // The hourly functioning time of each pump is summed over time and then across pumps.
            // Hours with no data count as 0.
            return await context.GetAggregatedData(instance.Pumps.Select(p => p as Entities.Pump), "FunctioningTime1h", AggregationFunction.Sum, AggregationFunction.Sum, fallbackDataValue: 0);
        }

        /// <summary>
        /// Compute <see cref="IndicatorsResources.PumpNumberOfStart"/> value
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static async Task<IEnumerable<DataSample<double>>> ComputeNumberOfStarts(IPumpingStation instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            // Same pattern as running hours: hourly start counts are summed per pump, then across
            // pumps, with 0 when there is no data.
            return await context.GetAggregatedData(instance.Pumps.Select(p => p as Entities.Pump), "NumberOfStart1h", AggregationFunction.Sum, AggregationFunction.Sum, fallbackDataValue: 0);
        }

        /// <summary>
        /// Compute <see cref="IndicatorsResources.Pump24HPumpedVolume"/> value
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static async Task<IEnumerable<DataSample<double>>> ComputePumpedVolume24H(IPumpingStation instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);
            // Only the reference flow's hourly volume series is used, so it must exist. Individual
            // pump flows are not consulted.
            ValidationHelper.IsNotNull(instance?.ReferenceFlow?.HourlyVolumeTimeSeries);

            return await context.GetAggregatedData(instance.ReferenceFlow.HourlyVolumeTimeSeries, AggregationFunction.Sum,
                                                    fallbackDataValue: 0);
        }

        /// <summary>
        /// Compute <see cref="IndicatorsResources.PumpNumberOfDefaults"/> value
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static async Task<IEnumerable<DataSample<double>>> ComputeNumberOfDefaults(IPumpingStation instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            List<List<DataSample<double>>> tsSamples = new List<List<DataSample<double>>>();

            DateTime startTime = context.ComputePeriod.StartTime;

            foreach (var pump in instance.Pumps.Select(p => p as Entities.Pump))
            {
                // Samples are read from the start of the period, converted to UTC, and sorted by
                // time so each pump series is in time order before alignment. The trailing true
                // argument is passed unchanged to GetDataSamples and may bring in samples that lie
                // before the start or at and after the end.
                var pumpSamples = pump.FaultTimeSeries?.GetDataSamples(startTime.ToUniversalTime(), context.EndTime, true, TimeSeriesExtensionQueryFlags.None, context.SnapshotTime)
                                                        .OrderBy(s => s.Time)
                                                        .ToList();
                // Pumps without a fault series, or with no samples in the period, are skipped, so
                // they add nothing to the sum.
                if (pumpSamples is not null && pumpSamples.Count > 0)
                {
                    tsSamples.Add(pumpSamples);
                }
            }

            if (tsSamples.Count > 0)
            {
                // Summing can produce points outside [start, end), so they are filtered
                // out. The result is then sorted again because those points are stamped with the
                // latest time of each aligned row.
                return SumSeriesDataSamples(tsSamples).Where(s => s.Time >= startTime && s.Time < context.EndTime).OrderBy(s => s.Time).ToList();
            }

            // If no pump has any samples, the result is an empty sequence rather than a
            // zero-valued point.
            return new DataSample<double>[0];
        }

        /// <summary>
        /// Compute <see cref="IndicatorsResources.PumpNumberOfRun"/> value
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static async Task<IEnumerable<DataSample<double>>> ComputeNumberOfRuns(IPumpingStation instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            List<List<DataSample<double>>> tsSamples = new List<List<DataSample<double>>>();

            foreach (var pump in instance.Pumps.Select(p => p as Entities.Pump))
            {
                // This reads from context.StartTime, while the fault count reads from
                // ComputePeriod.StartTime. Both values are converted to UTC for the query, but the
                // filter below compares against the unconverted value.
                var pumpSamples = pump.RunTimeSeries?.GetDataSamples(context.StartTime.ToUniversalTime(), context.EndTime, true, TimeSeriesExtensionQueryFlags.None, context.SnapshotTime)
                                        .OrderBy(s => s.Time)
                                        .ToList();
                if (pumpSamples is not null && pumpSamples.Count > 0)
                {
                    tsSamples.Add(pumpSamples);
                }
            }

            if (tsSamples.Count > 0)
            {
                return SumSeriesDataSamples(tsSamples).Where(s => s.Time >= context.StartTime && s.Time < context.EndTime).OrderBy(s => s.Time).ToList();
            }

            return new DataSample<double>[0];
        }

        /// <summary>
        /// Adds several pump series point by point after aligning them on a shared time grid. Each
        /// output point carries the latest timestamp in its aligned row. For example, pump A at
        /// 10:00 with value 2 and pump B at 10:05 with value 3 gives one point at 10:05 with value
        /// 5.
        /// </summary>
        internal static IEnumerable<DataSample<double>> SumSeriesDataSamples(List<List<DataSample<double>>> scalarTimeSeriesSamples)
        {
            List<DataSample<double>> result = new List<DataSample<double>>();

            if (scalarTimeSeriesSamples.Count > 0)
            {
                // Alignment uses forward steps, so every aligned array is assumed to have the same
                // length as the first one. The loop below is bounded by aligned[0].Length for that
                // reason.
                IReadOnlyList<DataSample<double>[]> aligned = InfluxDataSampleHelper.SynchronizeSeriesSamplesUsingForwardStep(scalarTimeSeriesSamples);

                for (int sampleIndex = 0; sampleIndex < aligned[0].Length; sampleIndex++)
                {
                    // A missing sample counts as zero, so one pump with no value still lets the
                    // others add up.
                    double sum = aligned.Sum(s => s[sampleIndex].IsMissing ? 0 : s[sampleIndex].Value);
                    DateTime? lastSampleTime = aligned.Select(pump => pump[sampleIndex]).OrderBy(sample => sample.Time).LastOrDefault()?.Time;

                    // A row whose samples give no time produces no output point.
                    if (lastSampleTime.HasValue)
                    {
                        result.Add(InfluxDataSampleHelper.CreateRaw(lastSampleTime.Value, sum));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Calculates the cumulative pumped volume for a pumping station.
        /// </summary>
        /// <param name="instance">The pumping station entity.</param>
        /// <param name="context">The indicator compute context.</param>
        /// <returns>A task that represents the asynchronous operation. The task result is an enumerable collection of <see cref="DataSample{Double}"/> representing the computed pumped volume.</returns>
        internal static Task<IEnumerable<DataSample<double>>> ComputePumpedVolume(IEntityBase instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            IEnumerable<ScalarTimeSeries> flowTimeSeries = GetFlowTimesSeries(instance, context);

            // Each flow series is integrated over time to get a volume, and the series are then
            // summed across stations. Flow values are required to be positive. The sample before
            // the period is included so the integral covers the time from the period start up to
            // the first sample.
            var scalarContext = ScalarIndicatorContextBuilder.Create(context)
                .RegisterTimeSeries(flowTimeSeries.ToArray())
                .ShouldBePositive()
                .IncludePreviousSample()
                .UseSamplesComputer(AggregationFunction.Integral)
                .UseSeriesComputer(AggregationFunction.Sum)
                .BuildIndicatorContext();

            return context.ServiceProvider.GetService<IScalarIndicatorComputer>().ComputeAsync(scalarContext);
        }

        /// <summary>
        /// Computes the instant pumped volume for a given pumping station.
        /// </summary>
        /// <param name="instance">The pumping station entity.</param>
        /// <param name="context">The indicator compute context containing service provider and time series data.</param>
        /// <returns>A task that represents the asynchronous operation. The task result is an enumerable collection of <see cref="DoubleNamedValue"/>.</returns>
        internal static async Task<IEnumerable<DoubleNamedValue>> ComputeInstantPumpedVolume(IEntityBase instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance);
            ValidationHelper.IsNotNull(context);

            IEnumerable<ScalarTimeSeries> flowTimeSeries = GetFlowTimesSeries(instance, context);

            // Same integration as the cumulative volume. The per-station results are then summed
            // once more into a single value.
            var scalarContext = InstantIndicatorContextBuilder.Create(context)
                .RegisterTimeSeries(flowTimeSeries.ToArray())
                .ShouldBePositive()
                .IncludePreviousSample()
                .UseSamplesComputer(AggregationFunction.Integral)
                .UseSeriesComputer(AggregationFunction.Sum)
                .UseResultsComputer(AggregationFunction.Sum)
                .BuildIndicatorContext();

            var sample = await context.ServiceProvider.GetService<IInstantIndicatorComputer>().ComputeAsync(scalarContext);

            // The single computed sample is wrapped as one named value in volume units.
            return DoubleNamedValue.Create(IndicatorsResources.PumpedVolume, sample, StandardQuantities.Volume).AsEnumerable();
        }

        /// <summary>
        /// Gets the flow time series for a given pumping station entity.
        /// </summary>
        /// <param name="instance">The pumping station entity.</param>
        /// <param name="context">The indicator compute context containing hierarchy service.</param>
        /// <returns>An enumerable collection of <see cref="ScalarTimeSeries"/> representing the flow time series.</returns>
        /// <exception cref="InvalidOperationException">Thrown when the instance type is neither <see cref="IPumpingStation"/> nor <see cref="IArea"/>.</exception>
        private static IEnumerable<ScalarTimeSeries> GetFlowTimesSeries(IEntityBase instance, IIndicatorComputeContext context)
        {
            IEnumerable<IPumpingStation> stations = null;

            if (instance is IPumpingStation ps)
            {
                stations = new List<IPumpingStation>() { ps };
            }
            else if (instance is IArea)
            {
                // For an area, every pumping station below it in the default hierarchy that the
                // rights filter allows is included. An area with no such stations yields no flow
                // series.
                stations = context.HierarchyService.GetDescendantsUsingDefaultHierarchyAndRightsFilter<IPumpingStation>(instance.Id);
            }
            else
            {
                throw new InvalidOperationException($"Computation of pumping station indicator not possible for {instance.Name} ({instance.GetType()})");
            }

            // A station with no flow series contributes a null entry to the returned sequence.
            return stations.Select(ps => ps.FlowTimeSeries);
        }
    }
}
