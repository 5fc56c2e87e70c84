// Stand-in for the platform (FendaVia.Em2s.TimeSeries.ForecastData): forecast runs of a scalar series, kept in memory
// by forecast time (the time the run was issued), each with its own samples.
using FendaVia.Em2s.TimeSeries.ForecastData;

namespace FendaVia.Em2s.TimeSeries.ForecastData
{
    /// <summary>A forecast run, known by the time it was issued.</summary>
    public partial class Forecast
    {
        public Forecast(DateTime time) => this.Time = time;

        public DateTime Time { get; }

        public override string ToString() => $"forecast {this.Time:O}";
    }

    /// <summary>The samples of one forecast run.</summary>
    public partial class ForecastDataSamples<TValue>
    {
        public ForecastDataSamples(Forecast forecast, IEnumerable<DataSample<TValue>> dataSamples)
        {
            this.Forecast = forecast;
            this.DataSamples = dataSamples.ToList();
        }

        public Forecast Forecast { get; }

        public IReadOnlyList<DataSample<TValue>> DataSamples { get; }
    }

    /// <summary>The samples of the run issued at <see cref="ForecastTime"/> within an interval.</summary>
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
    /// <summary>The forecast runs of a series: saved, listed by forecast time and read back.</summary>
    public partial class ScalarTimeSeries
    {
        private readonly SortedDictionary<DateTime, List<DataSample<double>>> forecasts = new();

        /// <summary>The forecast runs, by forecast time, each with its samples in time order.</summary>
        public IReadOnlyDictionary<DateTime, IReadOnlyList<DataSample<double>>> Forecasts
        {
            get
            {
                lock (this.forecasts)
                {
                    return this.forecasts.ToDictionary(f => f.Key, f => (IReadOnlyList<DataSample<double>>)f.Value.ToList());
                }
            }
        }

        /// <summary>Raised when a forecast run is written (the written samples are also reported by SamplesWritten).</summary>
        public static event Action<ScalarTimeSeries, DateTime, IReadOnlyList<DataSample<double>>> ForecastWritten;

        /// <summary>
        /// Writes samples of the run issued at the forecast time; a sample at the time of one the run already holds
        /// replaces it. The write is raised like any other, so the tracker sees new forecasts.
        /// </summary>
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

        public Task SaveForecastDataSamplesAsync(ForecastDataSamples<double> forecast, CancellationToken cancellationToken = default)
        {
            this.WriteForecast(forecast.Forecast.Time, forecast.DataSamples);
            return Task.CompletedTask;
        }

        /// <summary>The samples of the run issued at the query's forecast time within [start, end]; none when there is no such run.</summary>
        public Task<ForecastDataSamples<double>> GetForecastDataSamplesAsync(TimeSeriesForecastDataIntervalQuery query, CancellationToken cancellationToken = default)
        {
            lock (this.forecasts)
            {
                var samples = this.forecasts.TryGetValue(query.ForecastTime, out var run)
                    ? run.Where(s => s.Time >= query.Interval.StartTime && s.Time <= query.Interval.EndTime).ToList()
                    : new List<DataSample<double>>();
                return Task.FromResult(new ForecastDataSamples<double>(new Forecast(query.ForecastTime), samples));
            }
        }

        /// <summary>The times of the runs issued within [start, end], in order.</summary>
        public Task<DateTime[]> GetForecastTimesAsync(DateTime start, DateTime end)
        {
            lock (this.forecasts)
            {
                return Task.FromResult(this.forecasts.Keys.Where(t => t >= start && t <= end).ToArray());
            }
        }
    }
}
