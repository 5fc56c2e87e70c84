// Stand-in for the platform (FendaVia.Influx.Entities(.Models), FendaVia.Influx.Execution(.TasksManagement),
// FendaVia.Influx.TimeSeries, FendaVia.Em2s(.Configuration, .TimeSeries)): level sensors, event types, models and the
// configuration repository; the multi-model scheduler, its user options, progress and performance scopes; the
// time-series maths, helpers and traces the Obstruction module calls.
using System.Collections.ObjectModel;
using System.Diagnostics;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Entities.Models;
using FendaVia.Influx.Execution;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Em2s
{
    public static partial class EnumerableExtensions
    {
        public static Collection<T> ToCollection<T>(this IEnumerable<T> items) => new(items.ToList());
    }

    /// <summary>Trace helpers the modules call on their trace sources.</summary>
    public static partial class TraceSourceExtensions
    {
        public static void TraceVerbose(this TraceSource source, string message) => source.TraceEvent(TraceEventType.Verbose, 0, message);
    }
}

namespace FendaVia.Em2s.TimeSeries
{
    public static partial class DataSampleHelper
    {
        public static DataSample<double> CreateRaw(DateTime time, double value) => InfluxDataSampleHelper.CreateRaw(time, value);
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>A colour scale is an entity of the configuration.</summary>
    public partial class ColorScale : IEntityBase
    {
    }

    public abstract partial class InfluxSettingsEntity
    {
        /// <summary>A settings entity reports its errors in a list.</summary>
        protected override void OnValidate(IObjectValidationContext context)
        {
            var errors = new List<ObjectValidationError>();
            this.OnValidate(errors);
            errors.ForEach(context.AddError);
        }

        protected virtual void OnValidate(ICollection<ObjectValidationError> errors)
        {
        }
    }

    /// <summary>The configuration's entities and the series attached to them; a read-only version deletes nothing.</summary>
    public partial interface IConfigurationRepository
    {
        T Get<T>(Guid id) where T : class => this.GetEntities<T>(null).FirstOrDefault(e => (e as IEntityBase)?.Id == id);

        IEnumerable<AttachedEntity> GetAttachedEntities(InfluxEntity entity)
            => entity.AttachedSeries.Select(a => new AttachedEntity { Tag = a.Key, OwnerEntity = entity, Series = a.Value }).ToList();

        void Delete(object entity) => throw new InvalidOperationException("This configuration version is read-only.");
    }

    /// <summary>A series attached to an entity under a tag.</summary>
    public partial class AttachedEntity
    {
        public string Tag { get; init; }

        public InfluxEntity OwnerEntity { get; init; }

        public ScalarTimeSeries Series { get; init; }
    }

    /// <summary>The configuration being edited: the entity store. Deleting an attached series detaches it from its owner.</summary>
    public partial class ConfigurationRepository : IConfigurationRepository
    {
        /// <summary>What was deleted, in order.</summary>
        public List<object> Deleted { get; } = new();

        public void Delete(object entity)
        {
            if (entity is AttachedEntity attached)
            {
                attached.OwnerEntity.RemoveAttachedScalarTimeSeries(attached.Tag);
            }
            else
            {
                ((EntityStore)this.store).Remove(entity);
            }

            this.Deleted.Add(entity);
        }
    }
}

namespace FendaVia.Influx.Entities
{
    /// <summary>A sensor that measures a water height.</summary>
    public partial class SensorWithLevel : Sensor
    {
        public ScalarTimeSeries HeightTimeSeries { get; set; }
    }

    /// <summary>The type of an event (an entity of the configuration).</summary>
    public partial class StandardEventType : InfluxEntity
    {
        public StandardQuantities Quantity { get; set; }
    }

    /// <summary>A range of values.</summary>
    public partial class ConfigurationConditionBetween
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; }
    }

    public partial class InfluxEntity
    {
        public void RemoveAttachedScalarTimeSeries(string tag) => this.attachedSeries.Remove(tag);
    }

    public static partial class InfluxConfigurationHelper
    {
        /// <summary>Adds an error when the reference holds no series.</summary>
        public static void CheckEntityReferenceIsNotNull(object owner, ICollection<ObjectValidationError> errors, FendaVia.Em2s.TimeSeries.ScalarTimeSeriesReference reference)
        {
            if (reference?.Instance is null)
            {
                errors.Add(new ObjectValidationError(ObjectValidationErrorType.Error, $"{(owner as IEntityBase)?.Name ?? owner?.GetType().Name}: a required series reference is empty."));
            }
        }
    }

    public partial class InfluxPeriodSpan
    {
        public static InfluxPeriodSpan FromHours(int hours) => new(hours, InfluxPeriodSpanUnit.Hour);
    }

    public partial class ComputePeriod
    {
        /// <summary>The period cut in whole spans (hours or days) from start to end.</summary>
        public static ComputePeriod CreateFullIntervals(DateTime startTime, DateTime endTime, InfluxPeriodSpan span)
            => new(startTime, endTime, span.Unit == InfluxPeriodSpanUnit.Hour ? TimeSpan.FromHours(span.Count) : TimeSpan.FromDays(span.Count));
    }
}

namespace FendaVia.Influx.Entities.Models
{
    public abstract partial class Model : IPerformanceModel
    {
        /// <summary>Where the model's computations record how long they took (none unless configured).</summary>
        public ScalarTimeSeries PerformanceTimeSeries { get; set; }

        /// <summary>Series besides the outputs that are purged with the model's results.</summary>
        public virtual IEnumerable<ITimeSeriesBase> GetAdditionalTimeSeriesToPurge(IExecutionEntityStore entityStore) => Enumerable.Empty<ITimeSeriesBase>();

        /// <summary>Runs the model's delete step as the platform does when the model is deleted.</summary>
        public void RunDelete(IConfigurationRepository repository) => this.OnDeleteEntity(repository);

        /// <summary>Deletes the model from the configuration.</summary>
        protected virtual void OnDeleteEntity(IConfigurationRepository repository) => repository.Delete(this);
    }
}

namespace FendaVia.Influx.Execution
{
    /// <summary>A model computed over periods by a scheduler.</summary>
    public partial interface IPeriodComputeModel
    {
        void Compute(InfluxPeriodInterval computationInterval, IInfluxTaskExecutionContext context, TaskProgress task);
    }

    /// <summary>An entity that records how long its computations take.</summary>
    public partial interface IPerformanceModel
    {
        ScalarTimeSeries PerformanceTimeSeries { get; }
    }

    /// <summary>Measures a computation; saving writes its duration in seconds to the performance series, if any.</summary>
    public sealed partial class PerformanceTimeSeriesScope : IDisposable
    {
        private readonly ScalarTimeSeries series;
        private readonly Stopwatch watch = Stopwatch.StartNew();

        public PerformanceTimeSeriesScope(ScalarTimeSeries series) => this.series = series;

        public void SaveExecutionTime() => this.series?.Write(new[] { InfluxDataSampleHelper.CreateRaw(DateTimeHelper.UtcNowInSeconds, this.watch.Elapsed.TotalSeconds) });

        public void Dispose() => this.watch.Stop();
    }

    /// <summary>What a running task reports: the operation it runs and its progress in percent.</summary>
    public partial class TaskProgress
    {
        public List<string> Operations { get; } = new();

        public List<(double Percent, string Message)> Progress { get; } = new();

        public void ReportOperation(string operation) => this.Operations.Add(operation);

        public void ReportProgress(double percent, string message) => this.Progress.Add((percent, message));
    }

    public partial interface IInfluxTaskExecutionContext
    {
        /// <summary>The options of a run the user started; null for a scheduled run.</summary>
        TasksManagement.TaskUserParameters Parameters { get; }
    }

    public partial class InfluxTaskExecutionContext
    {
        public TasksManagement.TaskUserParameters Parameters { get; set; }
    }

    public partial interface IExecutionEntityStore
    {
        /// <summary>The entity of the id, or null.</summary>
        object TryGet(Guid id);
    }

    public partial class EntityStore
    {
        public object TryGet(Guid id) => this.entities.OfType<IEntityBase>().FirstOrDefault(e => e.Id == id);
    }

    public partial interface ITimeSeriesTrackerManager
    {
        void RegisterDependencies(Guid key, IEnumerable<FendaVia.Em2s.TimeSeries.TimeSeriesBase> dependencies, bool trackExistingData);
    }

    public partial class TimeSeriesTrackerManager
    {
        public void RegisterDependencies(Guid key, IEnumerable<FendaVia.Em2s.TimeSeries.TimeSeriesBase> dependencies, bool trackExistingData)
            => this.RegisterDependencies(key, dependencies.OfType<ScalarTimeSeries>(), trackExistingData);
    }

    public partial interface IComputeDispatcher
    {
        /// <summary>Reports the series as computed over [start, end].</summary>
        void AppendObservedCompute(DateTime start, DateTime end, ScalarTimeSeries series);
    }

    public partial class ComputeDispatcher
    {
        public void AppendObservedCompute(DateTime start, DateTime end, ScalarTimeSeries series) => this.Computes.Add((series, start, end, null));
    }
}

namespace FendaVia.Influx.Execution.TasksManagement
{
    /// <summary>The options a user gives a task run.</summary>
    public abstract partial class TaskUserParameters
    {
    }

    /// <summary>A model a user may pick for a run.</summary>
    public partial class ModelUserParameter
    {
        public ModelUserParameter(IEntityBase model)
        {
            this.Id = model.Id;
            this.Name = model.Name;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public override string ToString() => this.Name;
    }

    /// <summary>A task a user may run with options.</summary>
    public partial interface ITaskWithUserOptions
    {
        TaskUserParameters GetUserRunDefaultOptions();
    }

    /// <summary>A model to compute over [StartTime, EndTime].</summary>
    public partial record PeriodicModelComputationItem(Model Model, DateTime StartTime, DateTime EndTime);

    /// <summary>
    /// A task that computes models: a scheduled run computes the items the tracker's changes give, then commits them;
    /// a user run (options in the context) computes the items the options give. Each item's model computes its period.
    /// </summary>
    public abstract partial class MultiModelScheduler : ITask
    {
        protected MultiModelScheduler(ITimeSeriesTrackerManager tracker, IPerformanceModel settings, Guid schedulerId)
        {
            this.Tracker = tracker;
            this.Settings = settings;
            this.SchedulerId = schedulerId;
        }

        public ITimeSeriesTrackerManager Tracker { get; }

        public IPerformanceModel Settings { get; }

        public Guid SchedulerId { get; }

        public abstract PeriodicModelComputationItem[] GetComputeItemsFromTracker(IInfluxTaskExecutionContext context, TimeSeriesTrackerChangeSet changeSet);

        public abstract PeriodicModelComputationItem[] GetUserComputeItems(IInfluxTaskExecutionContext context);

        public void Execute(IInfluxTaskExecutionContext context)
        {
            var changeSet = context.Parameters is null ? this.Tracker.GetChanges(this.SchedulerId) : null;
            var items = context.Parameters is null ? this.GetComputeItemsFromTracker(context, changeSet) : this.GetUserComputeItems(context);
            foreach (var item in items)
            {
                context.CancellationToken.ThrowIfCancellationRequested();
                ((IPeriodComputeModel)item.Model).Compute(new InfluxPeriodInterval(item.StartTime, item.EndTime), context, new TaskProgress());
            }

            this.Tracker.CommitChangeSet(changeSet);
        }
    }
}

namespace FendaVia.Influx.TimeSeries
{
    public static partial class ScalarMathMethods
    {
        /// <summary>How long, within [start, end], the step signal (each sample holding until the next) equals the value.</summary>
        public static TimeSpan DurationOfSignal(DateTime start, DateTime end, DataSample<double>[] samples, double value)
        {
            var points = samples.Where(s => !s.IsMissing).OrderBy(s => s.Time).ToList();
            var total = TimeSpan.Zero;
            for (int i = 0; i < points.Count; i++)
            {
                var from = points[i].Time < start ? start : points[i].Time;
                var to = i + 1 < points.Count && points[i + 1].Time < end ? points[i + 1].Time : end;
                if (points[i].Value == value && to > from)
                {
                    total += to - from;
                }
            }

            return total;
        }
    }

    public static partial class DateTimeExtensions
    {
        /// <summary>Checks that the time is in UTC.</summary>
        public static bool IsUtcDateTime(this DateTime time)
            => time.Kind == DateTimeKind.Utc ? true : throw new ArgumentException($"{time:O} is not a UTC time.", nameof(time));
    }
}

namespace FendaVia.Influx.Client
{
    public partial class Chart
    {
        public string Name { get; set; }
    }

    public partial class ChartIndicator
    {
        public double? Opacity { get; init; }
    }

    public partial class ChartGroup
    {
        /// <summary>The series, titled with the label of its horizontal axis.</summary>
        public ChartScalarTimeSeries CreateScalarTimeSeries(ScalarTimeSeries series, string horizontalLine) => this.CreateScalarTimeSeries(series).SetTitle(horizontalLine);

        /// <summary>An indicator of an entity of type <typeparamref name="T"/>.</summary>
        public ChartGroup AddIndicator<T>(string name, object entity, ChartSerieType? chartSerieType = null, double? opacity = null)
        {
            this.Items.Add(new ChartIndicator { Name = name, Entity = (T)entity, SerieType = chartSerieType, Opacity = opacity });
            return this;
        }
    }
}
