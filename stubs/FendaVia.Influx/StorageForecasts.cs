// Stand-in for the platform (FendaVia.Em2s.TimeSeries.ForecastData, FendaVia.Em2s.TimeSeries, FendaVia.Influx.Execution):
// forecast runs of a scalar series, held in memory by forecast time, their queries and writes, and the compute
// dispatcher's forecast saves.
using FendaVia.Em2s.TimeSeries.ForecastData;

namespace FendaVia.Em2s.TimeSeries.ForecastData
{
    /// <summary>A forecast run, known by the time it was made.</summary>
    public partial class Forecast
    {
        public Forecast(DateTime time) => this.Time = time;

        public DateTime Time { get; }
    }

    /// <summary>The samples of one forecast run.</summary>
    public partial class ForecastDataSamples<T>
    {
        public ForecastDataSamples(Forecast forecast, IEnumerable<DataSample<T>> dataSamples)
        {
            this.Forecast = forecast;
            this.DataSamples = dataSamples.ToList();
        }

        public Forecast Forecast { get; }

        public List<DataSample<T>> DataSamples { get; }
    }

    /// <summary>The samples of the run made at <see cref="ForecastTime"/> within an interval.</summary>
    public partial class TimeSeriesForecastDataIntervalQuery
    {
        public TimeSeriesForecastDataIntervalQuery(DateTime forecastTime, IntervalTimeSeriesQuery interval)
        {
            this.ForecastTime = forecastTime;
            this.Interval = interval;
        }

        public DateTime ForecastTime { get; }

        public IntervalTimeSeriesQuery Interval { get; }
    }
}

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>The samples in [Start, End).</summary>
    public partial class IntervalTimeSeriesQuery
    {
        public IntervalTimeSeriesQuery(DateTime start, DateTime end)
        {
            this.Start = start;
            this.End = end;
        }

        public DateTime Start { get; }

        public DateTime End { get; }
    }

    public partial class ScalarTimeSeries
    {
        private readonly SortedDictionary<DateTime, List<DataSample<double>>> forecasts = new();

        /// <summary>Raised when a forecast run is written (the written samples are also reported by SamplesWritten).</summary>
        public static event Action<ScalarTimeSeries, DateTime, IReadOnlyList<DataSample<double>>> ForecastWritten;

        /// <summary>The forecast runs, by forecast time.</summary>
        public IReadOnlyDictionary<DateTime, List<DataSample<double>>> Forecasts
        {
            get
            {
                lock (this.forecasts)
                {
                    return this.forecasts.ToDictionary(f => f.Key, f => f.Value.ToList());
                }
            }
        }

        /// <summary>Writes samples of the run made at the forecast time; a sample at the time of an existing one replaces it.</summary>
        public void WriteForecast(DateTime forecastTime, IEnumerable<DataSample<double>> newSamples)
        {
            var written = newSamples.ToList();
            lock (this.forecasts)
            {
                if (!this.forecasts.TryGetValue(forecastTime, out var run))
                {
                    run = new List<DataSample<double>>();
                    this.forecasts[forecastTime] = run;
                }

                run.RemoveAll(s => written.Any(w => w.Time == s.Time));
                run.AddRange(written);
                run.Sort((a, b) => a.Time.CompareTo(b.Time));
            }

            ForecastWritten?.Invoke(this, forecastTime, written);
            SamplesWritten?.Invoke(this, written);
        }

        /// <summary>The times of the forecast runs made in [start, end], in order.</summary>
        public Task<DateTime[]> GetForecastTimesAsync(DateTime start, DateTime end)
        {
            lock (this.forecasts)
            {
                return Task.FromResult(this.forecasts.Keys.Where(t => t >= start && t <= end).ToArray());
            }
        }

        /// <summary>The samples of the run in the query's interval; none when there is no such run.</summary>
        public Task<ForecastDataSamples<double>> GetForecastDataSamplesAsync(TimeSeriesForecastDataIntervalQuery query, CancellationToken cancellationToken = default)
        {
            lock (this.forecasts)
            {
                var run = this.forecasts.TryGetValue(query.ForecastTime, out var found) ? found : new List<DataSample<double>>();
                var samples = run.Where(s => s.Time >= query.Interval.Start && s.Time < query.Interval.End);
                return Task.FromResult(new ForecastDataSamples<double>(new Forecast(query.ForecastTime), samples));
            }
        }

        public Task SaveForecastDataSamplesAsync(ForecastDataSamples<double> forecast, CancellationToken cancellationToken = default)
        {
            this.WriteForecast(forecast.Forecast.Time, forecast.DataSamples);
            return Task.CompletedTask;
        }
    }
}

namespace FendaVia.Influx.Execution
{
    public partial interface IComputeDispatcher
    {
        void AppendForecastCompute(IEnumerable<DataSample<double>> samples, DateTime forecastTime, ScalarTimeSeries series);
    }

    public partial class ComputeDispatcher
    {
        public void AppendForecastCompute(IEnumerable<DataSample<double>> samples, DateTime forecastTime, ScalarTimeSeries series)
        {
            var list = samples.ToList();
            this.Computes.Add((series, list.FirstOrDefault()?.Time, list.LastOrDefault()?.Time, forecastTime));
        }
    }
}
