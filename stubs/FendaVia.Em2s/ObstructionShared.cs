// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.Configuration, FendaVia.Em2s.TimeSeries): the metadata
// attributes, entity and series references, data sources and string helpers the Obstruction module's entities call.
// Other modules call the same members: when their issues bring them in, keep one copy.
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
    }

    /// <summary>String formatting helpers.</summary>
    public static partial class StringHelper
    {
        public static string FormatCurrentUICulture(string format, params object[] args) => string.Format(System.Globalization.CultureInfo.CurrentUICulture, format, args);
    }

    /// <summary>A period counted in units (a scheduler's period).</summary>
    public partial class PeriodSpan
    {
        public PeriodSpan(int count, PeriodSpanUnit unit)
        {
            this.Count = count;
            this.Unit = unit;
        }

        public int Count { get; }

        public PeriodSpanUnit Unit { get; }

        public static implicit operator TimeSpan(PeriodSpan period) => period.Unit switch
        {
            PeriodSpanUnit.Days => TimeSpan.FromDays(period.Count),
            PeriodSpanUnit.Hours => TimeSpan.FromHours(period.Count),
            _ => TimeSpan.FromMinutes(period.Count),
        };
    }

    public enum PeriodSpanUnit
    {
        Minutes,
        Hours,
        Days,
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

    /// <summary>The value must be positive (or zero when allowed).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class PositiveValueAttribute : Attribute
    {
        public PositiveValueAttribute(bool allowZero) => this.AllowZero = allowZero;

        public bool AllowZero { get; }
    }
}

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// A reference to a series. A copy reference holds a series of its own (embedded in the entity that holds the
    /// reference); the entity creates it when it is saved.
    /// </summary>
    public partial class ScalarTimeSeriesReference
    {
        public ScalarTimeSeriesReference(bool copy) => this.Copy = copy;

        public bool Copy { get; }

        public ScalarTimeSeries Instance { get; set; }

        /// <summary>The series that records how long the entity's computations take, named after the entity.</summary>
        public void CreatePerformanceTimeSeries(string name)
        {
            this.Instance ??= new ScalarTimeSeries { Source = new ModelScalarDataSource() };
            this.Instance.Name = name;
        }

        /// <summary>For a copy reference, the embedded series of the name when it has none yet.</summary>
        public void CreateOrDeleteEmbeddedTimeSeries(string name, bool lastDayDataOnly)
        {
            if (this.Copy)
            {
                this.Instance ??= new ScalarTimeSeries { Name = name, Source = new ModelScalarDataSource() };
            }
        }
    }

    /// <summary>Where a series' samples come from: saving samples through it stores them in its series.</summary>
    public abstract partial class ScalarDataSource
    {
        /// <summary>The series the source belongs to (set when the source is given to a series).</summary>
        public ScalarTimeSeries Series { get; internal set; }

        public void SaveDataSamples(IEnumerable<DataSample<double>> samples, DateTime storeTime)
            => this.Series.Write(samples.Select(s => new DataSample<double>(s.Time, s.Value, s.IsValid, s.Quality, s.IsMissing) { Period = s.Period, StoreTime = storeTime }));

        public void SaveDataSample(DataSample<double> sample) => this.SaveDataSamples(new[] { sample }, sample.StoreTime);

        public override string ToString() => this.GetType().Name;
    }

    /// <summary>Data source of a series whose samples a model writes.</summary>
    public partial class ModelScalarDataSource : ScalarDataSource
    {
    }
}

namespace FendaVia.Influx.Entities
{
    /// <summary>A quantity of the configuration's units, as the auto-configurators get it.</summary>
    public partial class StandardQuantity : Quantity
    {
        public StandardQuantity(StandardQuantities standardQuantity)
            : base(standardQuantity)
        {
        }
    }

    public static partial class AttachedSeriesExtensions
    {
        /// <summary>Marks the series as written by a model, unless it has a source.</summary>
        public static ScalarTimeSeries AssignModelSourceIfNotConfigured(this ScalarTimeSeries series)
        {
            series.Source ??= new FendaVia.Em2s.TimeSeries.ModelScalarDataSource();
            return series;
        }
    }
}
