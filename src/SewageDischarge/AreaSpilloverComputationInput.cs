/*
 * Keeps the inputs of an area spillover computation in memory. Observed samples and forecast issue
 * times are stored per time series id, and forecast samples are fetched on demand and cached per
 * series and forecast time. AddDataSamples and AddForecastTimes must run before the matching
 * getters. A getter asked about an id that was never added logs an error and returns an empty
 * array. Both getters expect the stored arrays to be sorted by ascending time, because they stop
 * scanning at the first entry past the end.
 */
using System.Diagnostics;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

internal class AreaSpilloverComputationInput
{
    private static readonly TraceSource TraceSource = Consts.CreateTraceSource();

    /// <summary>
    /// Length of the forecast window requested after each forecast issue time.
    /// </summary>
    private readonly TimeSpan forecastHorizon;

    private readonly Dictionary<Guid, DataSample<double>[]> timeSeriesToDataSamples = new();
    private readonly Dictionary<Guid, DateTime[]> timeSeriesToForecastTimes = new();
    /// <summary>
    /// Cache filled by GetForecastDataSamples, so each series and forecast time pair is fetched
    /// only once.
    /// </summary>
    private readonly Dictionary<TimeSeriesTOF, ForecastDataSamples<double>> timeSeriesTOFToForecastDataSamples = new();

    public AreaSpilloverComputationInput(TimeSpan forecastHorizon)
    {
        this.forecastHorizon = forecastHorizon;
    }

    /// <summary>
    /// Returns the stored samples with times from start to end inclusive. It also puts the latest
    /// valid sample before start in front, unless the first sample in range is already valid and
    /// exactly at start. Example: with samples at 09:50 (valid) and 10:10, and start at 10:00, the
    /// result is [09:50, 10:10].
    /// </summary>
    public DataSample<double>[] GetDataSamplesWithPreviousValid(ScalarTimeSeries timeSeries, DateTime start, DateTime end)
    {
        if (!timeSeriesToDataSamples.TryGetValue(timeSeries.Id, out var timeSeriesDataSamples))
        {
            TraceSource.TraceError($"ArealSpillover ComputationInput GetDataSample - observed data not loaded for timeSeries id = '{timeSeries.Id}'.");
            return [];
        }

        var dataSamples = new List<DataSample<double>>();

        DataSample<double>? previousValid = null;

        for (int i = 0; i < timeSeriesDataSamples.Length; i++)
        {
            if (timeSeriesDataSamples[i].Time > end)
            {
                break;
            }

            if (timeSeriesDataSamples[i].Time >= start)
            {
                dataSamples.Add(timeSeriesDataSamples[i]);
            }
            else if (timeSeriesDataSamples[i].Time < start && timeSeriesDataSamples[i].IsValidAndNotMissing())
            {
                // Overwritten on each match, so after the loop it holds the latest valid sample
                // before start.
                previousValid = timeSeriesDataSamples[i];
            }
        }

        if (!(dataSamples.Count > 0 && dataSamples[0].Time == start && dataSamples[0].IsValidAndNotMissing()) && previousValid is not null)
        {
            dataSamples.Insert(0, previousValid);
        }

        return dataSamples.ToArray();
    }

    /// <summary>
    /// Same inclusive, sorted scan as the sample getter, applied to forecast issue times.
    /// </summary>
    public DateTime[] GetAllForecastTimes(ScalarTimeSeries timeSeries, DateTime start, DateTime end)
    {
        if (!timeSeriesToForecastTimes.TryGetValue(timeSeries.Id, out var forecastTimes))
        {
            TraceSource.TraceError($"ArealSpillover ComputationInput GetAllForecastTimes - forecastTimes not loaded for timeSeries id = '{timeSeries.Id}'.");
            return [];
        }

        var results = new List<DateTime>();
        for (int i = 0; i < forecastTimes.Length; i++)
        {
            if (forecastTimes[i] > end)
            {
                break;
            }
            if (forecastTimes[i] >= start)
            {
                results.Add(forecastTimes[i]);
            }
        }
        return results.ToArray();
    }

    /// <summary>
    /// Returns the cached samples if they exist. Otherwise it queries the forecast issued at
    /// forecastTime over forecastTime to forecastTime plus the horizon, then caches the result.
    /// </summary>
    public async Task<ForecastDataSamples<double>> GetForecastDataSamples(ScalarTimeSeries timeSeries, DateTime forecastTime)
    {
        var key = new TimeSeriesTOF(timeSeries.Id, forecastTime);
        if (timeSeriesTOFToForecastDataSamples.TryGetValue(key, out var forecastDataSamples))
        {
            return forecastDataSamples;
        }

        var predictHorizonTime = forecastTime.Add(forecastHorizon);

        var forecastDataQuery = new TimeSeriesForecastDataIntervalQuery(forecastTime, new IntervalTimeSeriesQuery(forecastTime, predictHorizonTime));

        forecastDataSamples = await timeSeries.GetForecastDataSamplesAsync(forecastDataQuery).ConfigureAwait(false);
        timeSeriesTOFToForecastDataSamples.Add(key, forecastDataSamples);
        return forecastDataSamples;
    }

    /// <summary>
    /// Each id can be added only once; a second call for the same id throws.
    /// </summary>
    public void AddDataSamples(Guid timeSeriesId, DataSample<double>[] dataSamples)
    {
        if (!timeSeriesToDataSamples.TryAdd(timeSeriesId, dataSamples))
        {
            throw new InvalidOperationException($"AreaSpillover computation input - observed dataSamples already append for timeSeries id = '{timeSeriesId}'");
        }
    }

    public void AddForecastTimes(Guid timeSeriesId, DateTime[] forecastTimes)
    {
        if (!timeSeriesToForecastTimes.TryAdd(timeSeriesId, forecastTimes))
        {
            throw new InvalidOperationException($"AreaSpillover computation input - forecast times already append for timeSeries id = '{timeSeriesId}'");
        }
    }

    /// <summary>
    /// Cache key with value equality: two instances with the same id and forecast time hash and
    /// compare equal, so they find the same entry.
    /// </summary>
    private class TimeSeriesTOF
    {
        public TimeSeriesTOF(Guid timeSeriesId, DateTime forecastTime)
        {
            TimeSeriesId = timeSeriesId;
            ForecastTime = forecastTime;
        }

        public Guid TimeSeriesId { get; set; }
        public DateTime ForecastTime { get; set; }

        public override bool Equals(object? obj)
        {
            var other = obj as TimeSeriesTOF;
            return TimeSeriesId == other.TimeSeriesId && ForecastTime == other.ForecastTime;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(TimeSeriesId, ForecastTime);
        }
    }
}
