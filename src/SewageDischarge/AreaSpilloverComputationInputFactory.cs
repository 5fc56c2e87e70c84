/*
 * Builds the input for an area spillover computation from the changes recorded by a time-series
 * tracker. Each changed series first gets a tracked window and, for series tied to an observed
 * computation type, its samples around that window. Dependency entries touched by those windows
 * become compute queries, and forecast queries with no observed query for the same area get one
 * added. The samples of observed series are then loaded over the span of all queries, and forecast
 * times over the span of the original queries. The caller receives the input together with the
 * original queries only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Execution;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

/// <summary>
/// One instance serves one change set and one dependency snapshot; nothing is cached between calls
/// to LoadComputationInputAsync.
/// </summary>
internal class AreaSpilloverComputationInputFactory
{
    private readonly TimeSeriesTrackerChangeSet changeSet;
    /// <summary>
    /// Maps each area and computation type to its dependency series, and each series back to the
    /// area and type pairs it belongs to.
    /// </summary>
    private readonly AreaSpilloverComputationDependencies dependencies;

    private readonly TimeSpan forecastHorizon;
    private readonly ITimeService timeService;

    public AreaSpilloverComputationInputFactory(
        TimeSeriesTrackerChangeSet changeSet,
        AreaSpilloverComputationDependencies dependencies,
        TimeSpan forecastHorizon,
        ITimeService timeService)
    {
        this.changeSet = changeSet;
        this.dependencies = dependencies;
        this.forecastHorizon = forecastHorizon;
        this.timeService = timeService;
    }

    /// <summary>
    /// The steps run in a fixed order: tracker windows feed the queries, and the queries bound both
    /// loads. The additional observed queries widen the sample load but are left out of the
    /// returned list and the forecast-time load.
    /// </summary>
    public async Task<(AreaSpilloverComputationInput, List<AreaSpilloverComputeQuery>)> LoadComputationInputAsync(
        IInfluxTaskExecutionContext context,
        CancellationToken cancellationToken)
    {
        var computationInput = new AreaSpilloverComputationInput(forecastHorizon);

        var timeSeriesComputationInputsFromTracker = await InitTimeSeriesComputationInputFromTrackerAsync(context, cancellationToken).ConfigureAwait(false);

        var computeQueries = GetComputeQueries(timeSeriesComputationInputsFromTracker);
        var additionalObservedComputeQueries = GetAdditionalCorrespondingObservedComputeQueries(computeQueries);
        var allComputeQueries = computeQueries.Concat(additionalObservedComputeQueries).ToList();

        await LoadComputationInputObservedDataSamplesAsync(computationInput, allComputeQueries, timeSeriesComputationInputsFromTracker, cancellationToken)
            .ConfigureAwait(false);
        await LoadComputationInputForecastTimesAsync(computationInput, computeQueries).ConfigureAwait(false);

        return (computationInput, computeQueries);
    }

    /// <summary>
    /// A change set holding two changes for the same series id makes the dictionary Add throw.
    /// </summary>
    private async Task<Dictionary<Guid, TimeSeriesComputationInput>> InitTimeSeriesComputationInputFromTrackerAsync(
        IInfluxTaskExecutionContext context,
        CancellationToken cancellationToken)
    {
        var timeSeriesComputationInputs = new Dictionary<Guid, TimeSeriesComputationInput>();
        foreach (var change in changeSet.Changes)
        {
            var timeSeriesComputationInput = await GetTimeSeriesComputationInput(change, context, cancellationToken).ConfigureAwait(false);
            timeSeriesComputationInputs.Add(change.TimeSeries.Id, timeSeriesComputationInput);
        }

        return timeSeriesComputationInputs;
    }

    /// <summary>
    /// Non-observed series keep the change window with null samples. Observed series get samples
    /// and a window spanning the samples actually found, stretched up to the context time when
    /// later data may exist.
    /// </summary>
    private async Task<TimeSeriesComputationInput> GetTimeSeriesComputationInput(
        TimeSeriesTrackerChange change,
        IInfluxTaskExecutionContext context,
        CancellationToken cancellationToken)
    {
        var baseTimeSeries = change.TimeSeries;
        if (baseTimeSeries is not ScalarTimeSeries timeSeries)
        {
            throw new InvalidOperationException(
                $"AreaSpilloverModel - Unexpected timeSeries found for timeSeriesId = '{change.TimeSeries.Id}', timeSeriesName = '{change.TimeSeries.Name}'. This timeSeries is not a scalarTimeSeries !");
        }

        if (!IsObservedTimeSeries(timeSeries))
        {
            // Null samples mark a series whose values are not needed as observed data.
            return CreateTimeSeriesComputationInput(change.StartTime, change.EndTime, null);
        }

        // includes endTime to have at least one previous valid sample and one next valid sample for the interpolation algorithm
        var extendedDataSamples = await timeSeries.GetDataSamplesWithPreviousAndNextValidAsync(
            change.StartTime.AddSeconds(-1),
            change.EndTime.AddSeconds(1),
            cancellationToken).ConfigureAwait(false);
        if (extendedDataSamples.Length == 0)
        {
            // An empty array, unlike null, marks an observed series that has no samples in range;
            // GetTimeSeriesDataSamplesAsync then adds nothing around it.
            return CreateTimeSeriesComputationInput(change.StartTime, change.EndTime, Array.Empty<DataSample<double>>());
        }

        var firstTime = extendedDataSamples[0].Time;
        var lastTime = extendedDataSamples[^1].Time;
        // Worked case: change 10:00 to 11:00, last sample 10:59, context time 12:00. Neither test
        // holds, so the series is also read from 11:00:01 to 12:00 and the window becomes first
        // sample to 12:00. With a last sample at 11:05, or a context time of 11:00:00, the window
        // is first to last sample.
        if (lastTime > change.EndTime || context.CurrentTime < change.EndTime.AddSeconds(1))
        {
            // il n'y a pas d'enregistrement dans la fenêtre après endTime, on n'a pas besoin de requêter la base
            return CreateTimeSeriesComputationInput(firstTime, lastTime, extendedDataSamples);
        }

        // On requête la base pour récupérer les samples entre end + 1 seconde et currentTime
        var intervalQuery = new IntervalTimeSeriesQuery(change.EndTime.AddSeconds(1), context.CurrentTime);
        var dataSamples = (await timeSeries.GetDataSamplesAsync(intervalQuery, cancellationToken).ConfigureAwait(false)).ToArray();

        // at least one sample
        var concatenatedDataSamples = extendedDataSamples.Concat(dataSamples).ToArray();
        return CreateTimeSeriesComputationInput(firstTime, context.CurrentTime, concatenatedDataSamples);
    }

    /// <summary>
    /// Any one association with an observed type is enough, even if the series also serves forecast
    /// types.
    /// </summary>
    private bool IsObservedTimeSeries(ScalarTimeSeries timeSeries)
    {
        if (dependencies.GetAreaTypeAssociationsForSerie(timeSeries)
                .Any(key => Constants.ObsComputationTypes.Contains(key.Type)))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds one query per dependency entry that has at least one tracked series. For example,
    /// tracked windows of 10:00 to 11:00 and 10:30 to 12:00 give a query from 10:00 to 12:00. The
    /// query still carries every non-null series of the entry, tracked or not.
    /// </summary>
    private List<AreaSpilloverComputeQuery> GetComputeQueries(
        Dictionary<Guid, TimeSeriesComputationInput> timeSeriesComputationInputs)
    {
        var computeQueries = new List<AreaSpilloverComputeQuery>();
        foreach (var dependencyEntry in dependencies.Get())
        {
            var dependencyTimeSeries = dependencyEntry.Value.SelectNonNull().ToList();
            var intervalTimes = dependencyTimeSeries
                .Where(ts => timeSeriesComputationInputs.ContainsKey(ts.Id))
                .Select(ts => timeSeriesComputationInputs[ts.Id]).Select(computationInput => computationInput.IntervalTime).ToList();
            if (intervalTimes.Count > 0)
            {
                var startRequest = intervalTimes.MinBy(interval => interval.Start).Start;
                var endRequest = intervalTimes.MaxBy(interval => interval.End).End;
                var intervalTime = new IntervalTime(startRequest, endRequest);
                computeQueries.Add(new AreaSpilloverComputeQuery(intervalTime, dependencyTimeSeries)
                {
                    AreaId = dependencyEntry.Key.AreaId,
                    Type = dependencyEntry.Key.Type
                });
            }
        }

        return computeQueries;
    }

    /// <summary>
    /// A series is loaded only if one of its observed area and type pairs has a query. The range is
    /// the union of all queries, not just the matching ones, so every loaded series shares one time
    /// span.
    /// </summary>
    private async Task LoadComputationInputObservedDataSamplesAsync(
        AreaSpilloverComputationInput computationInput,
        List<AreaSpilloverComputeQuery> computeQueries,
        Dictionary<Guid, TimeSeriesComputationInput> timeSeriesComputationInputsFromTracker,
        CancellationToken cancellationToken)
    {
        var tsInDependencies = dependencies.GetAllDependenciesTimeSeries();
        foreach (var timeSeries in tsInDependencies)
        {
            var tsObservedDependenciesKeys = dependencies
                .GetAreaTypeAssociationsForSerie(timeSeries)
                .Where(key => Constants.ObsComputationTypes.Contains(key.Type));

            if (computeQueries.Where(query =>
                    tsObservedDependenciesKeys.Any(dependencyKey => dependencyKey.AreaId == query.AreaId && dependencyKey.Type == query.Type)).Any())
            {
                var startRequest = computeQueries.MinBy(query => query.StartTime).StartTime;
                var endRequest = computeQueries.MaxBy(query => query.EndTime).EndTime;
                var dataSamples = await GetTimeSeriesDataSamplesAsync(timeSeries, startRequest, endRequest, timeSeriesComputationInputsFromTracker, cancellationToken).ConfigureAwait(false);
                computationInput.AddDataSamples(timeSeries.Id, dataSamples);
            }
        }
    }

    /// <summary>
    /// Only the existing queries are checked for a matching observed query, and the added query
    /// reuses the forecast query's interval. As a result, the observed data for that area covers
    /// the forecast period.
    /// </summary>
    private List<AreaSpilloverComputeQuery> GetAdditionalCorrespondingObservedComputeQueries(
        List<AreaSpilloverComputeQuery> computeQueries)
    {
        var forecastComputeQueries = computeQueries.Where(query => Constants.ForecastComputationTypes.Contains(query.Type));
        var additionalObservedComputeQueries = new List<AreaSpilloverComputeQuery>();
        foreach (var forecastComputeQuery in forecastComputeQueries)
        {
            // The forecast type must have an entry in this map.
            var correspondingObservedType = Constants.ModelTypeToObsType[forecastComputeQuery.Type];
            var areaObservedComputeQuery = computeQueries.Any(query => query.AreaId == forecastComputeQuery.AreaId && query.Type == correspondingObservedType);
            if (!areaObservedComputeQuery)
            {
                var intervalTime = new IntervalTime(forecastComputeQuery.StartTime, forecastComputeQuery.EndTime);
                var timeSeries = dependencies
                    .GetDependencies(forecastComputeQuery.AreaId, correspondingObservedType).SelectNonNull();
                additionalObservedComputeQueries.Add(new AreaSpilloverComputeQuery(intervalTime, timeSeries)
                {
                    AreaId = forecastComputeQuery.AreaId,
                    Type = correspondingObservedType
                });
            }
        }

        return additionalObservedComputeQueries;
    }

    /// <summary>
    /// For an untracked series, reads start to end with the previous valid sample. For a tracked
    /// series, reuses its tracked samples and reads only the missing parts on each side. Tracked
    /// series that reach here always have non-null samples, because the same observed-type test
    /// chose both paths.
    /// </summary>
    private async Task<DataSample<double>[]> GetTimeSeriesDataSamplesAsync(
        ScalarTimeSeries timeSeries,
        DateTime start,
        DateTime end,
        Dictionary<Guid, TimeSeriesComputationInput> timeSeriesComputationInputsFromTracker,
        CancellationToken cancellationToken)
    {
        if (!timeSeriesComputationInputsFromTracker.TryGetValue(timeSeries.Id, out var timeSeriesComputationInput))
        {
            return await timeSeries.GetDataSamplesWithPreviousValidAsync(start, end, cancellationToken).ConfigureAwait(false);
        }

        var dataSamplesToAddBefore = Array.Empty<DataSample<double>>();
        // The earlier part ends one second before the first tracked sample, so that sample is not
        // read twice.
        if (timeSeriesComputationInput.IntervalTime.Start > start && timeSeriesComputationInput.DataSamples.Length != 0)
        {
            dataSamplesToAddBefore = await timeSeries.GetDataSamplesWithPreviousValidAsync(start, timeSeriesComputationInput.DataSamples[0].Time.AddSeconds(-1), cancellationToken).ConfigureAwait(false);
        }

        IReadOnlyList<DataSample<double>> dataSamplesToAddAfter = new List<DataSample<double>>();
        // The later part starts one second after the last tracked sample, for the same reason.
        // With no tracked samples, neither side is read and the result stays empty.
        if (timeSeriesComputationInput.IntervalTime.End < end && timeSeriesComputationInput.DataSamples.Length != 0)
        {
            var lastTime = timeSeriesComputationInput.DataSamples[^1].Time;
            var intervalQuery = new IntervalTimeSeriesQuery(lastTime.AddSeconds(1), end);
            dataSamplesToAddAfter = await timeSeries.GetDataSamplesAsync(intervalQuery, cancellationToken).ConfigureAwait(false);
        }

        // Joins the before part, the tracked samples and the after part in that order, which keeps
        // them in time order.
        return dataSamplesToAddBefore.Concat(timeSeriesComputationInput.DataSamples).Concat(dataSamplesToAddAfter).ToArray();
    }

    /// <summary>
    /// Mirrors the observed sample load for forecast types. It receives only the original queries,
    /// so the added observed queries never widen this range.
    /// </summary>
    private async Task LoadComputationInputForecastTimesAsync(
        AreaSpilloverComputationInput computationInput,
        List<AreaSpilloverComputeQuery> computeQueries)
    {
        var tsInDependencies = dependencies.GetAllDependenciesTimeSeries();
        foreach (var timeSeries in tsInDependencies)
        {
            var tsForecastDependenciesKeys = dependencies
                .GetAreaTypeAssociationsForSerie(timeSeries)
                .Where(key => Constants.ForecastComputationTypes.Contains(key.Type));
            if (computeQueries.Where(query =>
                    tsForecastDependenciesKeys.Any(dependencyKey => dependencyKey.AreaId == query.AreaId && dependencyKey.Type == query.Type)).Any())
            {
                var startRequest = computeQueries.MinBy(query => query.StartTime).StartTime;
                var endRequest = computeQueries.MaxBy(query => query.EndTime).EndTime;
                var forecastTimes = await timeSeries.GetForecastTimesAsync(startRequest, endRequest).ConfigureAwait(false);
                computationInput.AddForecastTimes(timeSeries.Id, forecastTimes);
            }
        }
    }

    /// <summary>
    /// The window given here becomes the IntervalTime that GetComputeQueries merges and that
    /// GetTimeSeriesDataSamplesAsync compares against its requested range.
    /// </summary>
    private static TimeSeriesComputationInput CreateTimeSeriesComputationInput(
        DateTime start,
        DateTime end,
        DataSample<double>[]? dataSamples) => new()
    {
        IntervalTime = new IntervalTime(start, end),
        DataSamples = dataSamples
    };

    /// <summary>
    /// Per-series tracker result, keyed by series id. DataSamples is null for non-observed series
    /// and otherwise holds the samples the window was derived from.
    /// </summary>
    private class TimeSeriesComputationInput
    {
        public IntervalTime IntervalTime { get; set; }
        public DataSample<double>[] DataSamples { get; set; }
    }
}
