// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.Configuration, FendaVia.Em2s.Metadata): configuration
// attributes, entity references and collections, units, the time service, string, trace, validation and zip helpers,
// and the configuration repository a module writes the current configuration version through.
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;

namespace FendaVia.Em2s
{
    /// <summary>The display name of a type or member, read from a resource class.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Enum)]
    public sealed partial class LocalizableDisplayNameAttribute : Attribute
    {
        public LocalizableDisplayNameAttribute(Type resourceType, string key) => this.DisplayName = LocalizableString.FromResource(resourceType, key);

        public LocalizableString DisplayName { get; }
    }

    /// <summary>The display name of an enumeration member, read from a resource class.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class LocalizableEnumMemberDisplayNameAttribute : Attribute
    {
        public LocalizableEnumMemberDisplayNameAttribute(Type resourceType, string key) => this.DisplayName = LocalizableString.FromResource(resourceType, key);

        public LocalizableString DisplayName { get; }
    }

    /// <summary>The member is stored with the configuration version.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class ConfigurationPersistableAttribute : Attribute
    {
    }

    /// <summary>The entity reference must be set for the configuration to be valid.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class RequiredEntityReferenceAttribute : Attribute
    {
    }

    /// <summary>The series is shown below its owner in the configurator's hierarchy.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class ShowTimeSeriesInHierarchyAttribute : Attribute
    {
    }

    /// <summary>
    /// The platform's base of configuration entities as the modules see it: a name and a full name. The stand-in
    /// entities implement it (they keep their own identity members).
    /// </summary>
    public partial interface EntityBase : IEntityBase
    {
        string GetFullName();
    }

    /// <summary>A reference from an object of the configuration to an entity.</summary>
    public partial class EntityReference<T>
        where T : class
    {
        public T Instance { get; set; }
    }

    /// <summary>A list of references from an object of the configuration to entities.</summary>
    public partial class EntityCollection<T>
        where T : class
    {
        public IList<T> Collection { get; } = new List<T>();
    }

    /// <summary>The dimension of a unit (volume, time, ...): units of one dimension convert into each other.</summary>
    public partial class UnitDimension
    {
        public string Id { get; set; }
    }

    /// <summary>A unit of the configuration: a value in this unit times <see cref="Factor"/> is in the dimension's base unit.</summary>
    public partial class Unit : InfluxEntity
    {
        public UnitDimension Dimension { get; set; }

        public double Factor { get; set; } = 1;

        public double ConvertTo(double value, Unit unit)
        {
            if (unit.Dimension?.Id != this.Dimension?.Id)
            {
                throw new InvalidOperationException($"{this.Name} does not convert to {unit.Name}: their dimensions differ.");
            }

            return value * this.Factor / unit.Factor;
        }
    }

    /// <summary>The platform's clock and local time zone.</summary>
    public partial interface ITimeService
    {
        DateTime ConvertTimeToLocal(DateTime time);

        DateTime ConvertTimeToUtc(DateTime localTime);
    }

    /// <summary>Local time in one time zone (UTC unless the host sets another).</summary>
    public partial class TimeService : ITimeService
    {
        public TimeService(TimeZoneInfo timeZone) => this.TimeZone = timeZone;

        public TimeZoneInfo TimeZone { get; }

        public DateTime ConvertTimeToLocal(DateTime time) => TimeZoneInfo.ConvertTimeFromUtc(time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc), this.TimeZone);

        public DateTime ConvertTimeToUtc(DateTime localTime) => TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified), this.TimeZone);
    }

    /// <summary>String formatting helpers.</summary>
    public static partial class StringHelper
    {
        public static string FormatInvariantCulture(string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        public static string FormatCurrentCulture(string format, params object[] args) => string.Format(CultureInfo.CurrentCulture, format, args);
    }

    /// <summary>Argument checks on times.</summary>
    public static partial class ValidationHelper
    {
        public static DateTime IsUtcDateTime(DateTime time, string name = null)
            => time.Kind == DateTimeKind.Utc ? time : throw new ArgumentException($"{time:O} is not a UTC time.", name ?? "time");

        public static T IsGreaterThan<T>(T value, T other, string name = null)
            where T : IComparable<T>
            => value.CompareTo(other) > 0 ? value : throw new ArgumentOutOfRangeException(name ?? "value", value, $"Must be greater than {other}.");

        /// <summary>The time must come after the other.</summary>
        public static DateTime IsAfter(DateTime time, DateTime other, string name = null)
            => time > other ? time : throw new ArgumentOutOfRangeException(name ?? "time", time, $"Must be after {other:O}.");
    }

    /// <summary>Trace helpers the modules call as extensions.</summary>
    public static partial class TraceSourceExtensions
    {
        public static void TraceWarning(this TraceSource source, string message) => source.TraceEvent(TraceEventType.Warning, 0, message);
    }

    /// <summary>Validation helpers the entities call on their context.</summary>
    public static partial class ObjectValidationContextExtensions
    {
        /// <summary>Adds an error when the entity's reference points at nothing.</summary>
        public static void CheckEntityReferenceIsNotNull<T>(this IObjectValidationContext context, IEntityBase entity, EntityReference<T> reference)
            where T : class
        {
            if (reference?.Instance is null)
            {
                context.AddError(new ObjectValidationError(ObjectValidationErrorType.Error, $"{entity.Name}: a required reference to a {typeof(T).Name} is not set."));
            }
        }
    }

    /// <summary>Zip archives built in memory.</summary>
    public static partial class ZipHelper
    {
        public static InfluxZipArchive CreateInfluxZipArchive(Stream stream) => new(stream);
    }

    /// <summary>A zip archive written to a stream; its content is read once the archive is closed.</summary>
    public sealed partial class InfluxZipArchive : IDisposable
    {
        private readonly Stream stream;
        private ZipArchive archive;

        public InfluxZipArchive(Stream stream)
        {
            this.stream = stream;
            this.archive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true);
        }

        public void AddEntryToStreamInfluxZipArchive(string name, byte[] content)
        {
            using var entry = this.archive.CreateEntry(name).Open();
            entry.Write(content);
        }

        /// <summary>Closes the archive and returns the bytes of the zip file.</summary>
        public byte[] DisposeInfluxZipArchiveAndGetContent()
        {
            this.Dispose();
            this.stream.Position = 0;
            var content = new MemoryStream();
            this.stream.CopyTo(content);
            return content.ToArray();
        }

        public void Dispose()
        {
            this.archive?.Dispose();
            this.archive = null;
        }
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>An object that validates itself within its configuration version.</summary>
    public partial interface IConfigurationVersionValidatableObject
    {
        void Validate(IConfigurationVersionObjectValidationContext context);
    }

    /// <summary>Reads and changes a configuration version; the changes are kept only if saved before disposal.</summary>
    public partial interface IConfigurationRepository : IDisposable
    {
        IEnumerable<T> GetEntities<T>(FendaVia.Em2s.Metadata.IModelMetadata modelMetadata);

        void Add(object entity);

        void Update(object entity);

        void SaveChanges();
    }

    /// <summary>The stand-in repository over the entity store: added entities join the store on SaveChanges.</summary>
    public partial class ConfigurationRepository : IConfigurationRepository
    {
        private readonly EntityStore store;
        private readonly List<object> added = new();
        private readonly List<object> updated = new();

        public ConfigurationRepository(EntityStore store) => this.store = store;

        public IEnumerable<T> GetEntities<T>(FendaVia.Em2s.Metadata.IModelMetadata modelMetadata) => this.store.GetEntities<T>().ToList();

        public void Add(object entity) => this.added.Add(entity);

        public void Update(object entity)
        {
            if (!this.updated.Contains(entity))
            {
                this.updated.Add(entity);
            }
        }

        public void SaveChanges()
        {
            this.added.ForEach(this.store.Add);
            this.added.Clear();
            this.updated.Clear();
        }

        /// <summary>Drops what was not saved.</summary>
        public void Dispose()
        {
            this.added.Clear();
            this.updated.Clear();
        }
    }

    /// <summary>Opens repositories on the configuration versions.</summary>
    public partial class ConfigurationRepositoriesFactory
    {
        private readonly EntityStore store;

        public ConfigurationRepositoriesFactory(EntityStore store) => this.store = store;

        public IConfigurationRepository CreateConfigurationRepositoryFromCurrentVersion() => new ConfigurationRepository(this.store);
    }
}

namespace FendaVia.Em2s.Execution
{
    using FendaVia.Em2s.Configuration;

    public partial class ConfigurationApplication
    {
        private ConfigurationRepositoriesFactory repositoriesFactory;

        /// <summary>The repositories on the configuration store (the current version is the entity store).</summary>
        public ConfigurationRepositoriesFactory RepositoriesFactory
            => this.repositoriesFactory ??= new ConfigurationRepositoriesFactory((EntityStore)this.Services.GetService<IExecutionEntityStore>());
    }
}

namespace FendaVia.Em2s.Metadata
{
    /// <summary>The model's metadata (the entity types of the configuration).</summary>
    public partial interface IModelMetadata
    {
    }

    public partial class ModelMetadata : IModelMetadata
    {
    }
}

namespace FendaVia.Em2s
{
    public partial class PlatformServiceProvider
    {
        /// <summary>The types the services are registered under.</summary>
        public IReadOnlyList<Type> ServiceTypes => this.services.Keys.ToList();

        public object Resolve(Type type) => this.services.TryGetValue(type, out var factory) ? factory() : null;
    }
}
