// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.Configuration, FendaVia.Em2s.TimeSeries): the metadata
// attributes, entity references and collections, series references and data sources, and the sample, date, string and
// validation helpers the modules' alarms, composers, compute methods and entities call.
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;

namespace FendaVia.Em2s
{
    /// <summary>The display name of a type or member, read from a resource class.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed partial class LocalizableDisplayNameAttribute : Attribute
    {
        public LocalizableDisplayNameAttribute(Type resourceType, string key)
        {
            this.ResourceType = resourceType;
            this.Key = key;
        }

        public Type ResourceType { get; }

        public string Key { get; }

        public string DisplayName => (string)LocalizableString.FromResource(this.ResourceType, this.Key);
    }

    /// <summary>Any entity of the configuration.</summary>
    public abstract partial class EntityBase
    {
    }

    /// <summary>A reference to an entity of the configuration.</summary>
    public partial class EntityReference<T>
        where T : class
    {
        private T instance;

        public T Instance
        {
            get => this.instance;
            set
            {
                this.instance = value;
                this.Id = (value as IEntityBase)?.Id;
            }
        }

        public Guid? Id { get; set; }

        public string Name => (this.instance as IEntityBase)?.Name;
    }

    /// <summary>A persisted collection of references to entities.</summary>
    public partial class EntityCollection<T>
        where T : class
    {
        public IList<T> Collection { get; } = new List<T>();
    }

    /// <summary>List helpers the modules call as extensions.</summary>
    public static partial class ListExtensions
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }
    }

    /// <summary>Trace helpers the modules call as extensions.</summary>
    public static partial class TraceSourceExtensions
    {
        public static void TraceWarning(this System.Diagnostics.TraceSource source, string message) => source.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, message);
    }

    /// <summary>Date helpers.</summary>
    public static partial class DateTimeHelper
    {
        public static readonly DateTime UtcMinValue = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);

        /// <summary>Now (UTC), to the second.</summary>
        public static DateTime UtcNowInSeconds => FendaVia.Influx.TimeSeries.DateTimeExtensions.RoundToSeconds(DateTime.UtcNow);
    }

    /// <summary>String formatting helpers.</summary>
    public static partial class StringHelper
    {
        public static string FormatInvariantCulture(string format, params object[] args) => string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);

        public static string FormatCurrentUICulture(string format, params object[] args) => string.Format(System.Globalization.CultureInfo.CurrentUICulture, format, args);
    }

    public partial interface IObjectValidationContext
    {
        /// <summary>Adds an error when the reference names no entity.</summary>
        void CheckEntityReferenceIsNotNull<T>(object owner, EntityReference<T> reference) where T : class;
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>The member is saved with the configuration.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class ConfigurationPersistableAttribute : Attribute
    {
    }

    /// <summary>The reference must name an entity.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class RequiredEntityReferenceAttribute : Attribute
    {
    }

    /// <summary>The time span must be positive (or zero when allowed).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class PositiveTimeSpanAttribute : Attribute
    {
        public bool AllowZero { get; set; }
    }

    /// <summary>What an attached property's save is given.</summary>
    public partial interface IEntitySavingContext
    {
    }

    public partial class EntitySavingContext : IEntitySavingContext
    {
    }

    public abstract partial class AttachedProperty<TEntity>
    {
        /// <summary>Runs the property's own save step as the platform does when its entity is saved.</summary>
        public void RunSave(IEntitySavingContext context) => this.OnSave(context);

        protected virtual void OnSave(IEntitySavingContext context)
        {
        }
    }

    public partial class ValidationContext
    {
        public void CheckEntityReferenceIsNotNull<T>(object owner, EntityReference<T> reference) where T : class
        {
            if (reference?.Instance is null)
            {
                this.AddError(new ObjectValidationError(ObjectValidationErrorType.Error, $"{(owner as IEntityBase)?.Name ?? owner?.GetType().Name}: a required reference to a {typeof(T).Name} is not set."));
            }
        }
    }
}

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>A reference to a series; a calculated one is created by its owner.</summary>
    public partial class ScalarTimeSeriesReference
    {
        public ScalarTimeSeriesReference()
        {
        }

        public ScalarTimeSeriesReference(bool isCalculated) => this.IsCalculated = isCalculated;

        public bool IsCalculated { get; }

        public ScalarTimeSeries Instance { get; set; }

        public Guid? Id => this.Instance?.Id;
    }

    /// <summary>Sample helpers the modules call as extensions.</summary>
    public static partial class MonitoringDataSampleExtensions
    {
        /// <summary>A present (not null, not missing) and valid sample.</summary>
        public static bool IsValidAndNotMissing(this DataSample<double> sample) => sample is not null && sample.IsValid && !sample.IsMissing;

        /// <summary>A present sample (not null, not missing).</summary>
        public static bool IsNotMissing(this DataSample<double> sample) => sample is not null && !sample.IsMissing;

        public static bool IsInvalidOrMissing(this DataSample<double> sample) => !sample.IsValidAndNotMissing();
    }

    /// <summary>Data source of a series whose samples a model writes.</summary>
    public partial class ModelScalarDataSource
    {
    }

    /// <summary>Data source of a series whose samples are entered by hand.</summary>
    public partial class ManualScalarDataSource
    {
    }
}
