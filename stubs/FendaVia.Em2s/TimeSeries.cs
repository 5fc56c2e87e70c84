// Stand-in for the platform (FendaVia.Em2s.TimeSeries): samples and scalar time series held in memory.
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>Quality of a data sample.</summary>
    public enum DataSampleQuality
    {
        Normal,
        Estimated,
        Reconstituted,
        Good,
        Value = Normal,
    }

    /// <summary>One value of a time series at a time.</summary>
    public partial class DataSample<TValue>
    {
        public DataSample(DateTime time, TValue value)
            : this(time, value, true, DataSampleQuality.Normal, false)
        {
        }

        public DataSample(DateTime time, TValue value, bool isValid, DataSampleQuality quality, bool isMissing)
        {
            this.Time = time;
            this.Value = value;
            this.IsValid = isValid;
            this.Quality = quality;
            this.IsMissing = isMissing;
        }

        public DateTime Time { get; }

        public TValue Value { get; }

        public bool IsValid { get; }

        public bool IsMissing { get; }

        public DataSampleQuality Quality { get; }

        /// <summary>The period the sample stands for, when it is the result of an aggregation.</summary>
        public TimeSpan Period { get; init; }

        /// <summary>When the sample was written (a snapshot read sees only samples written before it).</summary>
        public DateTime StoreTime { get; init; } = DateTime.MinValue;

        public DataSample<TValue> DuplicateWithValidity(bool isValid) => new(this.Time, this.Value, isValid, this.Quality, this.IsMissing) { Period = this.Period, StoreTime = this.StoreTime };

        public override string ToString() => this.IsMissing ? $"{this.Time:O} missing" : $"{this.Time:O} {this.Value}{(this.IsValid ? string.Empty : " (invalid)")}";
    }

    /// <summary>A scalar time series: its samples live in memory, ordered by time.</summary>
    public partial class ScalarTimeSeries
    {
        private readonly List<DataSample<double>> samples = new();
        private ScalarDataSource source;

        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        /// <summary>The entity the series belongs to.</summary>
        public object Parent { get; set; }

        public Quantity Quantity { get; set; }

        public bool IsDisabled { get; set; }

        /// <summary>Where the samples come from; saving samples through it stores them in this series.</summary>
        public ScalarDataSource Source
        {
            get => this.source;
            set
            {
                this.source = value;
                if (value is not null)
                {
                    value.Series = this;
                }
            }
        }

        /// <summary>The compute method that produces the series, when it is computed.</summary>
        public object ComputeMethod { get; set; }

        /// <summary>Whether the configuration set the series up (rather than a module's defaults).</summary>
        public bool IsConfigured { get; set; }

        /// <summary>Raised when samples are written.</summary>
        public static event Action<ScalarTimeSeries, IReadOnlyList<DataSample<double>>> SamplesWritten;

        public IReadOnlyList<DataSample<double>> AllSamples
        {
            get
            {
                lock (this.samples)
                {
                    return this.samples.ToList();
                }
            }
        }

        /// <summary>Writes samples; a sample at the time of an existing one replaces it.</summary>
        public void Write(IEnumerable<DataSample<double>> newSamples)
        {
            var written = newSamples.ToList();
            lock (this.samples)
            {
                foreach (var sample in written)
                {
                    int index = this.samples.FindIndex(s => s.Time == sample.Time);
                    if (index >= 0)
                    {
                        this.samples[index] = sample;
                    }
                    else
                    {
                        this.samples.Add(sample);
                    }
                }

                this.samples.Sort((a, b) => a.Time.CompareTo(b.Time));
            }

            SamplesWritten?.Invoke(this, written);
        }

        /// <summary>
        /// Samples in [start, end); with <paramref name="includeBounds"/> the last sample before start and the first
        /// sample at or after end are added. A snapshot time keeps only the samples written by then.
        /// </summary>
        public DataSample<double>[] GetDataSamples(DateTime start, DateTime end, bool includeBounds = false, TimeSeriesExtensionQueryFlags queryFlags = TimeSeriesExtensionQueryFlags.None, DateTime? snapshotTime = null)
        {
            var stored = this.ComputeMethod is IComputedSeries computed ? computed.Compute(start.AddDays(-1), end.AddDays(1), snapshotTime) : this.AllSamples;
            var all = stored.Where(s => snapshotTime is null || s.StoreTime <= snapshotTime.Value).OrderBy(s => s.Time).ToList();
            var result = all.Where(s => s.Time >= start && s.Time < end).ToList();
            if (includeBounds)
            {
                var before = all.LastOrDefault(s => s.Time < start);
                if (before is not null && !result.Any(s => s.Time == start))
                {
                    result.Insert(0, before);
                }

                var after = all.FirstOrDefault(s => s.Time >= end);
                if (after is not null)
                {
                    result.Add(after);
                }
            }

            return result.ToArray();
        }

        public DataSample<double>[] GetValidDataSamples(DateTime start, DateTime end, bool includeBounds = false, TimeSeriesExtensionQueryFlags queryFlags = TimeSeriesExtensionQueryFlags.None, DateTime? snapshotTime = null)
            => this.GetDataSamples(start, end, includeBounds, queryFlags, snapshotTime).Where(s => s.IsValid && !s.IsMissing).ToArray();

        public Task<DataSample<double>[]> GetDataSamplesAsync(DateTime start, DateTime end, bool includeBounds = false, TimeSeriesExtensionQueryFlags queryFlags = TimeSeriesExtensionQueryFlags.None, DateTime? snapshotTime = null)
            => Task.FromResult(this.GetDataSamples(start, end, includeBounds, queryFlags, snapshotTime));

        public Task<DataSample<double>[]> GetValidDataSamplesAsync(DateTime start, DateTime end, bool includeBounds = false, TimeSeriesExtensionQueryFlags queryFlags = TimeSeriesExtensionQueryFlags.None, DateTime? snapshotTime = null)
            => Task.FromResult(this.GetValidDataSamples(start, end, includeBounds, queryFlags, snapshotTime));

        /// <summary>The last sample at or before the time.</summary>
        public DataSample<double> GetDataSample(DateTime time) => this.AllSamples.LastOrDefault(s => s.Time <= time);

        public DataSample<double> GetValidDataSample(DateTime time) => this.AllSamples.LastOrDefault(s => s.Time <= time && s.IsValid && !s.IsMissing);

        public override string ToString() => this.Name;
    }

    /// <summary>A compute method whose samples are computed from other series when the series is read.</summary>
    public partial interface IComputedSeries
    {
        IEnumerable<DataSample<double>> Compute(DateTime start, DateTime end, DateTime? snapshotTime);
    }

    /// <summary>The other spellings of the sample queries that the modules use.</summary>
    public static partial class ScalarTimeSeriesQueryExtensions
    {
        public static Task<DataSample<double>[]> GetDataSamplesAsync(this ScalarTimeSeries series, DateTime start, DateTime end, bool includeBounds, TimeSeriesExtensionQueryFlags flags, DateTime? storeTime)
            => series.GetDataSamplesAsync(start, end, includeBounds, flags, storeTime);

        public static Task<DataSample<double>[]> GetDataSamplesAsync(this ScalarTimeSeries series, DateTime start, DateTime end, DateTime? snapshot)
            => series.GetDataSamplesAsync(start, end, false, TimeSeriesExtensionQueryFlags.None, snapshot);

        public static Task<DataSample<double>[]> GetValidDataSamplesAsync(this ScalarTimeSeries series, DateTime start, DateTime end, bool includeBounds, TimeSeriesExtensionQueryFlags flags, DateTime? storeTime)
            => series.GetValidDataSamplesAsync(start, end, includeBounds, flags, storeTime);
    }
}
