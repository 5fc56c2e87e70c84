// Stand-in for the platform (FendaVia.Em2s.TimeSeries): coded compute methods (an entity's own delegate computing one
// value per period, or one at each time its inputs have a sample), evaluated when their series is read; the inputs
// an entity registers for its computed series; yearly periods; and the sample helpers such delegates call.
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Em2s.TimeSeries
{
    public partial interface TimeSeriesBase
    {
        /// <summary>Whether the series is disabled (a disabled computed series gives no samples).</summary>
        bool IsDisabled { get; set; }
    }

    public partial class ScalarTimeSeries
    {
        public ScalarTimeSeries()
        {
        }

        /// <summary>A series computed by the method (a coded method computes with the series' registered inputs).</summary>
        public ScalarTimeSeries(object computeMethod)
        {
            this.ComputeMethod = computeMethod;
            if (computeMethod is ICodedComputeMethod coded)
            {
                coded.Series = this;
            }
        }

        /// <summary>A series computed by a periodic method, set up (period, input windows) each time it computes.</summary>
        public ScalarTimeSeries(object computeMethod, Action<IPeriodicComputeMethodConfiguration> configure)
            : this(computeMethod)
        {
            if (computeMethod is ICodedComputeMethod coded)
            {
                coded.Configure = configure;
            }
        }

        /// <summary>The inputs registered for the series when its entity initialized its dependencies.</summary>
        public IReadOnlyList<ScalarTimeSeries> RegisteredInputs { get; internal set; } = Array.Empty<ScalarTimeSeries>();
    }

    public partial class ScalarTimeSeriesReference
    {
        /// <summary>Creates the series the reference names when it names none.</summary>
        public T CreateTimeSeriesIfNotExists<T>() where T : ScalarTimeSeries, new()
        {
            this.Instance ??= new T();
            return (T)this.Instance;
        }
    }

    /// <summary>The inputs an entity registers for its computed series.</summary>
    public partial interface ITimeSeriesDependencies
    {
        /// <summary>The series is computed from the inputs; each must exist.</summary>
        void Register(ScalarTimeSeries target, params TimeSeriesBase[] inputs);

        /// <summary>The series is computed from those of the inputs that exist.</summary>
        void RegisterNonNullTimeSeries(ScalarTimeSeries target, params ScalarTimeSeries[] inputs);

        /// <summary>As <see cref="RegisterNonNullTimeSeries"/>; the series is disabled when none of the inputs exists.</summary>
        void RegisterNonNullTimeSeriesOrDisable(ScalarTimeSeries target, params ScalarTimeSeries[] inputs);
    }

    /// <summary>The stand-in's dependencies: each computed series keeps its inputs.</summary>
    public partial class TimeSeriesDependencies : ITimeSeriesDependencies
    {
        /// <summary>The series each registration named, in order.</summary>
        public List<(ScalarTimeSeries Target, IReadOnlyList<ScalarTimeSeries> Inputs)> Registrations { get; } = new();

        public void Register(ScalarTimeSeries target, params TimeSeriesBase[] inputs)
        {
            if (target is null || inputs.Any(i => i is null))
            {
                throw new ArgumentException("A computed series and each of its inputs must exist.");
            }

            this.Add(target, inputs.Cast<ScalarTimeSeries>());
        }

        public void RegisterNonNullTimeSeries(ScalarTimeSeries target, params ScalarTimeSeries[] inputs) => this.Add(target, inputs.Where(i => i is not null));

        public void RegisterNonNullTimeSeriesOrDisable(ScalarTimeSeries target, params ScalarTimeSeries[] inputs)
        {
            this.RegisterNonNullTimeSeries(target, inputs);
            if (target is not null && target.RegisteredInputs.Count == 0)
            {
                target.IsDisabled = true;
            }
        }

        private void Add(ScalarTimeSeries target, IEnumerable<ScalarTimeSeries> inputs)
        {
            if (target is null)
            {
                return;
            }

            target.RegisteredInputs = inputs.Distinct().ToList();
            this.Registrations.Add((target, target.RegisteredInputs));
        }
    }

    /// <summary>Yearly periods starting on the 1st of January of the time service's local clock.</summary>
    public partial class LocalYearlyPeriodicCalendar
    {
        public LocalYearlyPeriodicCalendar(ITimeService timeService) => this.TimeZone = timeService?.TimeZone ?? TimeZoneInfo.Utc;

        public TimeZoneInfo TimeZone { get; }

        /// <summary>The starts (UTC) of the years that overlap [start, end).</summary>
        public IEnumerable<DateTime> PeriodStarts(DateTime start, DateTime end)
        {
            int year = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(start, DateTimeKind.Utc), this.TimeZone).Year;
            for (var local = new DateTime(year, 1, 1); ; local = local.AddYears(1))
            {
                var utc = TimeZoneInfo.ConvertTimeToUtc(local, this.TimeZone);
                if (utc >= end)
                {
                    yield break;
                }

                yield return utc;
            }
        }
    }

    public partial class PeriodSetup
    {
        /// <summary>The calendar of the periods when they are not of a fixed length (years).</summary>
        public LocalYearlyPeriodicCalendar Calendar { get; set; }
    }

    /// <summary>The windows of several inputs, set up together.</summary>
    public partial class InputWindowsSetup
    {
        public InputWindowsSetup(IReadOnlyList<InputWindowSetup> windows) => this.Windows = windows;

        public IReadOnlyList<InputWindowSetup> Windows { get; }

        public InputWindowsSetup TakeAfter(TimeSpan span)
        {
            this.Windows.ForEach(w => w.TakeAfter(span));
            return this;
        }

        public InputWindowsSetup IncludeBeginningDataSample()
        {
            this.Windows.ForEach(w => w.IncludeBeginningDataSample());
            return this;
        }
    }

    /// <summary>Set-up steps of periodic methods: calendar periods and windows of the inputs that exist.</summary>
    public static partial class PeriodicComputeMethodConfigurationExtensions
    {
        public static PeriodSetup SetupPeriod(this IPeriodicComputeMethodConfiguration configuration, LocalYearlyPeriodicCalendar calendar)
        {
            var setup = configuration.SetupPeriod(TimeSpan.FromDays(366));
            setup.Calendar = calendar;
            return setup;
        }

        public static InputWindowsSetup SetupNonNullInputWindow(this IPeriodicComputeMethodConfiguration configuration, IEnumerable<ScalarTimeSeries> series)
            => new(series.Where(s => s is not null).Distinct().Select(configuration.SetupInputWindow).ToList());

        public static InputWindowsSetup SetupNonNullInputWindow(this IPeriodicComputeMethodConfiguration configuration, ScalarTimeSeries series)
            => configuration.SetupNonNullInputWindow(new[] { series });
    }

    /// <summary>What the series hands a coded method it is computed by.</summary>
    internal partial interface ICodedComputeMethod
    {
        ScalarTimeSeries Series { get; set; }

        Action<IPeriodicComputeMethodConfiguration> Configure { get; set; }
    }

    /// <summary>A method given as a delegate: the series it computes, its set-up, and the results it keeps.</summary>
    public abstract partial class CodedComputeMethod<TDelegate> : ICodedComputeMethod
    {
        private protected CodedComputeMethod(TDelegate compute) => this.Delegate = compute;

        ScalarTimeSeries ICodedComputeMethod.Series { get; set; }

        Action<IPeriodicComputeMethodConfiguration> ICodedComputeMethod.Configure { get; set; }

        private protected TDelegate Delegate { get; }

        private protected CodedResults Results { get; } = new();

        private protected ScalarTimeSeries Series => ((ICodedComputeMethod)this).Series;

        private protected Action<IPeriodicComputeMethodConfiguration> Configure => ((ICodedComputeMethod)this).Configure;
    }

    /// <summary>Results of a coded method, kept until a series is written.</summary>
    internal sealed class CodedResults
    {
        private static long version;
        private readonly Dictionary<(DateTime Time, DateTime? Snapshot), DataSample<double>> results = new();
        private long resultsVersion = -1;

        static CodedResults() => ScalarTimeSeries.SamplesWritten += (_, _) => Interlocked.Increment(ref version);

        public DataSample<double> GetOrAdd(DateTime time, DateTime? snapshot, Func<DataSample<double>> compute)
        {
            lock (this.results)
            {
                long current = Interlocked.Read(ref version);
                if (current != this.resultsVersion)
                {
                    this.results.Clear();
                    this.resultsVersion = current;
                }

                if (!this.results.TryGetValue((time, snapshot), out var result))
                {
                    result = compute();
                    this.results[(time, snapshot)] = result;
                }

                return result;
            }
        }
    }

    /// <summary>The set-up a coded periodic method records: its period and input windows.</summary>
    internal sealed class CodedPeriodicConfiguration : PeriodicConfiguration
    {

        /// <summary>The starts (UTC) of the periods overlapping [start, end), aligned on the period in local time.</summary>
        public IEnumerable<DateTime> PeriodStarts(DateTime start, DateTime end)
        {
            if (this.Period?.Calendar is { } calendar)
            {
                return calendar.PeriodStarts(start, end);
            }

            var period = this.Period?.Period ?? TimeSpan.Zero;
            if (period <= TimeSpan.Zero)
            {
                return Enumerable.Empty<DateTime>();
            }

            var zone = this.Period.LocalZone ?? TimeZoneInfo.Utc;
            var local = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(start, DateTimeKind.Utc), zone);
            var aligned = new DateTime(local.Ticks - (local.Ticks % period.Ticks), DateTimeKind.Unspecified);
            return Enumerable.Range(0, int.MaxValue)
                .Select(i => TimeZoneInfo.ConvertTimeToUtc(aligned + (period * i), zone))
                .TakeWhile(t => t < end);
        }

        /// <summary>The window's samples for the period starting at the time: [start, start + span), with the one before.</summary>
        public static DataSample<double>[] Window(InputWindowSetup window, DateTime periodStart, TimeSpan defaultSpan, DateTime? snapshot)
        {
            var end = periodStart + (window.After ?? defaultSpan);
            return window.Series.GetDataSamples(periodStart, end, window.BeginningDataSample, TimeSeriesExtensionQueryFlags.None, snapshot)
                .Where(s => s.Time < end)
                .ToArray();
        }
    }

    /// <summary>
    /// A periodic method given as a delegate. When its series is read, each period overlapping the span read gets the
    /// delegate at the period's start, with each input's samples in its window (from the period start over the span
    /// set by TakeAfter, the whole period by default; with the sample before the start when asked).
    /// </summary>
    public partial class CodedPeriodicComputeMethod<T> : CodedComputeMethod<Func<TimeSeriesInputsDataSamples, DateTime, IPeriodicComputeContext, DataSample<T>>>, IComputedSeries
    {
        public CodedPeriodicComputeMethod(Func<TimeSeriesInputsDataSamples, DateTime, IPeriodicComputeContext, DataSample<T>> compute)
            : base(compute)
        {
        }

        public IEnumerable<DataSample<double>> Compute(DateTime start, DateTime end, DateTime? snapshotTime)
        {
            if (this.Series?.IsDisabled == true || this.Configure is null)
            {
                return Enumerable.Empty<DataSample<double>>();
            }

            var configuration = new CodedPeriodicConfiguration { ServiceProvider = new DefaultComputeServices() };
            this.Configure(configuration);
            var span = configuration.Period?.Calendar is null ? configuration.Period?.Period ?? TimeSpan.Zero : TimeSpan.FromDays(366);
            return configuration.PeriodStarts(start, end)
                .Select(periodStart => this.Results.GetOrAdd(periodStart, snapshotTime, () =>
                {
                    var inputs = configuration.Windows.Where(w => w.Series is not null)
                        .GroupBy(w => w.Series)
                        .ToDictionary(g => g.Key, g => CodedPeriodicConfiguration.Window(g.Last(), periodStart, span, snapshotTime));
                    return this.Delegate(new TimeSeriesInputsDataSamples(inputs), periodStart, new ComputeContext { PeriodStart = periodStart }) as DataSample<double>;
                }))
                .Where(s => s is not null)
                .ToList();
        }
    }

    /// <summary>
    /// An instant method given as a delegate. When its series is read, each time one of the series' registered inputs
    /// has a sample in the span read gets the delegate, with each input's samples up to the end of the span (and the
    /// one before its start).
    /// </summary>
    public partial class CodedInstantComputeMethod<T> : CodedComputeMethod<Func<TimeSeriesInputsDataSamples, DateTime, IInstantComputeContext, DataSample<T>>>, IComputedSeries
    {
        public CodedInstantComputeMethod(Func<TimeSeriesInputsDataSamples, DateTime, IInstantComputeContext, DataSample<T>> compute)
            : base(compute)
        {
        }

        public IEnumerable<DataSample<double>> Compute(DateTime start, DateTime end, DateTime? snapshotTime)
        {
            var series = this.Series;
            if (series is null || series.IsDisabled || series.RegisteredInputs.Count == 0)
            {
                return Enumerable.Empty<DataSample<double>>();
            }

            var inputs = series.RegisteredInputs.ToDictionary(
                i => i,
                i => i.GetDataSamples(start, end, true, TimeSeriesExtensionQueryFlags.None, snapshotTime).Where(s => s.Time < end).ToArray());
            var samples = new TimeSeriesInputsDataSamples(inputs);
            return inputs.Values.SelectMany(s => s).Select(s => s.Time).Where(t => t >= start && t < end).Distinct().OrderBy(t => t)
                .Select(time => this.Results.GetOrAdd(time, snapshotTime, () => this.Delegate(samples, time, new ComputeContext()) as DataSample<double>))
                .Where(s => s is not null)
                .ToList();
        }
    }

    public partial class TimeSeriesInputsDataSamples
    {
        /// <summary>The input's samples that are not missing; null for a series that is not an input.</summary>
        public DataSample<double>[] GetNonMissingOrNull(ScalarTimeSeries series)
            => series is not null && this.IsInput(series) ? this.Get(series).Where(s => !s.IsMissing).ToArray() : null;

        /// <summary>The input's sample at the time (its last at or before it); null when there is none or it is missing.</summary>
        public DataSample<double> GetNonMissingOrNull(ScalarTimeSeries series, DateTime time)
        {
            var sample = series is null ? null : this.Get(series).LastOrDefault(s => s.Time <= time);
            return sample is null || sample.IsMissing ? null : sample;
        }

        private bool IsInput(ScalarTimeSeries series) => this.samples.ContainsKey(series);
    }

    /// <summary>A sample of any value type.</summary>
    public abstract partial class DataSample
    {
        public abstract bool IsValidSample { get; }

        public abstract DataSampleQuality SampleQuality { get; }
    }

    public partial class DataSample<TValue> : DataSample
    {
        public override bool IsValidSample => this.IsValid;

        public override DataSampleQuality SampleQuality => this.Quality;
    }

    public static partial class ComputeMethodHelper
    {
        /// <summary>A result is valid when all its inputs are.</summary>
        public static bool GetMergedValidity(this DataSample<double>[] samples) => GetMergedValidity((IEnumerable<DataSample<double>>)samples);

        public static bool GetMergedValidity(DataSample<double> first, params DataSample<double>[] others) => GetMergedValidity(others.Prepend(first));

        public static bool GetMergedValidity(IEnumerable<DataSample> samples) => samples.All(s => s is not null && s.IsValidSample);

        /// <summary>A result's quality is the worst of its inputs'.</summary>
        public static DataSampleQuality ComputeDefaultDataSampleQualityMethod<T>(this DataSample<T>[] samples) => ComputeDefaultDataSampleQualityMethod((IEnumerable<DataSample<T>>)samples);

        public static DataSampleQuality ComputeDefaultDataSampleQualityMethod<T>(IEnumerable<DataSample<T>> samples)
            => samples.Where(s => s is not null).Select(s => s.Quality).DefaultIfEmpty(DataSampleQuality.Normal).Max();

        public static DataSampleQuality ComputeDefaultDataSampleQualityMethod<T>(DataSample<T> first, params DataSample<T>[] others) => ComputeDefaultDataSampleQualityMethod(others.Prepend(first));
    }
}

namespace FendaVia.Influx.TimeSeries
{
    public static partial class InfluxDataSampleHelper
    {
        /// <summary>A sample of a whole value is a sample of that value as a double.</summary>
        public static DataSample<double> CreateRaw(DateTime time, int value, bool isValid, DataSampleQuality quality) => CreateRaw<double>(time, value, isValid, quality);
    }

    public partial class PeriodicAggregation
    {
        /// <summary>The longest gap between input samples the aggregation is meant to bridge.</summary>
        public TimeSpan ContinuityThreshold { get; set; }

        /// <summary>Added to each aggregated value, after <see cref="DataScale"/>.</summary>
        public double DataOffset { get; set; }

        /// <summary>Each aggregated value is multiplied by it.</summary>
        public double DataScale { get; set; } = 1;
    }
}
