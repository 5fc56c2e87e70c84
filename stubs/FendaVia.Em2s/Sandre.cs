// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.Configuration, FendaVia.Em2s.Execution): enumeration display
// name and hierarchy attributes, the entities' full name, units, string, time-check and zip helpers, objects that
// validate themselves in their configuration version, the configuration application's repositories factory, and the
// types the service registry holds.
using System.Globalization;
using System.IO.Compression;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;

namespace FendaVia.Em2s
{
    /// <summary>The display name of an enumeration member, read from a resource class.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class LocalizableEnumMemberDisplayNameAttribute : Attribute
    {
        public LocalizableEnumMemberDisplayNameAttribute(Type resourceType, string key) => this.DisplayName = LocalizableString.FromResource(resourceType, key);

        public LocalizableString DisplayName { get; }
    }

    /// <summary>The series is shown below its owner in the configurator's hierarchy.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class ShowTimeSeriesInHierarchyAttribute : Attribute
    {
    }

    public abstract partial class EntityBase
    {
        /// <summary>The entity's full name (its name, unless the entity knows its place in the hierarchy).</summary>
        public virtual string GetFullName() => this.Name;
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

    /// <summary>String formatting helpers.</summary>
    public static partial class StringHelper
    {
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
}

namespace FendaVia.Em2s.Execution
{
    using FendaVia.Em2s.Configuration;

    public partial class ConfigurationApplication
    {
        private ConfigurationRepositoriesFactory repositoriesFactory;

        /// <summary>The repositories on the configuration store (the current version is the entity store).</summary>
        public ConfigurationRepositoriesFactory RepositoriesFactory
            => this.repositoriesFactory ??= new ConfigurationRepositoriesFactory(this.Services.GetService<IExecutionEntityStore>());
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
