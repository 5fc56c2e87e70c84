// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.Configuration, FendaVia.Em2s.TimeSeries, FendaVia.Influx.*):
// the members the storage area computations call: sample status, range reads and writes, time helpers, task progress,
// the extended compute interval of a tracker change set, and the auto-configurator's attached series.
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Em2s.Configuration
{
    public enum PeriodSpanUnit
    {
        Hour,
        Day,
        Days = Day,
    }

    /// <summary>A period given as a count of units; it stands for the span it covers.</summary>
    public partial class PeriodSpan
    {
        public PeriodSpan(int count, PeriodSpanUnit unit) => this.Span = unit == PeriodSpanUnit.Day ? TimeSpan.FromDays(count) : TimeSpan.FromHours(count);

        public TimeSpan Span { get; }

        public static implicit operator TimeSpan(PeriodSpan period) => period.Span;
    }

    public partial class GuiSettings
    {
        /// <summary>How far ahead forecasts go (the stand-in's default: one day).</summary>
        public TimeSpan DefaultForecast { get; set; } = TimeSpan.FromDays(1);
    }
}

namespace FendaVia.Em2s.Execution
{
    public partial interface IEntityStore
    {
        T GetService<T>();
    }
}

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>Where a sample comes from; a higher priority is a surer origin.</summary>
    public sealed partial class DataSampleStatus
    {
        public static readonly DataSampleStatus Raw = new(1, nameof(Raw));

        public static readonly DataSampleStatus User = new(2, nameof(User));

        private readonly string name;

        private DataSampleStatus(int priority, string name)
        {
            this.Priority = priority;
            this.name = name;
        }

        public int Priority { get; }

        public override string ToString() => this.name;
    }

    public partial class DataSample<TValue>
    {
        public DataSample(DateTime time, TValue value, DataSampleStatus status)
            : this(time, value) => this.Status = status;

        public DataSampleStatus Status { get; init; } = DataSampleStatus.Raw;
    }

    public static partial class DataSampleHelper
    {
        public static DataSample<T> CreateMissing<T>(DateTime time) => InfluxDataSampleHelper.CreateMissing<T>(time);
    }

    /// <summary>Samples read from a series.</summary>
    public partial class TimeSeriesDataSamples<T>
    {
        public TimeSeriesDataSamples(ScalarTimeSeries timeSeries, IEnumerable<DataSample<T>> dataSamples)
        {
            this.TimeSeries = timeSeries;
            this.DataSamples = dataSamples.ToList();
        }

        public ScalarTimeSeries TimeSeries { get; }

        public List<DataSample<T>> DataSamples { get; }
    }

    /// <summary>A span of time; either bound may be open.</summary>
    public partial class IntervalTime
    {
        public IntervalTime(DateTime? start, DateTime? end)
        {
            this.Start = start;
            this.End = end;
        }

        public DateTime? Start { get; }

        public DateTime? End { get; }
    }

    /// <summary>The samples to delete: those in [Start, End].</summary>
    public partial class DataSamplesDeletionCriteria
    {
        public DataSamplesDeletionCriteria(DateTime start, DateTime end)
        {
            this.Start = start;
            this.End = end;
        }

        public DateTime Start { get; }

        public DateTime End { get; }
    }

    public partial class ScalarTimeSeries
    {
        /// <summary>The samples of [start, end), preceded by the last valid sample before start.</summary>
        public Task<DataSample<double>[]> GetDataSamplesWithPreviousValidAsync(DateTime start, DateTime end, CancellationToken cancellationToken = default)
        {
            var samples = this.AllSamples;
            var previous = samples.LastOrDefault(s => s.Time < start && s.IsValid && !s.IsMissing);
            var inRange = samples.Where(s => s.Time >= start && s.Time < end);
            return Task.FromResult((previous is null ? inRange : inRange.Prepend(previous)).ToArray());
        }

        public Task SaveDataSamplesAsync(List<DataSample<double>> samples, CancellationToken cancellationToken = default)
        {
            this.Write(samples);
            return Task.CompletedTask;
        }

        public Task DeleteDataSamplesAsync(DataSamplesDeletionCriteria criteria, CancellationToken cancellationToken = default)
        {
            lock (this.samples)
            {
                this.samples.RemoveAll(s => s.Time >= criteria.Start && s.Time <= criteria.End);
            }

            return Task.CompletedTask;
        }
    }
}

namespace FendaVia.Influx.TimeSeries
{
    public static partial class DateTimeExtensions
    {
        /// <summary>The time rounded down to a whole step (counted from 0001-01-01).</summary>
        public static DateTime RoundDate(this DateTime time, TimeSpan step) => new(time.Ticks - (time.Ticks % step.Ticks), time.Kind);

        /// <summary>The time rounded up to a whole step; a time on a step stays.</summary>
        public static DateTime RoundDateToUpper(this DateTime time, TimeSpan step)
        {
            var down = time.RoundDate(step);
            return down == time ? time : down + step;
        }

        public static DateTime Min(this DateTime time, DateTime other) => other < time ? other : time;

        public static DateTime TruncateMillisecond(this DateTime time) => time.RoundToSeconds();
    }
}

namespace FendaVia.Influx.Entities
{
    public partial class StorageTank
    {
        public ScalarTimeSeries ModelVolumeTimeSeries { get; set; }
    }

    public partial class ComputePeriod
    {
        public static ComputePeriod Create(DateTime startTime, DateTime endTime, TimeSpan span) => new(startTime, endTime, span);
    }

    public static partial class AttachedSeriesExtensions
    {
        public static ScalarTimeSeries AssignStandardQuantityIfNotConfigured(this ScalarTimeSeries series, Quantity quantity)
        {
            series.Quantity ??= quantity;
            return series;
        }

        /// <summary>Marks the series as written by a model (computed by the platform), unless it has a source.</summary>
        public static ScalarTimeSeries AssignModelSourceIfNotConfigured(this ScalarTimeSeries series)
        {
            series.Source ??= new ModelScalarDataSource();
            return series;
        }
    }
}

namespace FendaVia.Em2s.Configuration
{
    public partial interface IAutoConfigurationVersionContext
    {
        StandardQuantity GetQuantity(StandardQuantities quantity);

        ScalarTimeSeries GetOrCreateAttachedSeries(InfluxEntity entity, string tag, string name);
    }

    public partial class AutoConfigurationVersionContext
    {
        public StandardQuantity GetQuantity(StandardQuantities quantity) => new(quantity);

        /// <summary>The entity's attached series of the tag; created, and noted as added, when missing.</summary>
        public ScalarTimeSeries GetOrCreateAttachedSeries(InfluxEntity entity, string tag, string name)
        {
            var series = entity.GetAttachedScalarTimeSeries(tag);
            if (series is null)
            {
                series = new ScalarTimeSeries { Name = name, Parent = entity };
                entity.SetAttachedScalarTimeSeries(tag, series);
                this.Added.Add(new AttachedSeriesCreation(entity, tag, series));
                this.UpdateEntity(entity);
            }

            return series;
        }
    }

    /// <summary>An attached series an auto-configurator created.</summary>
    public sealed record AttachedSeriesCreation(InfluxEntity Entity, string Tag, ScalarTimeSeries Series)
    {
        public override string ToString() => $"{this.Entity.Name}.{this.Tag} \"{this.Series.Name}\" {this.Series.Quantity} ({this.Series.Source})";
    }
}

namespace FendaVia.Influx.Execution
{
    using FendaVia.Em2s.TimeSeries;

    /// <summary>The progress a running task reports, in percent.</summary>
    public partial interface IInfluxTaskProgress
    {
        void ReportProgress(double percentage);
    }

    public partial class InfluxTaskProgress : IInfluxTaskProgress
    {
        public List<double> Reported { get; } = new();

        public void ReportProgress(double percentage) => this.Reported.Add(percentage);
    }

    public partial interface IInfluxTaskExecutionContext
    {
        IInfluxTaskProgress Progress { get; }
    }

    public partial class InfluxTaskExecutionContext
    {
        public IInfluxTaskProgress Progress { get; } = new InfluxTaskProgress();
    }

    public partial interface IComputeDispatcher
    {
        void AppendObservedCompute(IEnumerable<DataSample<double>> samples, ScalarTimeSeries series);
    }

    public partial class ComputeDispatcher
    {
        public void AppendObservedCompute(IEnumerable<DataSample<double>> samples, ScalarTimeSeries series) => this.AppendObservedCompute(samples.ToList(), series);
    }

    public partial class TimeSeriesTrackerChangeSet
    {
        /// <summary>
        /// The span of the recorded changes widened to whole days in the time service's time zone, so that a
        /// computation by period sees each changed period whole (a change ending at 23:00 closes at midnight).
        /// </summary>
        public Task<IntervalTime> GetExtendedComputeIntervalTimeAsync(ITimeService timeService, CancellationToken cancellationToken = default)
        {
            var zone = timeService?.TimeZone ?? TimeZoneInfo.Utc;
            var start = TimeZoneInfo.ConvertTimeFromUtc(this.Changes.Min(c => c.StartTime), zone).Date;
            var end = TimeZoneInfo.ConvertTimeFromUtc(this.Changes.Max(c => c.EndTime), zone).Date.AddDays(1);
            return Task.FromResult(new IntervalTime(TimeZoneInfo.ConvertTimeToUtc(start, zone), TimeZoneInfo.ConvertTimeToUtc(end, zone)));
        }
    }
}
