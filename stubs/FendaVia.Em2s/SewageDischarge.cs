// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.Execution, FendaVia.Em2s.TimeSeries): the core members the
// sewage discharge and treatment plant modules call: the entities' id and name, synchronous runs of asynchronous code,
// display-name formatting, checks, sequence and entity helpers, sample status, time intervals, and the interval
// queries, deletions and bound queries of scalar series.
using FendaVia.Influx.Entities;

namespace FendaVia.Em2s
{
    public abstract partial class EntityBase
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }
    }

    /// <summary>Runs asynchronous code from a synchronous entry point.</summary>
    public static partial class AsyncHelper
    {
        public static void RunSynchronously(Func<Task> task) => Task.Run(task).GetAwaiter().GetResult();

        public static T RunSynchronously<T>(Func<Task<T>> function) => Task.Run(function).GetAwaiter().GetResult();
    }

    public static partial class ValidationHelper
    {
        public static string IsNotNullOrWhiteSpace(string value, string name = null)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("The value is null, empty or white space.", name ?? "value");
            }

            return value;
        }
    }

    /// <summary>Argument checks called as extensions.</summary>
    public static partial class ValidationExtensions
    {
        public static T IsNotNull<T>(this T value, string name = null) => ValidationHelper.IsNotNull(value, name);
    }

    public sealed partial class LocalizableString
    {
        public static LocalizableString FromFormatCurrentCulture(string format, params object[] args) => new(() => format.FormatCurrentCulture(args));
    }

    public static partial class EnumerableExtensions
    {
        public static IEnumerable<T> SelectNonNull<T>(this IEnumerable<T> items) where T : class => items.Where(i => i is not null);

        public static IReadOnlyList<T> ToReadOnlyCollection<T>(this IEnumerable<T> items) => items.ToList().AsReadOnly();
    }

    /// <summary>Look-ups in a list of entities (the entities of a configuration version).</summary>
    public static partial class EntityListExtensions
    {
        public static IReadOnlyList<T> GetAll<T>(this IEnumerable<object> entities) => entities.OfType<T>().ToList();

        /// <summary>The entity of the type, or null when the list holds none.</summary>
        public static T GetSingleton<T>(this IEnumerable<object> entities) where T : class => entities.OfType<T>().FirstOrDefault();
    }
}

namespace FendaVia.Em2s.Execution
{
    public partial interface IEntityStore
    {
        /// <summary>A service of the platform the store belongs to.</summary>
        T GetService<T>();

        /// <summary>The entity of the type with the id, or null.</summary>
        T GetEntity<T>(Guid id) where T : class;
    }
}

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>What every kind of time series is.</summary>
    public partial interface ITimeSeriesBase
    {
        Guid Id { get; }

        string Name { get; }
    }

    /// <summary>
    /// The status of a sample, from its flags: missing, invalid, estimated, reconstituted or normal. The lower the
    /// priority, the worse the status.
    /// </summary>
    public sealed partial class DataSampleStatus
    {
        public static readonly DataSampleStatus Missing = new(0, nameof(Missing));
        public static readonly DataSampleStatus Invalid = new(1, nameof(Invalid));
        public static readonly DataSampleStatus Estimated = new(2, nameof(Estimated));
        public static readonly DataSampleStatus Reconstituted = new(3, nameof(Reconstituted));
        public static readonly DataSampleStatus Normal = new(4, nameof(Normal));

        private static readonly DataSampleStatus[] All = { Missing, Invalid, Estimated, Reconstituted, Normal };

        private DataSampleStatus(int priority, string name)
        {
            this.Priority = priority;
            this.Name = name;
        }

        public int Priority { get; }

        public string Name { get; }

        public static DataSampleStatus FromPriority(int priority) => All.Single(s => s.Priority == priority);

        public override string ToString() => this.Name;
    }

    public partial class DataSample<TValue>
    {
        public DataSampleStatus Status => this.IsMissing ? DataSampleStatus.Missing
            : !this.IsValid ? DataSampleStatus.Invalid
            : this.Quality == DataSampleQuality.Estimated ? DataSampleStatus.Estimated
            : this.Quality == DataSampleQuality.Reconstituted ? DataSampleStatus.Reconstituted
            : DataSampleStatus.Normal;

        /// <summary>The same sample with the flags of the status; a missing sample stays missing.</summary>
        public DataSample<TValue> DuplicateWithStatus(DataSampleStatus status) => WithStatus(this.Time, this.Value, status, this.IsMissing);

        internal static DataSample<TValue> WithStatus(DateTime time, TValue value, DataSampleStatus status, bool isMissing = false)
        {
            bool missing = isMissing || status == DataSampleStatus.Missing;
            var quality = status == DataSampleStatus.Estimated ? DataSampleQuality.Estimated
                : status == DataSampleStatus.Reconstituted ? DataSampleQuality.Reconstituted
                : DataSampleQuality.Normal;
            return new DataSample<TValue>(time, value, !missing && status != DataSampleStatus.Invalid, quality, missing);
        }
    }

    /// <summary>A time interval, both bounds included; either bound may be unknown (that side is open).</summary>
    public partial class IntervalTime
    {
        public IntervalTime(DateTime? start, DateTime? end)
        {
            this.Start = start;
            this.End = end;
        }

        public DateTime? Start { get; }

        public DateTime? End { get; }

        public bool Contains(DateTime time) => (this.Start is null || time >= this.Start) && (this.End is null || time <= this.End);
    }

    /// <summary>A query of the samples within [start, end].</summary>
    public partial class IntervalTimeSeriesQuery
    {
        public IntervalTimeSeriesQuery(DateTime startTime, DateTime endTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }
    }

    /// <summary>Which samples a deletion removes: those within [start, end].</summary>
    public partial class DataSamplesDeletionCriteria
    {
        public DataSamplesDeletionCriteria(DateTime startTime, DateTime endTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }
    }

    /// <summary>Samples read from a series, with the series.</summary>
    public partial class TimeSeriesDataSamples<TValue>
    {
        public TimeSeriesDataSamples(ScalarTimeSeries timeSeries, IEnumerable<DataSample<TValue>> dataSamples)
        {
            this.TimeSeries = timeSeries;
            this.DataSamples = dataSamples.ToList();
        }

        public ScalarTimeSeries TimeSeries { get; }

        public IReadOnlyList<DataSample<TValue>> DataSamples { get; }
    }

    public partial class ScalarTimeSeries : ITimeSeriesBase
    {
        public DateTime? LastDataSampleTime => this.AllSamples.LastOrDefault()?.Time;

        /// <summary>Removes the samples within the criteria's [start, end].</summary>
        public void Delete(DataSamplesDeletionCriteria criteria)
        {
            lock (this.samples)
            {
                this.samples.RemoveAll(s => s.Time >= criteria.StartTime && s.Time <= criteria.EndTime);
            }
        }
    }

    /// <summary>Interval and bound queries, writes and deletions of scalar series, in the forms the modules call.</summary>
    public static partial class ScalarTimeSeriesIntervalExtensions
    {
        /// <summary>The samples within [start, end].</summary>
        public static Task<DataSample<double>[]> GetDataSamplesAsync(this ScalarTimeSeries series, IntervalTimeSeriesQuery query, CancellationToken cancellationToken = default)
            => Task.FromResult(series.AllSamples.Where(s => s.Time >= query.StartTime && s.Time <= query.EndTime).ToArray());

        /// <summary>The samples within [start, end], preceded by the last valid sample before start.</summary>
        public static Task<DataSample<double>[]> GetDataSamplesWithPreviousValidAsync(this ScalarTimeSeries series, DateTime start, DateTime end, CancellationToken cancellationToken = default)
            => Task.FromResult(WithBounds(series, start, end, next: false));

        /// <summary>The samples within [start, end], with the last valid sample before start and the first valid one after end.</summary>
        public static Task<DataSample<double>[]> GetDataSamplesWithPreviousAndNextValidAsync(this ScalarTimeSeries series, DateTime start, DateTime end, CancellationToken cancellationToken = default)
            => Task.FromResult(WithBounds(series, start, end, next: true));

        /// <summary>The valid samples of [startTime, endTime), preceded by the last valid sample before startTime when asked.</summary>
        public static Task<DataSample<double>[]> GetValidDataSamplesAsync(this ScalarTimeSeries series, DateTime startTime, DateTime endTime, bool previousSample)
        {
            var valid = series.AllSamples.Where(s => s.IsValidAndNotMissing()).ToList();
            var result = valid.Where(s => s.Time >= startTime && s.Time < endTime).ToList();
            var previous = previousSample ? valid.LastOrDefault(s => s.Time < startTime) : null;
            if (previous is not null)
            {
                result.Insert(0, previous);
            }

            return Task.FromResult(result.ToArray());
        }

        public static Task SaveDataSamplesAsync(this ScalarTimeSeries series, IEnumerable<DataSample<double>> samples, CancellationToken cancellationToken = default)
        {
            series.Write(samples);
            return Task.CompletedTask;
        }

        public static Task DeleteDataSamplesAsync(this ScalarTimeSeries series, DataSamplesDeletionCriteria criteria, CancellationToken cancellationToken = default)
        {
            series.Delete(criteria);
            return Task.CompletedTask;
        }

        private static DataSample<double>[] WithBounds(ScalarTimeSeries series, DateTime start, DateTime end, bool next)
        {
            var all = series.AllSamples;
            var result = all.Where(s => s.Time >= start && s.Time <= end).ToList();
            var previous = all.LastOrDefault(s => s.Time < start && s.IsValidAndNotMissing());
            if (previous is not null)
            {
                result.Insert(0, previous);
            }

            var after = next ? all.FirstOrDefault(s => s.Time > end && s.IsValidAndNotMissing()) : null;
            if (after is not null)
            {
                result.Add(after);
            }

            return result.ToArray();
        }
    }
}
