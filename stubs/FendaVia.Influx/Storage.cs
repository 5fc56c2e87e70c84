// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.Configuration, FendaVia.Em2s.TimeSeries, FendaVia.Influx.*):
// the members the storage area computations call: sample status, range reads and writes, time helpers, task progress,
// the extended compute interval of a tracker change set, and the auto-configurator's attached series.
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Em2s.TimeSeries
{
    public sealed partial class DataSampleStatus
    {
        /// <summary>A measured sample (as sure as a normal one).</summary>
        public static readonly DataSampleStatus Raw = Normal;

        /// <summary>A sample a user entered: the surest origin.</summary>
        public static readonly DataSampleStatus User = new(5, nameof(User));
    }

    public partial class DataSample<TValue>
    {
        public DataSample(DateTime time, TValue value, DataSampleStatus status)
            : this(time, value, status != DataSampleStatus.Invalid && status != DataSampleStatus.Missing,
                status == DataSampleStatus.Estimated ? DataSampleQuality.Estimated : status == DataSampleStatus.Reconstituted ? DataSampleQuality.Reconstituted : DataSampleQuality.Normal,
                status == DataSampleStatus.Missing)
        {
        }
    }

    public static partial class DataSampleHelper
    {
        public static DataSample<T> CreateMissing<T>(DateTime time) => InfluxDataSampleHelper.CreateMissing<T>(time);
    }
}

namespace FendaVia.Influx.TimeSeries
{
    public static partial class DateTimeExtensions
    {
        public static DateTime TruncateMillisecond(this DateTime time) => time.RoundToSeconds();
    }
}

namespace FendaVia.Influx.Entities
{
    public partial class StorageTank
    {
        public ScalarTimeSeries ModelVolumeTimeSeries { get; set; }
    }

    public static partial class AttachedSeriesExtensions
    {
        public static ScalarTimeSeries AssignStandardQuantityIfNotConfigured(this ScalarTimeSeries series, Quantity quantity)
        {
            series.Quantity ??= quantity;
            return series;
        }

    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>An attached series an auto-configurator created.</summary>
    public sealed record AttachedSeriesCreation(InfluxEntity Entity, string Tag, ScalarTimeSeries Series)
    {
        public override string ToString() => $"{this.Entity.Name}.{this.Tag} \"{this.Series.Name}\" {this.Series.Quantity} ({this.Series.Source})";
    }
}

namespace FendaVia.Influx.Execution
{
    using FendaVia.Em2s.TimeSeries;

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
