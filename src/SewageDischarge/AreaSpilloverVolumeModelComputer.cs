/*
 * Turns modelled spill-flow forecasts for an area into hourly volumes. First it builds one
 * estimated volume sample. This sample completes the hour in which observed data stops, by joining
 * the observed samples with the latest forecast issued after them. Then each forecast run is
 * integrated hour by hour from its issue time to the end of its data or of the horizon.
 * ComputeAsync chains these two steps and wraps them in a new result that carries the requested
 * type. The entity store finds the observed flow series attached to the area, using the observed
 * type mapped from the model type. Forecast runs are computed in parallel on the thread pool.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

internal class AreaSpilloverVolumeModelComputer : AreaSpilloverVolumeComputerBase
{
    private readonly TimeSpan forecastHorizon;
    /// <summary>
    /// Maps each model flow type to its observed counterpart. A result type missing from this map
    /// makes the indexer below throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<string, string> modelFlowTypeToFlowObservedType = new()
    {
        { Constants.StormWaterSpilledFlowModelType, Constants.StormWaterSpilledFlowType},
        { Constants.StormWaterModelSpilledFlowModelType, Constants.StormWaterModelSpilledFlowType},
        { Constants.SewerNetworkSpilledFlowModelType, Constants.SewerNetworkSpilledFlowType},
        { Constants.SewerNetworkModelSpilledFlowModelType, Constants.SewerNetworkModelSpilledFlowType},
        { Constants.WaterResourceSpilledFlowModelType, Constants.WaterResourceSpilledFlowType},
        { Constants.WaterResourceModelSpilledFlowModelType, Constants.WaterResourceModelSpilledFlowType},
    };

    private readonly Execution.IExecutionEntityStore entityStore;

    public AreaSpilloverVolumeModelComputer(TimeSpan forecastHorizon, Execution.IExecutionEntityStore entityStore)
    {
        this.forecastHorizon = forecastHorizon;
        this.entityStore = entityStore;
    }

    public async Task<AreaSpilloverForecastComputeResult> ComputeAsync(AreaSpilloverForecastComputeResult result, AreaSpilloverObservedComputeResult corresponding, string resultType, CancellationToken cancellationToken)
    {
        ValidationHelper.IsNotNull(result);
        ValidationHelper.IsNotNull(corresponding);
        ValidationHelper.IsNotNullOrWhiteSpace(resultType);
        var observedSamples = await ComputeObservedVolumeToComplete(result, corresponding, cancellationToken).ConfigureAwait(false);
        var forecastSamples = await ComputeForecastAsync(result.ForecastDataSamples).ConfigureAwait(false);
        return new AreaSpilloverForecastComputeResult(result.AreaId, resultType, result.Start, result.End, observedSamples, forecastSamples);
    }

    /// <summary>
    /// Takes the later of the attached series' last sample time and the latest corresponding sample
    /// time, and finds the hourly interval that strictly contains it. It then keeps the latest
    /// forecast issued after that time and before the interval ends. Example: with observed data
    /// ending at 10:20, the interval is 10:00 to 11:00, and a forecast issued at 10:40 wins over
    /// one issued at 10:30.
    /// </summary>
    private async Task<IEnumerable<DataSample<double>>> ComputeObservedVolumeToComplete(AreaSpilloverForecastComputeResult result, AreaSpilloverObservedComputeResult correspondingResult, CancellationToken cancellationToken)
    {
        if (correspondingResult.Samples == null || !correspondingResult.Samples.Any())
        {
            return Enumerable.Empty<DataSample<double>>();
        }
        DateTime lastTimeOfCorrespondingObserved = DateTime.MinValue;

        var tag = AreaSpilloverComputeResultSaver.GetTagFromComputationType(modelFlowTypeToFlowObservedType[result.Type]);
        var correspondingEntity = entityStore.GetEntity<InfluxEntity>(result.AreaId);
        var correspondingFlowObserved = correspondingEntity.GetAttachedScalarTimeSeries(tag);

        if (correspondingFlowObserved is not null && correspondingFlowObserved.LastDataSampleTime.HasValue)
        {
            lastTimeOfCorrespondingObserved = correspondingFlowObserved.LastDataSampleTime.Value;
        }

        if (correspondingResult is not null)
        {
            lastTimeOfCorrespondingObserved = lastTimeOfCorrespondingObserved.Max(correspondingResult.Samples.Max(sample => sample.Time));
        }

        // Splits the result period into one-hour intervals.
        var period = ComputePeriod.Create(result.Start, result.End, TimeSpan.FromHours(1));
        // A last observed time exactly on an hour boundary matches no interval, so nothing is
        // completed.
        var correspondingInterval = GetCorrespondingIntervalForDate(period.Intervals, lastTimeOfCorrespondingObserved);
        if (correspondingInterval is null)
        {
            return Enumerable.Empty<DataSample<double>>();
        }
        var lastForecast = result.ForecastDataSamples.Where(forecast =>
                                                    forecast.Forecast.Time < correspondingInterval.Value.EndTime &&
                                                    forecast.Forecast.Time > lastTimeOfCorrespondingObserved).OrderBy(forecast => forecast.Forecast.Time).LastOrDefault();
        if (lastForecast is null)
        {
            return Enumerable.Empty<DataSample<double>>();
        }
        var observedVolumeToCompleteSample = await ComputeObservedVolumeAsync(correspondingResult!, lastForecast, lastTimeOfCorrespondingObserved, correspondingInterval.Value, cancellationToken).ConfigureAwait(false);
        if (observedVolumeToCompleteSample is null)
            return Enumerable.Empty<DataSample<double>>();

        return new List<DataSample<double>> { observedVolumeToCompleteSample };
    }

    /// <summary>
    /// Runs with no samples are skipped, because GetComputeEndTimeForForecast takes a Max over the
    /// samples and would throw on an empty set. Runs that return null, because their start is not
    /// before their end, are dropped.
    /// </summary>
    private async Task<IEnumerable<ForecastDataSamples<double>>> ComputeForecastAsync(IEnumerable<ForecastDataSamples<double>> forecasts)
    {
        var tasks = new List<Task<ForecastDataSamples<double>?>>();
        foreach (var forecast in forecasts)
        {
            if (forecast.DataSamples.Count == 0)
                continue;
            tasks.Add(Task.Run(() => ComputeForecast(forecast.Forecast.Time, GetComputeEndTimeForForecast(forecast), forecast.DataSamples)));
        }
        var task = tasks.ToArray();
        Task.WaitAll(task);
        return task.Select(task => task.Result).Where(x => x is not null);
    }

    private ForecastDataSamples<double>? ComputeForecast(DateTime forecastTime, DateTime end, IEnumerable<DataSample<double>> samples)
    {
        var start = GetForecastVolumeComputationStartTime(forecastTime);

        if (start >= end)
            return null;

        // Integrates the forecast flow over each hourly step from start to end, which turns flow
        // into volume per hour.
        var observed = InfluxDataSampleHelper.AggregateDataSamples(start, end, TimeSpan.FromHours(1), AggregationFunction.Integral, samples);

        // Each hourly volume takes its status from the source forecast samples, through
        // GetStatusForSample.
        var result = observed.Select(sample => sample.DuplicateWithStatus(GetStatusForSample(sample, samples)));
        return new ForecastDataSamples<double>(new Forecast(forecastTime), result.ToReadOnlyCollection());
    }

    /// <summary>
    /// La restitution de la prevision considere des pas d'intégration horaires.
    /// Si le forecastTime est positionné à une heure du matin, l'integrale des 30 dernières minutes de la nuit precedente ne doit pas être comptées,
    /// il faut décaler la prevision d'1h.
    /// </summary>
    private DateTime GetForecastVolumeComputationStartTime(DateTime forecastTime)
    {
        // A whole-hour issue time is used as it is. Any other time is moved one hour later and
        // rounded to the hour.
        if (forecastTime.Minute == 0)
        {
            return forecastTime;
        }
        else
        {
            return forecastTime.AddHours(1).RoundDate(TimeSpan.FromHours(1));
        }
    }

    /// <summary>
    /// The end is the earlier of the horizon end and the last forecast sample, moved to the next
    /// whole hour. Example: 14:20 gives 15:00, and 14:00 gives 15:00 as well. Only the branch that
    /// truncates the minutes marks the result as UTC.
    /// </summary>
    private DateTime GetComputeEndTimeForForecast(ForecastDataSamples<double> forecastDataSamples)
    {
        var forecastEndTime = forecastDataSamples.Forecast.Time.Add(forecastHorizon);
        var lastForecastedSampleTime = forecastDataSamples.DataSamples.Max(sample => sample.Time);

        var maxComputeTime = forecastEndTime.Min(lastForecastedSampleTime);

        if (maxComputeTime.Minute > 0)
        {
            maxComputeTime = maxComputeTime.AddHours(1);
            maxComputeTime = new DateTime(maxComputeTime.Year, maxComputeTime.Month, maxComputeTime.Day, maxComputeTime.Hour, 0, 0, DateTimeKind.Utc);
        }
        else
        {
            maxComputeTime = maxComputeTime.AddHours(1);
        }
        return maxComputeTime;
    }

    /// <summary>
    /// Both bounds are strict, so a date equal to an interval's start or end matches nothing.
    /// </summary>
    private InfluxPeriodInterval? GetCorrespondingIntervalForDate(InfluxPeriodInterval[] intervals, DateTime date)
    {
        foreach (var interval in intervals)
        {
            if (date > interval.StartTime && date < interval.EndTime)
            {
                return interval;
            }
        }

        return null;
    }

    /// <summary>
    /// Joins all corresponding observed samples with the forecast samples after the last observed
    /// time, up to the interval end. It keeps only valid samples and integrates them over the whole
    /// interval. The volume is returned as one Estimated sample stamped at the interval start.
    /// </summary>
    private async Task<DataSample<double>?> ComputeObservedVolumeAsync(AreaSpilloverComputeResultBase correspondingResult, ForecastDataSamples<double> lastForecast, DateTime lastObservedTime, InfluxPeriodInterval interval, CancellationToken cancellationToken)
    {
        var dataInPeriod = new List<DataSample<double>>();

        if (correspondingResult?.Samples is null)
        {
            return null;
        }
        dataInPeriod.AddRange(correspondingResult.Samples);
        dataInPeriod.AddRange(lastForecast.DataSamples.Where(sample => sample.Time > lastObservedTime && sample.Time <= interval.EndTime));
        dataInPeriod = dataInPeriod.Where(sample => sample.IsValidAndNotMissing()).ToList();

        // Without data at or before the interval start, the integral would miss the start of the
        // hour.
        if (!IsIntervalFilled(dataInPeriod, interval))
        {
            return null;
        }

        var volumeSecondRemainingOnInterval = ScalarMathMethods.Integral(interval.StartTime, interval.EndTime, dataInPeriod, isEquidistant: true);

        if (volumeSecondRemainingOnInterval is not null)
        {
            return InfluxDataSampleHelper.CreateRawBuilder(interval.StartTime, volumeSecondRemainingOnInterval.Value, isNormalized: true).WithStatus(DataSampleStatus.Estimated);
        }
        return null;
    }

    /// <summary>
    /// The interval counts as filled when its earliest sample is at or before the interval start.
    /// Coverage up to the interval end is not checked here.
    /// </summary>
    private static bool IsIntervalFilled(List<DataSample<double>> dataInPeriod, InfluxPeriodInterval interval)
    {
        if (dataInPeriod.Count == 0) return false;
        if (dataInPeriod.MinBy(data => data.Time)!.Time > interval.StartTime)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Looks at every source sample earlier than one hour after the aggregated sample's time,
    /// including all older ones. It returns the status with the lowest priority value among them,
    /// or Estimated when there are none.
    /// </summary>
    protected DataSampleStatus GetStatusForSample(DataSample<double> sample, IEnumerable<DataSample<double>> samples)
    {
        var samplesInSecondPeriod = samples.Where(s => s.Time < sample.Time.AddHours(1));
        DataSampleStatus status = DataSampleStatus.Estimated;
        if (samplesInSecondPeriod.Any())
        {
            status = DataSampleStatus.FromPriority(samplesInSecondPeriod.Min(e => e.Status.Priority));
        }
        return status;
    }
}
