// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.Configuration, FendaVia.Em2s.TimeSeries, FendaVia.Influx.Entities):
// metadata attributes, entity references and collections, series references, the compute-method inputs and
// set-up, and the overflow series. Issue 7 brings the same members (this file holds them until its merge).
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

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

    public static partial class EnumerableExtensions
    {
        public static IEnumerable<T> SelectNonNull<T>(this IEnumerable<T> items) where T : class => items.Where(i => i is not null);
    }

    /// <summary>String formatting helpers.</summary>
    public static partial class StringHelper
    {
        public static string FormatCurrentUICulture(string format, params object[] args) => string.Format(System.Globalization.CultureInfo.CurrentUICulture, format, args);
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

    /// <summary>Data source of a series whose samples are entered by hand.</summary>
    public partial class ManualScalarDataSource
    {
    }

    /// <summary>The time zone the platform computes local periods in.</summary>
    public partial interface ITimeService
    {
        TimeZoneInfo TimeZone { get; }
    }

    public partial class TimeService : ITimeService
    {
        public TimeService(TimeZoneInfo zone = null) => this.TimeZone = zone ?? TimeZoneInfo.Local;

        public TimeZoneInfo TimeZone { get; }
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

    /// <summary>The samples of the inputs a Compute call is given.</summary>
    public partial class TimeSeriesInputsDataSamples
    {
        private readonly IReadOnlyDictionary<ScalarTimeSeries, DataSample<double>[]> samples;

        public TimeSeriesInputsDataSamples(IReadOnlyDictionary<ScalarTimeSeries, DataSample<double>[]> samples) => this.samples = samples;

        /// <summary>The input's samples, in time order (none for an unknown series).</summary>
        public DataSample<double>[] Get(ScalarTimeSeries series) => series is not null && this.samples.TryGetValue(series, out var found) ? found : Array.Empty<DataSample<double>>();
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
}

namespace FendaVia.Influx.Entities
{
    public partial class SewerOverflowBase
    {
        /// <summary>1 while the overflow spills, 0 otherwise.</summary>
        public ScalarTimeSeries OverflowTimeSeries { get; set; }

        public ScalarTimeSeries FlowTimeSeries { get; set; }
    }

    /// <summary>A weir: an overflow structure.</summary>
    public partial class Weir : SewerOverflowBase
    {
    }

    /// <summary>A folder of the configuration.</summary>
    public partial class Folder : InfluxEntity
    {
    }
}
