// Stand-in for the platform (FendaVia.Influx.Entities, .TimeSeries, .Execution, .Hierarchies, .Security, .Client,
// FendaVia.Em2s.Configuration): entity descriptions and full names, folders, units of quantities, attached properties
// that know their entity, compute periods of whole spans and local days, daily sample helpers, series locks, entity
// and series lookup by id, descendants by id, permissions and client tables.
using System.Collections;
using System.Reflection;
using System.Text.Json.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Entities
{
    public partial class InfluxEntity : EntityBase
    {
        public string Description { get; set; }

        /// <summary>Whether the configurator hides the entity from its lists.</summary>
        public virtual bool IsHidden => false;

        /// <summary>The names from the top of the default hierarchy down to the entity.</summary>
        public override string GetFullName() => this.ParentEntity is null ? this.Name : this.ParentEntity.GetFullName() + " / " + this.Name;
    }

    /// <summary>Links an attached property to the entity it is attached to.</summary>
    public static partial class AttachedPropertyOwner
    {
        public static object Attach(object property, InfluxEntity entity)
        {
            if (property is IAttachedProperty attached)
            {
                attached.Attach(entity);
            }

            return property;
        }
    }

    /// <summary>A property that knows the entity it is attached to.</summary>
    public partial interface IAttachedProperty
    {
        void Attach(InfluxEntity entity);
    }

    /// <summary>A folder of the configuration.</summary>
    public partial class Folder : InfluxEntity
    {
    }

    public partial class Quantity
    {
        public Unit Unit { get; set; }
    }

    public partial class ComputePeriod
    {
        private ComputePeriod(IReadOnlyList<InfluxPeriodInterval> intervals)
        {
            this.StartTime = intervals.Count == 0 ? default : intervals[0].StartTime;
            this.EndTime = intervals.Count == 0 ? default : intervals[^1].EndTime;
            this.Intervals = intervals.ToArray();
        }

        /// <summary>The whole spans that cover [start, end]: start is rounded down and end up to a multiple of the span.</summary>
        public static ComputePeriod Create(DateTime start, DateTime end, TimeSpan span)
        {
            var from = new DateTime(start.Ticks - (start.Ticks % span.Ticks), start.Kind);
            var to = end.Ticks % span.Ticks == 0 ? end : new DateTime(end.Ticks - (end.Ticks % span.Ticks) + span.Ticks, end.Kind);
            return new ComputePeriod(from, to, span);
        }

        /// <summary>The same intervals of local time, each bound converted to UTC (so a day may last 23 or 25 hours).</summary>
        public ComputePeriod ToUniversalTime(ITimeService timeService)
            => new(this.Intervals.Select(i => new InfluxPeriodInterval(ToUtc(i.StartTime, timeService), ToUtc(i.EndTime, timeService))).ToList());

        private static DateTime ToUtc(DateTime time, ITimeService timeService) => time.Kind == DateTimeKind.Utc ? time : DateTime.SpecifyKind(timeService.ConvertTimeToUtc(time), DateTimeKind.Utc);
    }
}

namespace FendaVia.Em2s.Configuration
{
    public abstract partial class AttachedProperty<TEntity> : IAttachedProperty
    {
        /// <summary>The entity the property is attached to.</summary>
        public TEntity Entity { get; private set; }

        void IAttachedProperty.Attach(InfluxEntity entity) => this.Entity = entity is TEntity owner ? owner : default;
    }
}

namespace FendaVia.Influx.TimeSeries
{
    public static partial class InfluxDataSampleHelper
    {
        /// <summary>The samples with each missing one replaced by a sample of the value.</summary>
        public static DataSample<double>[] ReplaceMissing(IEnumerable<DataSample<double>> samples, double value) => samples.ReplaceMissing(value).ToArray();

        /// <summary>The aggregation of each interval of the period, as an array.</summary>
        public static DataSample<double>[] AggregateDataSamples(ComputePeriod period, AggregationFunction function, DataSample<double>[] samples)
            => AggregateDataSamples(period, function, (IEnumerable<DataSample<double>>)samples).ToArray();
    }

    public static partial class DataSampleExtensions
    {
        /// <summary>The samples that exist and are not missing.</summary>
        public static DataSample<double>[] RemoveNullOrMissing(this IEnumerable<DataSample<double>> samples) => samples.Where(s => s is not null && !s.IsMissing).ToArray();
    }

    public static partial class ComputePeriodExtensions
    {
        /// <summary>The total of the samples of each interval of the period; an interval without samples gives a missing sample.</summary>
        public static IEnumerable<DataSample<double>> AggregateDataSamples(this ComputePeriod period, IEnumerable<DataSample<double>> samples)
            => InfluxDataSampleHelper.AggregateDataSamples(period, AggregationFunction.Sum, samples);
    }

    /// <summary>Locks series up to a time in a data container.</summary>
    public partial interface ITimeSeriesLocker
    {
        Task LockSeriesAsync(TimeSeriesBase[] series, TimeSeriesDataContainer container, DateTime lockTime, CancellationToken cancellationToken);
    }

    /// <summary>A locker that never moves a lock back: a series already locked later than the time keeps its lock.</summary>
    public partial class TimeSeriesLockerPreservingNewerLockTime : ITimeSeriesLocker
    {
        public Task LockSeriesAsync(TimeSeriesBase[] series, TimeSeriesDataContainer container, DateTime lockTime, CancellationToken cancellationToken)
        {
            foreach (var item in series)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var current = container.GetLockTime(item);
                if (current is null || current.Value < lockTime)
                {
                    container.SetLockTime(item, lockTime);
                }
            }

            return Task.CompletedTask;
        }
    }
}

namespace FendaVia.Influx.Execution
{
    public partial interface IExecutionEntityStore
    {
        /// <summary>The entity or series of the id, or null.</summary>
        object GetEntity(Guid id);
    }

    public partial class EntityStore
    {
        /// <summary>The entity or series of the id if it is a <typeparamref name="T"/>, or null.</summary>
        public T GetEntity<T>(Guid id)
            where T : class
            => this.GetEntity(id) as T;

        public object GetEntity(Guid id)
            => (object)this.entities.OfType<IEntityBase>().FirstOrDefault(e => e.Id == id)
                ?? this.Reachable<ScalarTimeSeries>().FirstOrDefault(s => s.Id == id);

        /// <summary>
        /// The objects of the type held by the configuration: the entities, and what they hold (members, lists, attached
        /// series and properties, objects in lists), without following references to other entities or into samples.
        /// </summary>
        public IEnumerable<T> Reachable<T>()
        {
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var found = new List<T>();
            void Visit(object item, bool root)
            {
                if (item is null || item is string || item is Type || item is Delegate || item is MemberInfo || (item.GetType().IsValueType && !item.GetType().IsGenericType) || (!root && item is IEntityBase) || !seen.Add(item))
                {
                    return;
                }

                if (item is T match)
                {
                    found.Add(match);
                }

                if (item is ScalarTimeSeries || item.GetType().IsGenericType && item.GetType().GetGenericTypeDefinition() == typeof(DataSample<>))
                {
                    return;
                }

                if (item is IEnumerable list)
                {
                    foreach (var element in list)
                    {
                        Visit(element, false);
                    }

                    return;
                }

                for (var type = item.GetType(); type is not null && type != typeof(object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Visit(field.GetValue(item), false);
                    }
                }
            }

            foreach (var entity in this.entities.ToList())
            {
                Visit(entity, true);
            }

            return found;
        }
    }
}

namespace FendaVia.Influx.Hierarchies
{
    public partial interface IHierarchyService
    {
        /// <summary>The descendants of the entity of the id; with no id, every entity of the type.</summary>
        IEnumerable<T> GetDescendantsUsingDefaultHierarchy<T>(Guid? id);
    }

    public partial class HierarchyService
    {
        public IEnumerable<T> GetDescendantsUsingDefaultHierarchy<T>(Guid? id)
            => id is null ? this.store.Entities.OfType<T>().ToList() : this.GetDescendantsUsingDefaultHierarchyAndRightsFilter<T>(id.Value);
    }
}

namespace FendaVia.Influx.Security
{
    /// <summary>Permissions given to profiles on the hierarchy.</summary>
    public static partial class InfluxHierarchicalPermissions
    {
        public const string SandreExport = nameof(SandreExport);
    }

    /// <summary>A user profile of the configuration and the permissions it has (none unless listed).</summary>
    public partial class UserProfile : InfluxEntity
    {
        public List<string> Permissions { get; set; } = new();

        public bool HasPermission(string permission) => this.Permissions.Contains(permission);
    }
}

namespace FendaVia.Influx.Client
{
    public enum DatatableColumnType
    {
        Text,
        Icon,
        Date,
    }

    public enum DatatableDateFormat
    {
        Date,
        DateTime,
    }

    /// <summary>The description of a table the client shows: its columns.</summary>
    public partial class DataTable
    {
        public List<DatatableColumn> Columns { get; } = new();
    }

    /// <summary>A column: the row field it shows, its type, header and tooltip.</summary>
    [JsonDerivedType(typeof(DatatableIconColumn))]
    [JsonDerivedType(typeof(DatatableDateColumn))]
    public partial class DatatableColumn
    {
        public DatatableColumnType Type { get; private set; }

        public string Field { get; private set; }

        public string HeaderName { get; private set; }

        public string HeaderTooltip { get; private set; }

        public string TooltipField { get; private set; }

        public DatatableColumn WithType(DatatableColumnType type)
        {
            this.Type = type;
            return this;
        }

        public DatatableColumn WithField(string field)
        {
            this.Field = field;
            return this;
        }

        public DatatableColumn WithHeaderName(string headerName)
        {
            this.HeaderName = headerName;
            return this;
        }

        public DatatableColumn WithHeaderTooltip(string headerTooltip)
        {
            this.HeaderTooltip = headerTooltip;
            return this;
        }

        public DatatableColumn WithTooltipField(string tooltipField)
        {
            this.TooltipField = tooltipField;
            return this;
        }
    }

    /// <summary>A column showing an icon whose class and colour come from row fields.</summary>
    public partial class DatatableIconColumn : DatatableColumn
    {
        public string IconClassField { get; private set; }

        public string IconColorField { get; private set; }

        public DatatableIconColumn WithIconFields(string iconClassField, string iconColorField)
        {
            this.IconClassField = iconClassField;
            this.IconColorField = iconColorField;
            return this;
        }
    }

    /// <summary>A column showing a date.</summary>
    public partial class DatatableDateColumn : DatatableColumn
    {
        public DatatableDateFormat DateFormat { get; private set; }

        public DatatableDateColumn WithDateFormat(DatatableDateFormat format)
        {
            this.DateFormat = format;
            return this;
        }
    }
}
