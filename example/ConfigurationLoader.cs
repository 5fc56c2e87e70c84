/*
 * Builds an EntityStore from a JSON document, allowing comments and trailing commas. Load first
 * creates every entity with its name and id. A second pass sets parents, attachments, property
 * values, series, attached series and properties, and forecasts, so any of these may name any
 * entity. Afterwards Load wires computed series to their inputs and fills empty pump lists of
 * pumping stations. Values are converted by ConvertValue and written by reflection through SetPath
 * and SetMember, which reach private setters, fields and auto-property backing fields.
 */
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using FendaVia.Em2s.TimeSeries.ForecastData;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;

namespace Monitoring.Host;

/// <summary>
/// Reads a JSON configuration into the stand-in entity store: entities with their type, name, parent, property values,
/// references to other entities by name, attached properties and settings, and time series with their samples.
/// </summary>
public static partial class ConfigurationLoader
{
    /// <summary>
    /// Types are searched only in these two assemblies. After an exact full-name match, ResolveType
    /// prefers the second assembly when a short name matches in both.
    /// </summary>
    private static readonly Assembly[] Assemblies = { typeof(InfluxEntity).Assembly, typeof(FendaVia.Influx.Monitoring.StandardIndicators.AreaIndicators).Assembly };

    public static EntityStore Load(string json)
    {
        var store = new EntityStore();
        using var document = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        var items = document.RootElement.GetProperty("entities").EnumerateArray().ToList();

        // First the entities, so that references and parents can name any of them.
        var created = new List<(object Entity, JsonElement Item)>();
        foreach (var item in items)
        {
            var type = ResolveType(item.GetProperty("type").GetString());
            // nonPublic admits a non-public parameterless constructor. Every item must have a
            // type, or GetProperty throws.
            var entity = Activator.CreateInstance(type, nonPublic: true);
            if (item.TryGetProperty("name", out var name))
            {
                SetMember(entity, "Name", name.GetString());
            }

            if (item.TryGetProperty("id", out var id))
            {
                SetMember(entity, "Id", Guid.Parse(id.GetString()));
            }

            store.Add(entity);
            created.Add((entity, item));
        }

        foreach (var (entity, item) in created)
        {
            if (item.TryGetProperty("parent", out var parent) && entity is InfluxEntity child)
            {
                // A parent must name an entity in the store, otherwise loading stops with
                // InvalidOperationException.
                child.ParentEntity = store.Find(parent.GetString()) ?? throw new InvalidOperationException($"Unknown parent '{parent.GetString()}' of '{child.Name}'.");
            }

            if (item.TryGetProperty("attachedTo", out var attachedTo) && entity is InfluxEntity attachedEntity)
            {
                // An entity attached to another under a tag, as a save attaches it (its parent is that entity).
                var attachedOwner = store.Find(attachedTo.GetString()) ?? throw new InvalidOperationException($"Unknown entity '{attachedTo.GetString()}' '{attachedEntity.Name}' is attached to.");
                // ??= keeps a parent set just above from "parent". Only when there is none does
                // the owner become the parent.
                attachedEntity.ParentEntity ??= attachedOwner;
                // The mapping is closed over the entity's runtime type and stored as its own store
                // entry, with Tag, OwnerEntity and Entity set by reflection. An attached item must
                // also carry a tag.
                var mapping = Activator.CreateInstance(typeof(AttachedEntityMapping<>).MakeGenericType(entity.GetType()));
                SetMember(mapping, nameof(AttachedEntityMapping.Tag), item.GetProperty("tag").GetString());
                SetMember(mapping, nameof(AttachedEntityMapping.OwnerEntity), attachedOwner);
                SetMember(mapping, "Entity", entity);
                store.Add(mapping);
            }

            if (item.TryGetProperty("properties", out var properties))
            {
                foreach (var property in properties.EnumerateObject())
                {
                    // Dotted names reach nested objects, which are created on the way.
                    // ConvertValue receives the declared type of the final member.
                    SetPath(entity, property.Name, target => ConvertValue(property.Value, target, store));
                }
            }

            if (item.TryGetProperty("series", out var series))
            {
                foreach (var property in series.EnumerateObject())
                {
                    SetPath(entity, property.Name, _ => CreateSeries(property.Name, entity, property.Value));
                }
            }

            if (item.TryGetProperty("attached", out var attached) && entity is InfluxEntity host)
            {
                foreach (var property in attached.EnumerateObject())
                {
                    // Attached series are keyed by the JSON property name, which also becomes the
                    // series' name.
                    host.SetAttachedScalarTimeSeries(property.Name, CreateSeries(property.Name, entity, property.Value));
                }
            }

            if (item.TryGetProperty("attachedProperties", out var attachedProperties) && entity is InfluxEntity owner)
            {
                foreach (var property in attachedProperties.EnumerateObject())
                {
                    // Each property name is a type name, resolved like entity types. The owner is
                    // passed along, so series inside the value are parented to this entity.
                    var value = Activator.CreateInstance(ResolveType(property.Name), nonPublic: true);
                    foreach (var member in property.Value.EnumerateObject())
                    {
                        SetPath(value, member.Name, target => ConvertValue(member.Value, target, store, member.Name, owner));
                    }

                    owner.SetAttachedProperty(value);
                }
            }

            if (item.TryGetProperty("forecasts", out var forecasts))
            {
                LoadForecasts(entity, forecasts);
            }
        }

        // Computed series: a series of an entity (property path or attached tag) whose data source is a compute
        // method, with the method's values and its input series ("ENTITY/SERIES", or a list of them).
        if (document.RootElement.TryGetProperty("computed", out var computedSeries))
        {
            foreach (var item in computedSeries.EnumerateArray())
            {
                var method = Activator.CreateInstance(ResolveType(item.GetProperty("method").GetString()), nonPublic: true);
                // A missing properties or inputs section is treated as empty.
                foreach (var member in item.TryGetProperty("properties", out var values) ? values.EnumerateObject() : Enumerable.Empty<JsonProperty>())
                {
                    SetPath(method, member.Name, target => ConvertValue(member.Value, target, store));
                }

                foreach (var input in item.TryGetProperty("inputs", out var inputs) ? inputs.EnumerateObject() : Enumerable.Empty<JsonProperty>())
                {
                    var target = GetMember(method, FindMember(method.GetType(), input.Name));
                    // An array input fills, in order, the list the method already holds. A single
                    // string is set on the member directly. Inputs must already exist, since
                    // FindSeries is called here without creation.
                    if (input.Value.ValueKind == JsonValueKind.Array && target is IList<ScalarTimeSeries> list)
                    {
                        input.Value.EnumerateArray().ToList().ForEach(i => list.Add(FindSeries(store, i.GetString(), false)));
                    }
                    else
                    {
                        SetMember(method, input.Name, FindSeries(store, input.Value.GetString(), false));
                    }
                }

                // Only the output series may be created, and only as an attached series when
                // neither a property nor an attached series matches.
                FindSeries(store, item.GetProperty("series").GetString(), true).ComputeMethod = method;
            }
        }

        // A pumping station's pumps are the pumps below it when the configuration does not list them.
        foreach (var station in store.GetEntities<PumpingStation>().Where(s => s.PumpList.Count == 0))
        {
            // Every pump anywhere below the station in the parent chain is added, not only direct
            // children. This runs after all parents have been set.
            station.PumpList.AddRange(store.GetEntities<Pump>().Where(p => IsBelow(p, station)));
        }

        return store;
    }

    /// <summary>Parses "2024-01-01T00:00:00Z" as a UTC time.</summary>
    public static DateTime ParseTime(string text) => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

    public static Type ResolveType(string name)
    {
        // "Pump" matches by short name, while a dotted name matches only by full name. An exact
        // full-name match wins, then a match in the second assembly, then the first found. No
        // match throws.
        var matches = Assemblies.SelectMany(a => a.GetTypes()).Where(t => t.FullName == name || t.Name == name).ToList();
        return matches.FirstOrDefault(t => t.FullName == name)
            ?? matches.FirstOrDefault(t => t.Assembly == Assemblies[1])
            ?? matches.FirstOrDefault()
            ?? throw new InvalidOperationException($"Unknown type '{name}'.");
    }

    /// <summary>"ENTITY/SERIES": the entity's series property (dotted path) or attached series (created when asked).</summary>
    private static ScalarTimeSeries FindSeries(EntityStore store, string reference, bool create)
    {
        // The text before the first slash is the entity name and the rest is the path. Without a
        // slash, IndexOf returns -1 and the range throws.
        var (name, path) = (reference[..reference.IndexOf('/')], reference[(reference.IndexOf('/') + 1)..]);
        var entity = store.Find(name) ?? throw new InvalidOperationException($"Unknown entity '{name}'.");
        object owner = entity;
        // The walk follows public properties only and stops at the first missing one, leaving
        // owner null. The attached series under the whole path is then tried.
        foreach (var part in path.Split('.'))
        {
            var property = owner?.GetType().GetProperty(part);
            owner = property is null ? null : property.GetValue(owner);
            if (property is null)
            {
                break;
            }
        }

        var series = owner as ScalarTimeSeries ?? entity.GetAttachedScalarTimeSeries(path);
        if (series is null && create)
        {
            series = new ScalarTimeSeries { Name = path, Parent = entity, IsConfigured = true };
            entity.SetAttachedScalarTimeSeries(path, series);
        }

        return series ?? throw new InvalidOperationException($"Unknown series '{reference}'.");
    }

    private static bool IsBelow(InfluxEntity entity, InfluxEntity ancestor)
    {
        // The walk goes up the parent chain, so an entity does not count as below itself.
        for (var parent = entity.ParentEntity; parent is not null; parent = parent.ParentEntity)
        {
            if (parent == ancestor)
            {
                return true;
            }
        }

        return false;
    }

    private static ScalarTimeSeries CreateSeries(string name, object owner, JsonElement samples)
    {
        var series = new ScalarTimeSeries { Name = name, Parent = owner, IsConfigured = true };
        // The object form names a data source type, created with non-public constructors allowed.
        // It may leave out samples, giving an empty series with that source.
        if (samples.ValueKind == JsonValueKind.Object)
        {
            // {"source": "ModelScalarDataSource", "samples": [...]}: a series with its data source.
            series.Source = (ScalarDataSource)Activator.CreateInstance(ResolveType(samples.GetProperty("source").GetString()), nonPublic: true);
            samples = samples.TryGetProperty("samples", out var given) ? given : JsonDocument.Parse("[]").RootElement;
        }

        series.Write(ReadSamples(samples));
        return series;
    }

    private static IEnumerable<DataSample<double>> ReadSamples(JsonElement samples) => samples.EnumerateArray().Select(sample =>
    {
        var time = ParseTime(sample[0].GetString());
        // A null value becomes a missing sample. Otherwise the third constructor argument is true
        // unless a third array element supplies a boolean, and the quality is Normal.
        return sample[1].ValueKind == JsonValueKind.Null
            ? FendaVia.Influx.TimeSeries.InfluxDataSampleHelper.CreateMissing(time)
            : new DataSample<double>(time, sample[1].GetDouble(), sample.GetArrayLength() < 3 || sample[2].GetBoolean(), DataSampleQuality.Normal, false);
    }).ToList();

    /// <summary>A series of the entity: a series property by (dotted) path, else an attached series by tag.</summary>
    private static ScalarTimeSeries FindSeries(object entity, string path)
    {
        object target = entity;
        foreach (var part in path.Split('.'))
        {
            // Properties and fields, public or not, are followed. A missing member or a null value
            // leaves null, and the attached series of the whole path is returned instead.
            var member = target is null ? null : (MemberInfo)target.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) ?? target.GetType().GetField(part, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            target = member is null ? null : GetMember(target, member);
        }

        return target as ScalarTimeSeries ?? (entity as InfluxEntity)?.GetAttachedScalarTimeSeries(path);
    }

    /// <summary>Sets a member given by a dotted path, creating the objects along it.</summary>
    private static void SetPath(object target, string path, Func<Type, object> value)
    {
        // For example, "Settings.Limit" reads Settings, creates and stores it with its
        // parameterless constructor if it is null, then sets Limit to what value returns for
        // Limit's type.
        var parts = path.Split('.');
        for (int i = 0; i < parts.Length - 1; i++)
        {
            var member = FindMember(target.GetType(), parts[i]);
            var next = GetMember(target, member);
            if (next is null)
            {
                next = Activator.CreateInstance(MemberType(member), nonPublic: true);
                SetMember(target, parts[i], next);
            }

            target = next;
        }

        SetMember(target, parts[^1], value(MemberType(FindMember(target.GetType(), parts[^1]))));
    }

    /// <summary>
    /// The rules are tried in order. An array for a series builds the series. An object for a
    /// concrete non-collection class is built member by member. A string for an entity or interface
    /// type is looked up by name. An array for a generic type of entities, interfaces or objects
    /// becomes a List converted element by element. DateTime goes through ParseTime, and everything
    /// else is plain JSON deserialization with enums accepted by name.
    /// </summary>
    private static object ConvertValue(JsonElement value, Type target, EntityStore store, string name = null, object owner = null)
    {
        // A series held by an object (an attached property, an object in a list): its samples.
        if (value.ValueKind == JsonValueKind.Array && target == typeof(ScalarTimeSeries))
        {
            return CreateSeries(name, owner, value);
        }

        // An object held by another (in a list of an attached property, say): its members, which may name entities.
        if (value.ValueKind == JsonValueKind.Object && target.IsClass && !target.IsAbstract && !typeof(System.Collections.IEnumerable).IsAssignableFrom(target))
        {
            var created = Activator.CreateInstance(target, nonPublic: true);
            foreach (var member in value.EnumerateObject())
            {
                SetPath(created, member.Name, type => ConvertValue(member.Value, type, store, member.Name, owner));
            }

            return created;
        }

        // Types a string can be assigned to are excluded, so object and string members keep the
        // text instead of an entity lookup.
        if (value.ValueKind == JsonValueKind.String && !target.IsAssignableFrom(typeof(string)) && (typeof(IEntityBase).IsAssignableFrom(target) || target.IsInterface))
        {
            return store.Find(value.GetString()) ?? throw new InvalidOperationException($"Unknown entity '{value.GetString()}'.");
        }

        // The target only needs one generic argument and the result is always a List of it, so the
        // member's type must accept a List.
        if (value.ValueKind == JsonValueKind.Array && target.IsGenericType && target.GetGenericArguments() is [var item] && (typeof(IEntityBase).IsAssignableFrom(item) || item.IsInterface || value.EnumerateArray().Any(e => e.ValueKind == JsonValueKind.Object)))
        {
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
            foreach (var element in value.EnumerateArray())
            {
                list.Add(ConvertValue(element, item, store, null, owner));
            }

            return list;
        }

        if (target == typeof(DateTime))
        {
            return ParseTime(value.GetString());
        }

        return value.Deserialize(target, new JsonSerializerOptions { Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } });
    }

    /// <summary>
    /// Properties win over fields of the same name. An unknown name throws
    /// InvalidOperationException naming the type.
    /// </summary>
    private static MemberInfo FindMember(Type type, string name)
        => (MemberInfo)type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            ?? type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            ?? throw new InvalidOperationException($"{type.Name} has no member '{name}'.");

    private static Type MemberType(MemberInfo member) => member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;

    private static object GetMember(object target, MemberInfo member) => member is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)member).GetValue(target);

    private static void SetMember(object target, string name, object value)
    {
        var member = FindMember(target.GetType(), name);
        // Without a reachable setter, the setter on the declaring type is tried, then the
        // auto-property backing field. A getter-only list with no such field is cleared and
        // refilled from the value instead.
        if (member is PropertyInfo property)
        {
            (property.SetMethod ?? property.DeclaringType.GetProperty(name)?.SetMethod)?.Invoke(target, new[] { value });
            if (property.SetMethod is null)
            {
                var backing = property.DeclaringType.GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                if (backing is null && property.GetValue(target) is System.Collections.IList list && value is System.Collections.IEnumerable items)
                {
                    // A list the object only exposes (over a collection it keeps): it is filled.
                    list.Clear();
                    foreach (var item in items)
                    {
                        list.Add(item);
                    }

                    return;
                }

                (backing ?? throw new InvalidOperationException($"{target.GetType().Name}.{name} cannot be set.")).SetValue(target, value);
            }
        }
        else
        {
            ((FieldInfo)member).SetValue(target, value);
        }
    }
}
