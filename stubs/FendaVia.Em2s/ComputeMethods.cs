// Stand-in for the platform (FendaVia.Em2s.TimeSeries, FendaVia.Influx.TimeSeries): the bases of periodic and instant
// compute methods, which run the method's own Compute when a series computed by it is read, what they are given
// (input samples, period and input window set-up, the time service and its conversions to and from local time), and
// the signal duration and count methods.
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>The platform's local time zone: local periods are computed in it and times converted to and from it.</summary>
    public partial interface ITimeService
    {
        TimeZoneInfo TimeZone { get; }

        DateTime ConvertTimeToLocal(DateTime time);

        DateTime ConvertTimeToUtc(DateTime localTime);
    }

    /// <summary>Local time in one time zone (UTC unless the host sets another).</summary>
    public partial class TimeService : ITimeService
    {
        public TimeService(TimeZoneInfo zone = null) => this.TimeZone = zone ?? TimeZoneInfo.Utc;

        public TimeZoneInfo TimeZone { get; }

        public DateTime ConvertTimeToLocal(DateTime time) => TimeZoneInfo.ConvertTimeFromUtc(time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc), this.TimeZone);

        public DateTime ConvertTimeToUtc(DateTime localTime) => TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified), this.TimeZone);
    }

    public partial interface IPeriodicComputeContext
    {
        DateTime PeriodStart { get; }
    }

    public partial interface IInstantComputeContext
    {
    }

    internal sealed class ComputeContext : IPeriodicComputeContext, IInstantComputeContext
    {
        public DateTime PeriodStart { get; init; }
    }

    /// <summary>The input series a compute method reads.</summary>
    public partial interface ITimeSeriesObjectDependencies
    {
        void RegisterInputs(params ScalarTimeSeries[] series);

        void RegisterInputs(IEnumerable<ScalarTimeSeries> series);
    }

    internal sealed class ObjectDependencies : ITimeSeriesObjectDependencies
    {
        public List<ScalarTimeSeries> Inputs { get; } = new();

        public void RegisterInputs(params ScalarTimeSeries[] series) => this.RegisterInputs((IEnumerable<ScalarTimeSeries>)series);

        public void RegisterInputs(IEnumerable<ScalarTimeSeries> series) => this.Inputs.AddRange((series ?? Enumerable.Empty<ScalarTimeSeries>()).Where(s => s is not null && !this.Inputs.Contains(s)));
    }

    /// <summary>The samples of the inputs a Compute call is given.</summary>
    public partial class TimeSeriesInputsDataSamples
    {
        private readonly IReadOnlyDictionary<ScalarTimeSeries, DataSample<double>[]> samples;

        public TimeSeriesInputsDataSamples(IReadOnlyDictionary<ScalarTimeSeries, DataSample<double>[]> samples) => this.samples = samples;

        /// <summary>The input's samples, in time order (none for an unknown series).</summary>
        public DataSample<double>[] Get(ScalarTimeSeries series) => series is not null && this.samples.TryGetValue(series, out var found) ? found : Array.Empty<DataSample<double>>();

        /// <summary>The input's last sample at or before the time, or a missing sample.</summary>
        public DataSample<double> Get(ScalarTimeSeries series, DateTime time) => this.Get(series).LastOrDefault(s => s.Time <= time) ?? InfluxDataSampleHelper.CreateMissing(time);

        /// <summary>Whether the input has no sample, or a missing one, in the window.</summary>
        public bool HasMissingValues(ScalarTimeSeries series)
        {
            var found = this.Get(series);
            return found.Length == 0 || found.Any(s => s.IsMissing);
        }

        /// <summary>Whether any of the inputs has no value at the time.</summary>
        public bool HasMissingValues(DateTime time, IEnumerable<ScalarTimeSeries> series) => series.Any(s => this.Get(s, time).IsMissing);
    }

    /// <summary>Gives the quality of a result from its inputs: the worst of theirs.</summary>
    public partial class DataSampleQualityMethod
    {
        public DataSampleQuality Compute(IEnumerable<DataSample<double>> samples)
            => samples.Where(s => s is not null).Select(s => s.Quality).DefaultIfEmpty(DataSampleQuality.Normal).Max();
    }

    public static partial class ComputeMethodHelper
    {
        /// <summary>A result is valid when all its inputs are.</summary>
        public static bool GetMergedValidity(IEnumerable<DataSample<double>> samples) => samples.All(s => s is not null && s.IsValid);
    }

    /// <summary>How a periodic method is set up: its period and the window of each input.</summary>
    public partial interface IPeriodicComputeMethodConfiguration
    {
        FendaVia.Em2s.IServiceProvider ServiceProvider { get; }

        PeriodSetup SetupPeriod(TimeSpan period);

        InputWindowSetup SetupInputWindow(ScalarTimeSeries series);
    }

    public partial class PeriodSetup
    {
        public TimeSpan Period { get; init; }

        /// <summary>Periods aligned on the local clock of the time service rather than on UTC.</summary>
        public TimeZoneInfo LocalZone { get; private set; }

        public PeriodSetup InLocalTime(ITimeService timeService)
        {
            this.LocalZone = timeService?.TimeZone ?? TimeZoneInfo.Local;
            return this;
        }
    }

    /// <summary>An input's window: from the period start, the span after it, and the sample at or before the start.</summary>
    public partial class InputWindowSetup
    {
        public ScalarTimeSeries Series { get; init; }

        public TimeSpan? After { get; private set; }

        public bool BeginningDataSample { get; private set; }

        public InputWindowSetup TakeAfter(TimeSpan span)
        {
            this.After = span;
            return this;
        }

        public InputWindowSetup IncludeBeginningDataSample()
        {
            this.BeginningDataSample = true;
            return this;
        }
    }

    internal class PeriodicConfiguration : IPeriodicComputeMethodConfiguration
    {
        public FendaVia.Em2s.IServiceProvider ServiceProvider { get; init; }

        public PeriodSetup Period { get; private set; }

        public List<InputWindowSetup> Windows { get; } = new();

        public PeriodSetup SetupPeriod(TimeSpan period) => this.Period = new PeriodSetup { Period = period };

        public InputWindowSetup SetupInputWindow(ScalarTimeSeries series)
        {
            var window = new InputWindowSetup { Series = series };
            this.Windows.Add(window);
            return window;
        }
    }

    /// <summary>The services a compute method reaches when nobody gave it the platform's: a local time service.</summary>
    internal sealed class DefaultComputeServices : FendaVia.Em2s.IServiceProvider
    {
        public T GetService<T>() => typeof(T) == typeof(ITimeService) ? (T)(object)new TimeService() : default;
    }

    /// <summary>
    /// A method computing one value per period. When the series is read, each period [start, end) of the span read
    /// (aligned on the period, in local time when asked) gets the method's Compute at the period's start, given each
    /// input's samples in its window: from the period start to the span set by TakeAfter (the whole period by
    /// default), with the sample at or before the start, stamped at the start, when asked.
    /// </summary>
    public abstract partial class PeriodicComputeMethodBase<T> : IComputedSeries
    {
        public DataSampleQualityMethod DataSampleQualityMethod { get; } = new();

        /// <summary>The platform's services the method's configuration reaches.</summary>
        public FendaVia.Em2s.IServiceProvider ServiceProvider { get; set; }

        public abstract DataSample<T> Compute(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext computeContext);

        public IEnumerable<DataSample<double>> Compute(DateTime start, DateTime end, DateTime? snapshotTime)
        {
            var configuration = new PeriodicConfiguration { ServiceProvider = this.ServiceProvider ?? new DefaultComputeServices() };
            this.OnInitialize(configuration);
            var dependencies = new ObjectDependencies();
            this.OnInitializeDependencies(Array.Empty<EntityBase>(), dependencies);
            var period = configuration.Period?.Period ?? TimeSpan.Zero;
            if (period <= TimeSpan.Zero)
            {
                yield break;
            }

            var windows = configuration.Windows.Concat(dependencies.Inputs.Where(i => configuration.Windows.All(w => w.Series != i)).Select(i => new InputWindowSetup { Series = i })).ToList();
            var zone = configuration.Period.LocalZone ?? TimeZoneInfo.Utc;
            var localStart = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(start, DateTimeKind.Utc), zone);
            var aligned = new DateTime(localStart.Ticks - (localStart.Ticks % period.Ticks), DateTimeKind.Unspecified);
            for (var local = aligned; ; local += period)
            {
                var periodStart = TimeZoneInfo.ConvertTimeToUtc(local, zone);
                if (periodStart >= end)
                {
                    yield break;
                }

                var periodEnd = periodStart + period;
                var inputs = windows.Where(w => w.Series is not null).ToDictionary(w => w.Series, w => Window(w, periodStart, periodEnd, snapshotTime));
                var result = this.Compute(new TimeSeriesInputsDataSamples(inputs), periodStart, new ComputeContext { PeriodStart = periodStart });
                if (result is DataSample<double> sample)
                {
                    yield return sample;
                }
            }
        }

        /// <summary>Runs the method's validation as the platform does when the configuration is checked.</summary>
        public void RunValidation(IObjectValidationContext context) => this.OnValidate(context);

        protected virtual void OnValidate(IObjectValidationContext context)
        {
        }

        protected virtual void OnInitialize(IPeriodicComputeMethodConfiguration configuration)
        {
        }

        protected virtual void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesObjectDependencies dependencies)
        {
        }

        private static DataSample<double>[] Window(InputWindowSetup window, DateTime periodStart, DateTime periodEnd, DateTime? snapshotTime)
        {
            var all = window.Series.GetDataSamples(DateTime.MinValue, periodEnd.AddTicks(1), false, TimeSeriesExtensionQueryFlags.None, snapshotTime);
            var last = window.After is { } after ? periodStart + after : periodEnd;
            var inside = all.Where(s => s.Time >= periodStart && (window.After is null ? s.Time < last : s.Time <= last)).ToList();
            var beginning = all.LastOrDefault(s => s.Time <= periodStart);
            if (window.BeginningDataSample && beginning is not null && !inside.Contains(beginning))
            {
                inside.Insert(0, new DataSample<double>(periodStart, beginning.Value, beginning.IsValid, beginning.Quality, beginning.IsMissing) { StoreTime = beginning.StoreTime });
            }

            return inside.ToArray();
        }
    }

    /// <summary>
    /// A method computing a value at an instant. When the series is read, each time one of its inputs has a sample in
    /// the span read gets the method's Compute, given each input's samples up to that time.
    /// </summary>
    public abstract partial class InstantComputeMethodBase<T> : IComputedSeries
    {
        public DataSampleQualityMethod DataSampleQualityMethod { get; } = new();

        public abstract DataSample<T> Compute(TimeSeriesInputsDataSamples inputDataSamples, DateTime time, IInstantComputeContext computeContext);

        public IEnumerable<DataSample<double>> Compute(DateTime start, DateTime end, DateTime? snapshotTime)
        {
            var dependencies = new ObjectDependencies();
            this.OnInitializeDependencies(Array.Empty<EntityBase>(), dependencies);
            var inputs = dependencies.Inputs.ToDictionary(s => s, s => s.GetDataSamples(DateTime.MinValue, end, false, TimeSeriesExtensionQueryFlags.None, snapshotTime));
            var samples = new TimeSeriesInputsDataSamples(inputs);
            foreach (var time in inputs.Values.SelectMany(s => s).Select(s => s.Time).Where(t => t >= start && t < end).Distinct().OrderBy(t => t))
            {
                if (this.Compute(samples, time, new ComputeContext()) is DataSample<double> sample)
                {
                    yield return sample;
                }
            }
        }

        protected virtual void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesObjectDependencies dependencies)
        {
        }
    }
}

namespace FendaVia.Influx.TimeSeries
{
    /// <summary>A computed series: for each period, the time (in seconds) the input held the condition value.</summary>
    public partial class SignalDuration : IComputedSeries
    {
        public TimeSpan Period { get; set; }

        public ScalarTimeSeries InputTimeSeries { get; set; }

        public double ConditionValue { get; set; }

        public IEnumerable<DataSample<double>> Compute(DateTime start, DateTime end, DateTime? snapshotTime)
            => SignalPeriods.Compute(this.InputTimeSeries, this.Period, start, end, snapshotTime, (samples, from, to) =>
            {
                double seconds = 0;
                for (int i = 0; i < samples.Count; i++)
                {
                    var begin = samples[i].Time < from ? from : samples[i].Time;
                    var stop = i + 1 < samples.Count && samples[i + 1].Time < to ? samples[i + 1].Time : to;
                    if (!samples[i].IsMissing && samples[i].Value == this.ConditionValue && stop > begin)
                    {
                        seconds += (stop - begin).TotalSeconds;
                    }
                }

                return seconds;
            });
    }

    /// <summary>A computed series: for each period, how many times the input took the condition value.</summary>
    public partial class SignalCount : IComputedSeries
    {
        public TimeSpan Period { get; set; }

        public ScalarTimeSeries InputTimeSeries { get; set; }

        public double ConditionValue { get; set; }

        public IEnumerable<DataSample<double>> Compute(DateTime start, DateTime end, DateTime? snapshotTime)
            => SignalPeriods.Compute(this.InputTimeSeries, this.Period, start, end, snapshotTime, (samples, from, to) =>
                samples.Select((s, i) => (s, i)).Count(x => x.s.Time >= from && !x.s.IsMissing && x.s.Value == this.ConditionValue
                    && (x.i == 0 || samples[x.i - 1].IsMissing || samples[x.i - 1].Value != this.ConditionValue)));
    }

    internal static class SignalPeriods
    {
        /// <summary>
        /// Each period [from, to) of the span, up to the one holding the signal's last sample, gets the value of the
        /// signal's samples (with the one held at its start).
        /// </summary>
        public static IEnumerable<DataSample<double>> Compute(ScalarTimeSeries input, TimeSpan period, DateTime start, DateTime end, DateTime? snapshotTime, Func<List<DataSample<double>>, DateTime, DateTime, double> value)
        {
            if (input is null || period <= TimeSpan.Zero)
            {
                yield break;
            }

            var all = input.GetDataSamples(DateTime.MinValue, end, false, TimeSeriesExtensionQueryFlags.None, snapshotTime);
            if (all.Length == 0)
            {
                yield break;
            }

            var first = all[0].Time > start ? all[0].Time : start;
            for (var from = new DateTime(first.Ticks - (first.Ticks % period.Ticks), first.Kind); from < end && from <= all[^1].Time; from += period)
            {
                var to = from + period;
                var samples = all.Where(s => s.Time >= from && s.Time < to).ToList();
                var held = all.LastOrDefault(s => s.Time < from);
                if (held is not null)
                {
                    samples.Insert(0, held);
                }

                if (samples.Count > 0)
                {
                    yield return InfluxDataSampleHelper.CreateRaw(from, value(samples, from, to));
                }
            }
        }
    }
}
