using System.Reflection;
using System.Runtime.CompilerServices;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace Monitoring.Host;

/// <summary>
/// Attached entities: the properties attached to entities are saved with them (creating the entities those saves
/// attach), then every entity initializes the dependencies of its computed series; and the command that prints the
/// attached entities with their series.
/// </summary>
public static partial class Commands
{
    private static readonly ConditionalWeakTable<PlatformHost, List<string>> DependencyErrors = new();

    private static readonly ConditionalWeakTable<PlatformHost, HashSet<AttachedEntityMapping>> SavedMappings = new();

    [Command("attached", "attached FROM TO [ENTITY]                entities attached to each entity (or to the one named), with their series over [FROM, TO)", 2)]
    private static Task AttachedCommand(PlatformHost host, string[] args, TextWriter output)
    {
        var (from, to) = (ConfigurationLoader.ParseTime(args[0]), ConfigurationLoader.ParseTime(args[1]));
        foreach (var mapping in host.Store.GetEntities<AttachedEntityMapping>().Where(m => args.Length < 3 || m.OwnerEntity?.Name == args[2]))
        {
            output.WriteLine(mapping);
            var series = mapping.AttachedEntity.GetType().GetProperties()
                .Where(p => p.PropertyType == typeof(ScalarTimeSeries) && p.GetIndexParameters().Length == 0)
                .Select(p => (p.Name, Series: (ScalarTimeSeries)ValueOf(p, mapping.AttachedEntity)))
                .Where(s => s.Series is not null)
                .ToList();
            foreach (var (name, values) in series)
            {
                var samples = values.GetDataSamples(from, to);
                output.WriteLine($"  {name}{(values.IsDisabled ? " (disabled)" : string.Empty)}: {(samples.Length == 0 ? "-" : string.Join(" ", samples.Select(s => s.IsMissing ? "missing" : PlatformHost.Format(s.Value))))}");
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>When the configuration is applied: as saved (attached properties and the entities they attach), then ready to compute.</summary>
    [HostStep("apply")]
    private static IEnumerable<string> SaveAttachedProperties(PlatformHost host)
    {
        SaveAttachedProperties(host, new InfluxEntitySaveChangesContext(host.Store));
        return Enumerable.Empty<string>();
    }

    /// <summary>
    /// After the entities' save: the attached properties' save, then the entities attached to others; prints the
    /// attached entities, marking those this save created.
    /// </summary>
    [HostStep("save")]
    private static IEnumerable<string> SaveAttachedPropertiesAgain(PlatformHost host)
    {
        var saved = SavedMappings.GetOrCreateValue(host).ToList();
        SaveAttachedProperties(host, new InfluxEntitySaveChangesContext(host.Store));
        return host.Store.GetEntities<AttachedEntityMapping>()
            .Select(m => $"{m.OwnerEntity?.Name}: attached {m}{(saved.Contains(m) ? string.Empty : " (created)")}")
            .ToList();
    }

    [HostStep("validate")]
    private static IEnumerable<string> DependencyInitializationErrors(PlatformHost host)
        => DependencyErrors.TryGetValue(host, out var errors) ? errors.ToList() : Enumerable.Empty<string>();

    /// <summary>Each series of the entity that has no name is named as the member holding it is displayed.</summary>
    private static void NameSeries(InfluxEntity entity)
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        foreach (var property in entity.GetType().GetProperties(Members).Where(p => p.PropertyType == typeof(ScalarTimeSeries) && p.CanWrite && p.GetIndexParameters().Length == 0))
        {
            if (property.GetValue(entity) is ScalarTimeSeries { Name: null } series)
            {
                var member = Hierarchy(entity.GetType()).Select(t => t.GetProperty(property.Name + "Reference", Members | BindingFlags.DeclaredOnly)).FirstOrDefault(p => p is not null) ?? property;
                series.Name = member.GetCustomAttribute<LocalizableDisplayNameAttribute>()?.DisplayName ?? property.Name;
            }
        }
    }

    /// <summary>The property's value, or null when its getter throws (a series read through dependencies that could not be set up).</summary>
    private static object ValueOf(PropertyInfo property, object owner)
    {
        try
        {
            return property.GetValue(owner);
        }
        catch (TargetInvocationException)
        {
            return null;
        }
    }

    private static IEnumerable<Type> Hierarchy(Type type)
    {
        for (; type is not null; type = type.BaseType)
        {
            yield return type;
        }
    }

    private static void SaveAttachedProperties(PlatformHost host, InfluxEntitySaveChangesContext context)
    {
        foreach (var entity in host.Store.GetEntities<InfluxEntity>().ToList())
        {
            foreach (var property in entity.AttachedProperties.Values.OfType<IAttachedEntityProperty>())
            {
                property.Owner = entity;
                (property as InfluxEntity)?.RunSave(context);
            }
        }

        foreach (var attached in host.Store.GetEntities<AttachedEntityMapping>().Select(m => m.AttachedEntity).OfType<InfluxEntity>().ToList())
        {
            attached.RunSave(context);
            NameSeries(attached);
        }

        SavedMappings.AddOrUpdate(host, host.Store.GetEntities<AttachedEntityMapping>().ToHashSet());
        var entities = host.Store.Entities.ToList();
        var errors = DependencyErrors.GetOrCreateValue(host);
        errors.Clear();
        foreach (var entity in entities.OfType<InfluxEntity>())
        {
            try
            {
                entity.RunInitializeDependencies(entities, new TimeSeriesDependencies());
            }
            catch (Exception e)
            {
                // An entity whose dependencies cannot be set up computes none of its series.
                entity.GetType().GetProperties().Where(p => p.PropertyType == typeof(ScalarTimeSeries) && p.GetIndexParameters().Length == 0)
                    .Select(p => ValueOf(p, entity) as ScalarTimeSeries).Where(t => t?.ComputeMethod is not null).ToList().ForEach(t => t.IsDisabled = true);
                errors.Add($"{Describe(entity)} ({entity.GetType().Name}{(entity.ParentEntity is null ? string.Empty : " on " + entity.ParentEntity.Name)}): {e.GetType().Name}: {e.Message}");
            }
        }
    }
}
