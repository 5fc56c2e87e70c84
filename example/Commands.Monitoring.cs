/*
 * Monitoring commands on a PlatformHost: evaluating alarms into events, running client composers
 * for tooltips and detail panels, synchronising assets from a file, and reading a series. An
 * "apply" host step registers the time service, repository factory and model metadata, and gives
 * the host's service provider to the store and its entities; the commands here resolve services
 * from that provider. Two "validate" steps check compute methods, found through reflection, and
 * self-validating objects held inside attached properties. Detail output walks sections, charts,
 * groups and items, printing each item's values over the day before the composition's query time.
 * SeriesOf collects an entity's series from its properties and its attached series; both
 * validation and the series command use it.
 */
using System.Text;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;
using FendaVia.Influx.Client;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Events;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;

namespace Monitoring.Host;

/// <summary>The monitoring jobs: alarms (events), client composition, asset synchronisation, and series reading.</summary>
public static partial class Commands
{
    /// <summary>
    /// When the configuration is applied: the store and its entities reach the platform's services, and the services
    /// the monitoring jobs resolve are registered (time service, configuration repositories, model metadata).
    /// </summary>
    [HostStep("apply")]
    private static IEnumerable<string> ConnectMonitoringServices(PlatformHost host)
    {
        // Both service registrations and the store hookup happen each time the "apply" step runs.
        host.Services.Register<FendaVia.Em2s.TimeSeries.ITimeService>(new FendaVia.Em2s.TimeSeries.TimeService());
        host.Services.Register<IConfigurationRepositoriesFactory>(new ConfigurationRepositoriesFactory(host.Store));
        host.Services.Register<IModelMetadata>(new ModelMetadata());
        host.Store.Services = host.Services;
        foreach (var entity in host.Store.Entities.OfType<InfluxEntity>())
        {
            // ??= keeps a provider that an entity already has and only fills in entities without
            // one.
            entity.ServiceProvider ??= host.Services;
        }

        return Enumerable.Empty<string>();
    }

    /// <summary>Validation of the compute methods the configuration's series use.</summary>
    [HostStep("validate")]
    private static IEnumerable<string> ValidateComputeMethods(PlatformHost host)
    {
        foreach (var entity in host.Store.Entities.OfType<InfluxEntity>())
        {
            foreach (var (name, series) in SeriesOf(entity))
            {
                // The method named RunValidation is looked up on the compute method's runtime
                // type. Series without a compute method, or whose compute method has no such
                // public method, are skipped; the method found is invoked with a ValidationContext
                // as its single argument.
                if (series.ComputeMethod?.GetType().GetMethod("RunValidation") is { } validate)
                {
                    // A separate context for each series lets each error be prefixed with the
                    // entity, the series name and the compute method's type.
                    var context = new ValidationContext(host.Store);
                    validate.Invoke(series.ComputeMethod, new object[] { context });
                    foreach (var error in context.Errors)
                    {
                        yield return $"{entity.Name}.{name} ({series.ComputeMethod.GetType().Name}): {error}";
                    }
                }
            }
        }
    }

    /// <summary>Validation of the objects the entities' attached properties hold and that validate themselves (a setting's condition).</summary>
    [HostStep("validate")]
    private static IEnumerable<string> ValidateHeldObjects(PlatformHost host)
    {
        foreach (var entity in host.Store.Entities.OfType<InfluxEntity>())
        {
            foreach (var property in entity.AttachedProperties.Values)
            {
                // Every public non-indexed property of each attached property value is read. The
                // held != property check skips a property that returns the attached property
                // itself, which Validate already covers as an attached property.
                foreach (var member in property.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
                {
                    if (member.GetValue(property) is IContextualValidatableObject held && held != property)
                    {
                        var context = new ValidationContext(host.Store);
                        held.Validate(context);
                        foreach (var error in context.Errors)
                        {
                            yield return $"{entity.Name} {property.GetType().Name}.{member.Name}: {error}";
                        }
                    }
                }
            }
        }
    }

    [Command("events", "events FROM TO [details]                 evaluates the registered alarms over the samples and prints the events raised", 2)]
    private static Task EventsCommand(PlatformHost host, string[] args, TextWriter output)
    {
        // FROM and TO go through ConfigurationLoader.ParseTime. Details are printed only when the
        // third argument is exactly "details".
        var from = ConfigurationLoader.ParseTime(args[0]);
        var to = ConfigurationLoader.ParseTime(args[1]);
        var manager = CreateEventManager(host);
        var events = manager.Evaluate(from, to);
        foreach (var evt in events)
        {
            output.WriteLine(Describe(evt));
            if (args.ElementAtOrDefault(2) == "details")
            {
                // Details are composed at the event's end time, or at TO while the event is still
                // open. The cast requires the event's entity to be an IInfluxEntity.
                var context = new ClientCompositionContext((IInfluxEntity)evt.Entity, evt.EndTime ?? to, host.Store, host.Services.GetService<IHierarchyService>());
                WriteDetails(host, manager.ComposeDetails(evt, context), output, "  ");
            }
        }

        // The count line is printed even when no event was raised.
        output.WriteLine($"{events.Count} event(s)");
        return Task.CompletedTask;
    }

    /// <summary>The event manager on the factories the modules registered.</summary>
    public static EventManager CreateEventManager(PlatformHost host)
        => new(host.Events, host.Store, host.Services.GetService<IInfluxSettingsService>(), host.Services.GetService<IHierarchyService>());

    /// <summary>
    /// An open event, one without an end time, prints "open" where the end time would be; the value
    /// goes through PlatformHost.Format.
    /// </summary>
    public static string Describe(Event evt)
        => $"{evt.StartTime:yyyy-MM-ddTHH:mm:ssZ} {(evt.EndTime is { } end ? end.ToString("yyyy-MM-ddTHH:mm:ssZ") : "open")} {evt.Entity.Name} {evt.Definition} {evt.Severity} {PlatformHost.Format(evt.Value)}";

    [Command("client", "client ENTITY [TIME]                     runs the client composers registered for the entity's type and prints what they compose", 1)]
    private static async Task ClientCommand(PlatformHost host, string[] args, TextWriter output)
    {
        // An unknown name throws before anything is printed, and the time defaults to the current
        // UTC time.
        var entity = host.Store.Find(args[0]) ?? throw new InvalidOperationException($"Unknown entity '{args[0]}'.");
        var time = args.Length > 1 ? ConfigurationLoader.ParseTime(args[1]) : DateTime.UtcNow;
        output.Write(await ComposeAsync(host, entity, time));
    }

    /// <summary>Each composer registered for the entity's type: its tooltip rows and the details it composes.</summary>
    public static Task<string> ComposeAsync(PlatformHost host, InfluxEntity entity, DateTime time)
    {
        // All output is collected into a string and returned as an already-completed task.
        var output = new StringWriter(new StringBuilder());
        output.WriteLine($"{entity.Name} ({entity.GetType().Name}) at {time:yyyy-MM-ddTHH:mm:ssZ}");
        // Composers match by instance type, so a composer for a base type applies too. A composer
        // that is neither a tooltip nor a details provider prints only its header line.
        foreach (var (type, composer) in host.Client.Composers.Where(c => c.EntityType.IsInstanceOfType(entity)))
        {
            output.WriteLine($"composer {composer.GetType().FullName} for {type.Name}");
            // Each composer gets its own composition context, built with the same entity, time and
            // services.
            var context = new ClientCompositionContext(entity, time, host.Store, host.Services.GetService<IHierarchyService>());
            if (composer is IClientEntityTooltip tooltip)
            {
                foreach (var row in tooltip.GetClientTooltip(context))
                {
                    output.WriteLine($"  tooltip {row}");
                }
            }

            if (composer is IClientEntityDetailsContent content)
            {
                var details = new EntityDetails(context);
                content.PopulateClientEntityDetails(context, details);
                WriteDetails(host, details, output, "  ");
            }
        }

        return Task.FromResult(output.ToString());
    }

    /// <summary>The sections in order, with their charts, groups and items; values over the day before the query time.</summary>
    private static void WriteDetails(PlatformHost host, EntityDetails details, TextWriter output, string indent)
    {
        // All item values below are read over the day that ends at this query time.
        var time = details.Context.Composition.TimeContext.QueryTime;
        foreach (var section in details.Sections.OrderBy(s => s.Order))
        {
            // A Chart is used directly, a StackPanel contributes the charts among its widgets'
            // contents, and any other content gives no charts.
            var charts = section.Content switch
            {
                Chart chart => new[] { chart },
                StackPanel stack => stack.Widgets.Select(w => w.Content).OfType<Chart>().ToArray(),
                _ => Array.Empty<Chart>(),
            };
            // A section is skipped when none of its charts has groups or own items. This includes
            // sections with no charts at all, because All is true on an empty array.
            if (charts.All(c => c.Groups.Count == 0 && c.Own.Items.Count == 0))
            {
                continue;
            }

            output.WriteLine($"{indent}section {section.Order} {section.Title}");
            foreach (var chart in charts)
            {
                // The horizon is printed in days: 36 hours prints "horizon 1.5d".
                output.WriteLine($"{indent}  chart{(chart.ObservedHorizon is { } h ? $" horizon {h.TotalDays}d" : string.Empty)}{(chart.ShowInvalidData ? " (invalid data shown)" : string.Empty)}");
                // The chart's own items print before its groups, and group items are indented two
                // more spaces.
                WriteItems(host, chart.Own.Items, time, output, indent + "    ");
                foreach (var group in chart.Groups)
                {
                    var axis = group.MainVerticalAxis;
                    output.WriteLine($"{indent}    group {group.Name ?? "(unnamed)"}{(group.SmallHeight ? " (small)" : string.Empty)}{(group.IsStacked ? " (stacked)" : string.Empty)}{(axis.Minimum is { } min ? $" min {PlatformHost.Format(min)}" : string.Empty)}{(axis.Unit is { } unit ? $" unit {unit}" : string.Empty)}{(group.VerticalAxis.Count == 0 ? " (no axis)" : string.Empty)}");
                    WriteItems(host, group.Items, time, output, indent + "      ");
                }
            }
        }
    }

    private static void WriteItems(PlatformHost host, IEnumerable<ChartItem> items, DateTime time, TextWriter output, string indent)
    {
        foreach (var item in items)
        {
            switch (item)
            {
                case ChartScalarTimeSeries series:
                    // The window runs from one day before to one tick past the query time, so a
                    // sample exactly at the query time is included. Only the last sample is shown,
                    // or "-" when there is none.
                    var last = series.TimeSeries.GetDataSamples(time.AddDays(-1), time.AddTicks(1)).LastOrDefault();
                    // The bracket lists style, series type and color, leaving out nulls and empty
                    // strings.
                    output.WriteLine($"{indent}series {series.Title ?? series.TimeSeries.Name} [{string.Join(", ", new object[] { series.Style, series.SerieType, series.Color }.Where(o => o is not null && o as string != string.Empty))}]: {(last is null ? "-" : $"{PlatformHost.Format(last.IsMissing ? null : last.Value)} at {last.Time:yyyy-MM-ddTHH:mm:ssZ}")}");
                    break;
                case ChartIndicator indicator:
                    var entity = indicator.Entity as InfluxEntity;
                    // The first definition registered for the entity and indicator name is used. A
                    // non-Influx entity or an unregistered indicator prints "(not registered)".
                    var definition = entity is null ? null : host.Indicators.For(entity, indicator.Name).FirstOrDefault();
                    // ComputeAsync is waited on synchronously through Result, and a null result
                    // counts as no samples. Missing samples print "-".
                    var values = definition is null ? "(not registered)" : string.Join(" ", ((IEnumerable<DataSample<double>>)host.Indicators.ComputeAsync(definition, entity, time.AddDays(-1), time).Result ?? Enumerable.Empty<DataSample<double>>()).Select(s => s.IsMissing ? "-" : PlatformHost.Format(s.Value)));
                    output.WriteLine($"{indent}indicator {indicator.Name} of {entity?.Name}{(indicator.SerieType is { } t ? $" [{t}]" : string.Empty)}: {values}");
                    break;
                case ChartRain rain:
                    // Only valid samples over the day are summed, and an area without a raw rain
                    // series sums to 0.
                    var rainSamples = rain.Area.RawRainTimeSeries?.GetValidDataSamples(time.AddDays(-1), time) ?? Array.Empty<DataSample<double>>();
                    output.WriteLine($"{indent}rain of {rain.Area.Name} ({rain.Period}): {PlatformHost.Format(rainSamples.Sum(s => s.Value))} over the day");
                    break;
                case ChartLineAnnotation line:
                    // The value is always printed; label, color and a non-solid dash style are
                    // appended only when present.
                    output.WriteLine($"{indent}line {PlatformHost.Format(line.Value)}{(string.IsNullOrEmpty(line.Label) ? string.Empty : " " + line.Label)}{(line.Color is null ? string.Empty : " " + line.Color)}{(line.DashStyle == DashStyle.Solid ? string.Empty : " " + line.DashStyle)}");
                    break;
                case ChartRangeAnnotation range:
                    output.WriteLine($"{indent}range {PlatformHost.Format(range.Minimum)}..{PlatformHost.Format(range.Maximum)}{(range.WithLines ? " with lines" : string.Empty)}{(string.IsNullOrEmpty(range.Label) ? string.Empty : " " + range.Label)} {range.Color}");
                    break;
            }
        }
    }

    [Command("sync", "sync ENTITY FILE                         synchronises the assets of a synchronisation entity with an input file", 2)]
    private static async Task SyncCommand(PlatformHost host, string[] args, TextWriter output)
    {
        // The whole input file is read into memory before synchronisation starts.
        foreach (var line in await SynchronizeAsync(host, args[0], File.ReadAllBytes(args[1])))
        {
            output.WriteLine(line);
        }
    }

    /// <summary>Runs the entity's synchronisation on the content, applies the updated entities and reports them.</summary>
    public static async Task<List<string>> SynchronizeAsync(PlatformHost host, string name, byte[] content)
    {
        // A name that finds nothing, or an entity without asset synchronisation, throws the same
        // error.
        var entity = host.Store.Find(name) as IAssetSynchronizationEntity ?? throw new InvalidOperationException($"'{name}' is not an asset synchronisation entity.");
        var lines = new List<string>();
        AssetProviderSynchronizationResult result;
        try
        {
            // A FormatException from the synchronisation is reported as "refused" and nothing is
            // applied; any other exception leaves the method.
            result = await entity.SynchronizeAsync(new AssetConnectorContext { AssetConnectorFileContent = content });
        }
        catch (FormatException e)
        {
            lines.Add($"refused: {e.Message}");
            return lines;
        }

        // Only added series are reported; they are listed here but not added to the store.
        foreach (var added in result.AddedEntities.OfType<ScalarTimeSeries>())
        {
            lines.Add($"added series \"{added.Name}\" of {(added.Parent as IEntityBase)?.Name} ({added.Quantity?.ToString() ?? "no quantity"}, {added.Source?.GetType().Name})");
        }

        foreach (var updated in result.UpdatedEntities.OfType<InfluxEntity>())
        {
            // Each updated entity is matched by Id to the store's entity, and First throws when
            // none matches. Only the attached properties are copied onto the store's entity
            // through SetAttachedProperty.
            var original = host.Store.Entities.OfType<InfluxEntity>().First(e => e.Id == updated.Id);
            foreach (var property in updated.AttachedProperties.Values)
            {
                original.SetAttachedProperty(property);
            }

            lines.Add($"updated {updated.Name}");
        }

        return lines;
    }

    [Command("series", "series ENTITY NAME FROM TO               saves the entity, then reads its series NAME (attached tag or property path)", 4)]
    private static Task SeriesCommand(PlatformHost host, string[] args, TextWriter output)
    {
        // ToList forces the lazy Save to run, and its lines are discarded. Series that the save
        // attaches can then be found by name below.
        Save(host, args[0]).ToList();
        var entity = host.Store.Find(args[0]);
        // When no name matches, FirstOrDefault returns a default tuple whose Series is null, and
        // that raises the error.
        var series = SeriesOf(entity).FirstOrDefault(s => s.Name == args[1]).Series ?? throw new InvalidOperationException($"{args[0]} has no series '{args[1]}'.");
        output.WriteLine($"{entity.Name}.{args[1]} \"{series.Name}\"{(series.ComputeMethod is null ? string.Empty : " computed by " + series.ComputeMethod.GetType().Name)}");
        WriteResult(series.GetDataSamples(ConfigurationLoader.ParseTime(args[2]), ConfigurationLoader.ParseTime(args[3])), output);
        return Task.CompletedTask;
    }

    /// <summary>The entity's series: its series properties (one level of objects down) and its attached series.</summary>
    private static IEnumerable<(string Name, ScalarTimeSeries Series)> SeriesOf(InfluxEntity entity)
    {
        // Values are read through ValueOf, so a getter that throws yields null and the property is
        // skipped.
        foreach (var property in entity.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
        {
            var value = ValueOf(property, entity);
            if (value is ScalarTimeSeries series)
            {
                yield return (property.Name, series);
            }
            else if (value is not null && property.PropertyType.Namespace?.StartsWith("FendaVia.Influx.Entities", StringComparison.Ordinal) == true && value is not IEntityBase)
            {
                // Non-entity objects whose type is in the FendaVia.Influx.Entities namespace are
                // searched one level down. Each non-indexed property typed exactly
                // ScalarTimeSeries is reported as "Property.Inner".
                foreach (var inner in property.PropertyType.GetProperties().Where(p => p.PropertyType == typeof(ScalarTimeSeries) && p.GetIndexParameters().Length == 0))
                {
                    if (inner.GetValue(value) is ScalarTimeSeries nested)
                    {
                        yield return ($"{property.Name}.{inner.Name}", nested);
                    }
                }
            }
        }

        // Attached series follow the property series and are named by their tag.
        foreach (var (tag, series) in entity.AttachedSeries)
        {
            yield return (tag, series);
        }
    }
}
