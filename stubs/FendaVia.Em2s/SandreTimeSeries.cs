// Stand-in for the platform (FendaVia.Em2s.TimeSeries): series as the base type the modules name, sample helpers,
// the data container that holds lock times and sample comments, and deletion of samples.
using FendaVia.Em2s;
using FendaVia.Influx.Entities;

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>A series of the configuration as the modules name it (the stand-in series implement it).</summary>
    public partial interface TimeSeriesBase
    {
        Guid Id { get; }

        string Name { get; }

        string GetFullName();

        void DeleteDataSamples(DataSamplesDeletionCriteria criteria);

        Task<DateTime?> GetLockTimeAsync(TimeSeriesDataContainer container);
    }

    public partial class ScalarTimeSeries : TimeSeriesBase
    {
        /// <summary>The owner's full name, then the series name.</summary>
        public string GetFullName() => this.Parent is EntityBase owner ? owner.GetFullName() + " / " + this.Name : this.Name;

        public void SaveDataSamples(IEnumerable<DataSample<double>> samples) => this.Write(samples);

        public DataSample<double>[] GetDataSamples<T>(DateTime start, DateTime end) => this.GetDataSamples(start, end);

        /// <summary>Deletes the samples of [start, end] (both bounds included).</summary>
        public void DeleteDataSamples(DataSamplesDeletionCriteria criteria) => this.Delete(criteria);

        public Task<DateTime?> GetLockTimeAsync(TimeSeriesDataContainer container) => Task.FromResult(container.GetLockTime(this));
    }

    public partial class DataSample<TValue>
    {
        public DataSample<TValue> DuplicateWithValue(TValue value) => new(this.Time, value, this.IsValid, this.Quality, this.IsMissing) { Period = this.Period, StoreTime = this.StoreTime };
    }

    /// <summary>Sample creation and checks.</summary>
    public static partial class DataSampleHelper
    {
        public static DataSample<double> CreateRaw(DateTime time, double value, bool isValid) => new(time, value, isValid, DataSampleQuality.Normal, false);

        public static bool IsInvalidOrMissing(DataSample<double> sample) => sample.IsInvalidOrMissing();
    }

    /// <summary>Where the samples of the series live: it keeps each series' lock time and the comments on samples.</summary>
    public partial class TimeSeriesDataContainer
    {
        private readonly Dictionary<Guid, DateTime> locks = new();
        private readonly List<(Guid Series, DateTime Time, DataSamplesComment Comment)> comments = new();

        public string Name { get; init; } = "Default";

        public DateTime? GetLockTime(TimeSeriesBase series)
        {
            lock (this.locks)
            {
                return this.locks.TryGetValue(series.Id, out var time) ? time : null;
            }
        }

        public void SetLockTime(TimeSeriesBase series, DateTime time)
        {
            lock (this.locks)
            {
                this.locks[series.Id] = time;
            }
        }

        public void AddComment(TimeSeriesBase series, DateTime time, DataSamplesComment comment)
        {
            lock (this.comments)
            {
                this.comments.Add((series.Id, time, comment));
            }
        }

        public List<(DateTime Time, DataSamplesComment Comment)> GetComments(TimeSeriesBase series, IntervalTime interval)
        {
            lock (this.comments)
            {
                return this.comments.Where(c => c.Series == series.Id && interval.Contains(c.Time)).Select(c => (c.Time, c.Comment)).ToList();
            }
        }
    }

    public partial interface ITimeSeriesDataContainerManager
    {
        Task<TimeSeriesDataContainer> GetDefaultAsync(CancellationToken cancellationToken = default);
    }

    /// <summary>The containers: one default container.</summary>
    public partial class TimeSeriesDataContainerManager : ITimeSeriesDataContainerManager
    {
        public TimeSeriesDataContainer Default { get; } = new();

        public Task<TimeSeriesDataContainer> GetDefaultAsync(CancellationToken cancellationToken = default) => Task.FromResult(this.Default);
    }

    /// <summary>A comment on samples.</summary>
    public partial class DataSamplesComment
    {
        public string Category { get; init; }

        public string Message { get; init; }

        public DateTime UpdatedDateTime { get; init; }
    }

    /// <summary>The comments found on samples, by sample time.</summary>
    public partial class DataSamplesComments
    {
        public DataSamplesCommentsTime[] Times { get; init; } = Array.Empty<DataSamplesCommentsTime>();
    }

    public partial class DataSamplesCommentsTime
    {
        public DateTime Time { get; init; }

        public IEnumerable<DataSamplesComment> Comments { get; init; }
    }

    /// <summary>Which comments to find: those on samples of the interval.</summary>
    public partial class DataSamplesCommentCriteria
    {
        public DataSamplesCommentCriteria(IntervalTime interval) => this.Interval = interval;

        public IntervalTime Interval { get; }
    }

    /// <summary>A comment to add, in a category, on the samples at the given times.</summary>
    public partial class DataSamplesCommentCreation
    {
        public DataSamplesCommentCreation(string category, string message, List<DateTime> times)
        {
            this.Category = category;
            this.Message = message;
            this.Times = times;
        }

        public string Category { get; }

        public string Message { get; }

        public List<DateTime> Times { get; }
    }

    public partial interface IDataSamplesCommentManager
    {
        Task<DataSamplesComments> FindAsync(TimeSeriesDataContainer container, TimeSeriesBase series, DataSamplesCommentCriteria criteria);

        Task AddAsync(TimeSeriesDataContainer container, TimeSeriesBase series, DataSamplesCommentCreation creation);
    }

    /// <summary>Comments on samples, kept in the container.</summary>
    public partial class DataSamplesCommentManager : IDataSamplesCommentManager
    {
        public Task<DataSamplesComments> FindAsync(TimeSeriesDataContainer container, TimeSeriesBase series, DataSamplesCommentCriteria criteria)
            => Task.FromResult(new DataSamplesComments
            {
                Times = container.GetComments(series, criteria.Interval)
                    .GroupBy(c => c.Time)
                    .OrderBy(g => g.Key)
                    .Select(g => new DataSamplesCommentsTime { Time = g.Key, Comments = g.Select(c => c.Comment).ToList() })
                    .ToArray(),
            });

        public Task AddAsync(TimeSeriesDataContainer container, TimeSeriesBase series, DataSamplesCommentCreation creation)
        {
            var now = DateTime.UtcNow;
            foreach (var time in creation.Times)
            {
                container.AddComment(series, time, new DataSamplesComment { Category = creation.Category, Message = creation.Message, UpdatedDateTime = now });
            }

            return Task.CompletedTask;
        }
    }
}
