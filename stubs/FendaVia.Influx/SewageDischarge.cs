// Stand-in for the platform (FendaVia.Influx.*, FendaVia.Em2s.Configuration, Lordetro.Em2s.Configuration.Services): the
// members the sewage discharge and treatment plant modules call: weirs and overflow series, periods in local time,
// time-series maths and sample builders, the model task's progress, dispatcher and wrapper, the auto-configuration
// context's series and quantities, hierarchy look-ups by id and the indicator context interfaces.
using System.Diagnostics;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Entities.Models;
using FendaVia.Influx.Execution;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Entities
{
    /// <summary>What a weir spills into.</summary>
    public enum WeirType
    {
        Collector,
        StormWater,
        WaterResource,
        Flap,
    }

    public partial class SewerOverflowBase
    {
        /// <summary>The spilled flow a model computes.</summary>
        public ScalarTimeSeries ModelFlowTimeSeries { get; set; }

        /// <summary>The volumes of the model's flow.</summary>
        public FlowAndVolumesBase ModelFlow { get; set; }

        /// <summary>The volumes of the flow of a model embedded in the overflow.</summary>
        public FlowAndVolumesBase ModelFlowEmbeddedTimeSeries { get; set; }

        /// <summary>The hourly volume of the overflow's flow (the same series as <c>Flow.HourlyVolumeTimeSeries</c>).</summary>
        public ScalarTimeSeries HourlyVolumeTimeSeries => this.Flow?.HourlyVolumeTimeSeries;
    }

    /// <summary>A weir: an overflow of a type, counted in the area's overflow computation or not.</summary>
    public partial class Weir : SewerOverflowBase
    {
        public WeirType Type { get; set; }

        public bool IncludeInOverflowCalculation { get; set; }
    }

    /// <summary>An area collecting catchments.</summary>
    public partial class CatchmentCollectionArea : Area
    {
    }


    public partial class InfluxEntity : FendaVia.Em2s.EntityBase
    {
        public bool RemoveAttachedScalarTimeSeries(ScalarTimeSeries series)
        {
            var tag = this.attachedSeries.FirstOrDefault(a => a.Value == series).Key;
            return tag is not null && this.attachedSeries.Remove(tag);
        }
    }

    public enum InfluxPeriodSpanUnit
    {
        Day,
        Year,
    }

    /// <summary>A span of whole calendar units (days, years).</summary>
    public partial class InfluxPeriodSpan
    {
        public InfluxPeriodSpan(int count, InfluxPeriodSpanUnit unit)
        {
            this.Count = count;
            this.Unit = unit;
        }

        public int Count { get; }

        public InfluxPeriodSpanUnit Unit { get; }
    }

    public static partial class AttachedSeriesExtensions
    {
        public static ScalarTimeSeries AssignStandardQuantityIfNotConfigured(this ScalarTimeSeries series, StandardQuantity quantity)
        {
            series.Quantity ??= quantity;
            return series;
        }

        /// <summary>Marks the series as written by a model, unless it has a source already.</summary>
        public static ScalarTimeSeries AssignModelSourceIfNotConfigured(this ScalarTimeSeries series)
        {
            series.Source ??= ModelSource.Instance;
            return series;
        }
    }

    /// <summary>The source of series that a model writes.</summary>
    public sealed partial class ModelSource
    {
        public static readonly ModelSource Instance = new();

        public override string ToString() => "Model";
    }
}

namespace FendaVia.Influx.Entities.Models
{
    public abstract partial class Model
    {
        /// <summary>The series the model writes.</summary>
        public virtual IReadOnlyList<ITimeSeriesBase> GetOutputTimeSeries(IExecutionEntityStore entityStore) => Array.Empty<ITimeSeriesBase>();
    }
}

namespace FendaVia.Influx.TimeZones
{
    /// <summary>Periods of calendar units taken in the installation's (the machine's) local time zone.</summary>
    public static partial class InfluxPeriodSpanExtensions
    {
        /// <summary>
        /// The span's units ending with the local unit (day or year) that holds <paramref name="time"/>, as UTC bounds:
        /// 7 days at a time of local day D is [D-6 00:00, D+1 00:00) local.
        /// </summary>
        public static InfluxPeriodInterval GetUtcIntervalUsingLocalTimeZone(this InfluxPeriodSpan span, DateTime time)
        {
            var local = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(time.ToUniversalTime(), DateTimeKind.Utc), TimeZoneInfo.Local);
            DateTime end, start;
            if (span.Unit == InfluxPeriodSpanUnit.Year)
            {
                end = new DateTime(local.Year + 1, 1, 1);
                start = end.AddYears(-span.Count);
            }
            else
            {
                end = local.Date.AddDays(1);
                start = end.AddDays(-span.Count);
            }

            return new InfluxPeriodInterval(TimeZoneInfo.ConvertTimeToUtc(start, TimeZoneInfo.Local), TimeZoneInfo.ConvertTimeToUtc(end, TimeZoneInfo.Local));
        }
    }
}

namespace FendaVia.Influx.TimeSeries
{
    public static partial class DateTimeExtensions
    {
        /// <summary>The time rounded down to a multiple of the span.</summary>
        public static DateTime RoundDate(this DateTime time, TimeSpan span) => new(time.Ticks - (time.Ticks % span.Ticks), time.Kind);

        /// <summary>The time rounded up to a multiple of the span (a multiple stays as it is).</summary>
        public static DateTime RoundDateToUpper(this DateTime time, TimeSpan span) => time.Ticks % span.Ticks == 0 ? time : RoundDate(time, span).Add(span);

        public static DateTime Min(this DateTime time, DateTime other) => time <= other ? time : other;

        public static DateTime Max(this DateTime time, DateTime other) => time >= other ? time : other;

        /// <summary>The integral of the samples over [start, end] (see <see cref="ScalarMathMethods.Integral(DateTime, DateTime, IEnumerable{DataSample{double}}, TimeSpan, IntegralOrder, bool)"/>).</summary>
        public static double? Integral(this DateTime start, DateTime end, IEnumerable<DataSample<double>> samples, TimeSpan period)
            => ScalarMathMethods.Integral(start, end, samples, period);
    }

    public static partial class ScalarMathMethods
    {
        /// <summary>The integral over [start, end]; equidistant samples give the same result as any others.</summary>
        public static double? Integral(DateTime start, DateTime end, IEnumerable<DataSample<double>> samples, bool isEquidistant)
            => Integral(start, end, samples);
    }

    public static partial class InfluxDataSampleHelper
    {
        /// <summary>Combines several sample arrays time by time; a time where no array has a value gives a missing sample.</summary>
        public static IEnumerable<DataSample<double>> AggregateTimeSeries(List<DataSample<double>[]> series, Indicators.AggregationFunction function)
            => series.SelectMany(s => s)
                .GroupBy(s => s.Time)
                .OrderBy(g => g.Key)
                .Select(g => Aggregate(function, g.ToList(), g.Key, g.Key) is double value ? CreateRaw(g.Key, value) : CreateMissing(g.Key))
                .ToList();

        public static DataSampleBuilder<double> CreateRawBuilder(DateTime time, double value, bool isNormalized) => new(time, value);
    }

    /// <summary>Builds a sample whose status is given, or a sample from another one with a new value.</summary>
    public partial class DataSampleBuilder<TValue>
    {
        private readonly DateTime time;
        private readonly DataSample<TValue> sample;

        public DataSampleBuilder(DateTime time, TValue value)
        {
            this.time = time;
            this.Value = value;
        }

        public DataSampleBuilder(DataSample<TValue> sample)
            : this(sample.Time, sample.Value) => this.sample = sample;

        public TValue Value { get; set; }

        public DataSample<TValue> WithStatus(DataSampleStatus status) => DataSample<TValue>.WithStatus(this.time, this.Value, status);

        /// <summary>The sample built from keeps its flags and takes the value; a sample built from a time is normal.</summary>
        public DataSample<TValue> Build() => this.sample is null ? this.WithStatus(DataSampleStatus.Normal) : this.sample.DuplicateWithValue(this.Value);
    }
}

namespace FendaVia.Influx.Execution
{
    /// <summary>Computations of models on series.</summary>
    public static partial class ModelIndicatorsHelper
    {
        /// <summary>
        /// The integral of the samples over each step of [start, end), stamped at the step's start. Only the steps the
        /// samples cover (a valid sample at or before the step's start and one at or after its end) get a value.
        /// </summary>
        public static DataSample<double>[] IntegrateDataSamples(DateTime start, DateTime end, TimeSpan step, IEnumerable<DataSample<double>> dataSamples)
        {
            var valid = dataSamples.Where(s => s.IsValidAndNotMissing()).OrderBy(s => s.Time).ToList();
            if (valid.Count == 0)
            {
                return Array.Empty<DataSample<double>>();
            }

            return new ComputePeriod(start, end, step).Intervals
                .Where(i => valid[0].Time <= i.StartTime && valid[^1].Time >= i.EndTime)
                .Select(i => InfluxDataSampleHelper.CreateRaw(i.StartTime, ScalarMathMethods.Integral(i.StartTime, i.EndTime, valid) ?? 0))
                .ToArray();
        }
    }

    /// <summary>Where a task reports how far it got (percent).</summary>
    public partial interface ITaskProgress
    {
        void ReportProgress(double percent);
    }

    public partial class TaskProgress : ITaskProgress
    {
        public List<double> Reported { get; } = new();

        public void ReportProgress(double percent)
        {
            lock (this.Reported)
            {
                this.Reported.Add(percent);
            }
        }
    }

    public partial interface IInfluxTaskExecutionContext
    {
        ITaskProgress Progress { get; }
    }

    public partial class InfluxTaskExecutionContext
    {
        public ITaskProgress Progress { get; } = new TaskProgress();
    }

    public partial interface IComputeDispatcher
    {
        void AppendObservedCompute(IEnumerable<DataSample<double>> samples, ScalarTimeSeries series);

        void AppendForecastCompute(IEnumerable<DataSample<double>> samples, DateTime forecastTime, ScalarTimeSeries series);
    }

    public partial class ComputeDispatcher
    {
        public void AppendObservedCompute(IEnumerable<DataSample<double>> samples, ScalarTimeSeries series) => this.AppendObservedCompute(samples.ToList(), series);

        public void AppendForecastCompute(IEnumerable<DataSample<double>> samples, DateTime forecastTime, ScalarTimeSeries series)
        {
            var list = samples.ToList();
            this.Computes.Add((series, list.FirstOrDefault()?.Time, list.LastOrDefault()?.Time, forecastTime));
        }
    }
}

namespace FendaVia.Influx.Execution.TasksManagement
{
    /// <summary>Runs of models as tasks.</summary>
    public static partial class ModelTaskExtensions
    {
        /// <summary>Runs the model's execution; a failure is traced with the model's name and passed on.</summary>
        public static void ExecuteModelAndSaveExecutionAndFaultTimeSeries(this Model model, IInfluxTaskExecutionContext context, Action<IInfluxTaskExecutionContext> execute)
        {
            try
            {
                execute(context);
            }
            catch (Exception e)
            {
                Trace.TraceError($"Model {model.Name} failed: {e.Message}");
                throw;
            }
        }
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>The value must be positive (zero allowed or not).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class PositiveValueAttribute : Attribute
    {
        public PositiveValueAttribute(bool allowZero) => this.AllowZero = allowZero;

        public bool AllowZero { get; }
    }

    public enum PeriodSpanUnit
    {
        Hour,
        Day,
    }

    /// <summary>A period of a number of units; it converts to the time span it lasts.</summary>
    public partial class PeriodSpan
    {
        public PeriodSpan(int count, PeriodSpanUnit unit)
        {
            this.Count = count;
            this.Unit = unit;
        }

        public int Count { get; }

        public PeriodSpanUnit Unit { get; }

        public static implicit operator TimeSpan(PeriodSpan span) => span.Unit == PeriodSpanUnit.Hour ? TimeSpan.FromHours(span.Count) : TimeSpan.FromDays(span.Count);
    }

    public partial class GuiSettings
    {
        /// <summary>The forecast horizon shown by default.</summary>
        public TimeSpan DefaultForecast { get; set; } = TimeSpan.FromDays(1);
    }

    public partial interface IAutoConfigurationVersionContext
    {
        StandardQuantity GetQuantity(StandardQuantities quantity);

        ScalarTimeSeries GetOrCreateAttachedSeries(InfluxEntity entity, string tag, string name);

        ScalarTimeSeries GetAttachedSeries(InfluxEntity entity, string tag);

        void DeleteEntity(object entity);
    }

    public partial class AutoConfigurationVersionContext
    {
        public List<object> Deleted { get; } = new();

        /// <summary>The auto-configurators that failed, with their error (the host records them).</summary>
        public Dictionary<Type, Exception> Failures { get; } = new();

        public StandardQuantity GetQuantity(StandardQuantities quantity) => new(quantity);

        public ScalarTimeSeries GetOrCreateAttachedSeries(InfluxEntity entity, string tag, string name)
        {
            var series = entity.GetAttachedScalarTimeSeries(tag);
            if (series is null)
            {
                series = new ScalarTimeSeries { Name = name, Parent = entity };
                entity.SetAttachedScalarTimeSeries(tag, series);
                this.Added.Add(series);
            }

            return series;
        }

        public ScalarTimeSeries GetAttachedSeries(InfluxEntity entity, string tag) => entity.GetAttachedScalarTimeSeries(tag);

        /// <summary>Removes an entity, or an attached series from its owner.</summary>
        public void DeleteEntity(object entity)
        {
            bool removed = entity is ScalarTimeSeries { Parent: InfluxEntity owner } series ? owner.RemoveAttachedScalarTimeSeries(series) : this.store.Remove(entity);
            if (removed)
            {
                this.Deleted.Add(entity);
            }
        }
    }
}

namespace FendaVia.Influx.Hierarchies
{
    using FendaVia.Em2s;

    /// <summary>Look-ups of the default hierarchy by entity id.</summary>
    public static partial class HierarchyServiceIdExtensions
    {
        public static IEnumerable<EntityBase> GetDescendantsUsingDefaultHierarchyAndRightsFilter(this IHierarchyService service, Guid id) => service.GetDescendantsUsingDefaultHierarchyAndRightsFilter<EntityBase>(id);
    }
}

namespace FendaVia.Influx.Indicators
{
    /// <summary>The context of a scalar indicator computation, as its builder hands it out.</summary>
    public partial interface IScalarIndicatorContext
    {
    }

    public partial interface IInstantIndicatorContext
    {
    }

    public partial class ScalarIndicatorContext : IScalarIndicatorContext
    {
    }

    public partial class InstantIndicatorContext : IInstantIndicatorContext
    {
    }

    public static partial class IndicatorComputerExtensions
    {
        public static Task<IEnumerable<DataSample<double>>> ComputeAsync(this IScalarIndicatorComputer computer, IScalarIndicatorContext context)
            => computer.ComputeAsync((ScalarIndicatorContext)context);

        public static Task<DataSample<double>> ComputeAsync(this IInstantIndicatorComputer computer, IInstantIndicatorContext context)
            => computer.ComputeAsync((InstantIndicatorContext)context);
    }

    /// <summary>Indicator building helpers.</summary>
    public static partial class IndicatorBuilder
    {
    }
}

namespace FendaVia.Influx.Client
{
    public partial class TableRow
    {
        /// <summary>Adds values of the quantity, or of no quantity when it is null.</summary>
        public TableRow AddValues(StandardQuantities? quantity, params double?[] values) => this.AddValues(quantity ?? StandardQuantities.None, values);
    }
}

namespace Lordetro.Em2s.Configuration.Services
{
    public partial class FormMetadata<T>
    {
        public FormMetadata<T> BeginGroup(LocalizableString name) => this.BeginGroup((string)name);
    }
}

namespace FendaVia.Influx
{
    /// <summary>Trace helpers.</summary>
    public static partial class TraceSourceExtensions
    {
        public static void TraceError(this TraceSource source, string message) => source.TraceEvent(TraceEventType.Error, 0, message);
    }
}
