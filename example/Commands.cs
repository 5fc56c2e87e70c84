/*
 * Dispatches a command name to a static method of Commands marked with CommandAttribute, found by
 * reflection across every part of the class. The file also implements the module, indicator and
 * publication listings. RunAsync looks the command up by exact name, checks its minimum argument
 * count and invokes it with the host, its arguments and the output writer. The indicator and
 * publication commands parse two times and compute through host.Indicators, printing each result
 * through WriteResult.
 */
using FendaVia.Em2s.ServiceModel.Publication.Fluent;
using FendaVia.Influx.Client;
using FendaVia.Influx.PublicationService;

namespace Monitoring.Host;

/// <summary>Marks a host command: a static method (PlatformHost, string[] args, TextWriter output) returning a Task.</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class CommandAttribute : Attribute
{
    /// <summary>
    /// MinimumArguments counts only the arguments after the command name. When fewer are given,
    /// RunAsync prints the usage instead of running the command.
    /// </summary>
    public CommandAttribute(string name, string usage, int minimumArguments = 0)
    {
        this.Name = name;
        this.Usage = usage;
        this.MinimumArguments = minimumArguments;
    }

    public string Name { get; }

    public string Usage { get; }

    public int MinimumArguments { get; }
}

/// <summary>
/// The host's commands: each runs one kind of job the modules registered and prints its result. Each command is a
/// method marked with <see cref="CommandAttribute"/>, in this file or in another part of this class.
/// </summary>
public static partial class Commands
{
    /// <summary>
    /// This is recomputed by reflection on each access, and methods without the attribute drop out.
    /// Ordinal ordering by name fixes the order of the usage listing and decides which method
    /// FirstOrDefault finds if two share a name.
    /// </summary>
    private static IEnumerable<(CommandAttribute Command, System.Reflection.MethodInfo Method)> All
        => typeof(Commands).GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
            .Select(m => (Command: m.GetCustomAttributes(typeof(CommandAttribute), false).OfType<CommandAttribute>().FirstOrDefault(), Method: m))
            .Where(c => c.Command is not null)
            .OrderBy(c => c.Command.Name, StringComparer.Ordinal);

    /// <summary>
    /// Each command's usage text follows on its own indented line, in name order.
    /// </summary>
    public static string Usage => "usage: Host CONFIG.json COMMAND [ARGS]" + string.Concat(All.Select(c => Environment.NewLine + "  " + c.Command.Usage));

    public static async Task<int> RunAsync(PlatformHost host, string command, string[] args, TextWriter output)
    {
        var found = All.FirstOrDefault(c => c.Command.Name == command);
        // An unknown name or too few arguments prints the usage and returns 2. A command that ran
        // to completion returns 0.
        if (found.Command is null || args.Length < found.Command.MinimumArguments)
        {
            output.WriteLine(Usage);
            return 2;
        }

        // A marked method must take exactly (PlatformHost, string[], TextWriter) and return a
        // Task, or the invoke or the cast fails. An exception thrown synchronously, such as a
        // parse failure in IndicatorsCommand, arrives wrapped in TargetInvocationException.
        await (Task)found.Method.Invoke(null, new object[] { host, args, output });
        return 0;
    }

    [Command("modules", "modules                                  modules and what each registered")]
    private static Task ModulesCommand(PlatformHost host, string[] args, TextWriter output)
    {
        Modules(host, output);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The optional entity and indicator arguments become null when absent, and IndicatorsAsync
    /// treats null as no filter.
    /// </summary>
    [Command("indicators", "indicators FROM TO [ENTITY] [INDICATOR]  computes each registered indicator for each entity of its type", 2)]
    private static Task IndicatorsCommand(PlatformHost host, string[] args, TextWriter output)
        => IndicatorsAsync(host, ConfigurationLoader.ParseTime(args[0]), ConfigurationLoader.ParseTime(args[1]), args.ElementAtOrDefault(2), args.ElementAtOrDefault(3), output);

    [Command("publication", "publication FROM TO                      evaluates each published property of each published entity", 2)]
    private static Task PublicationCommand(PlatformHost host, string[] args, TextWriter output)
        => PublicationAsync(host, ConfigurationLoader.ParseTime(args[0]), ConfigurationLoader.ParseTime(args[1]), output);

    public static void Modules(PlatformHost host, TextWriter output)
    {
        foreach (var record in host.Modules)
        {
            output.WriteLine(record.Module.GetType().Name);
            foreach (var indicator in record.Indicators)
            {
                output.WriteLine($"  indicator {indicator.EntityType.Name}.{indicator.Name} ({indicator.GetType().Name}, {(string)indicator.Description})");
            }

            record.Registrations.ForEach(r => output.WriteLine("  " + r));
            // Auto-configurators come from both the feature options and the configuration setup.
            // Form and tree builders are listed together as configurator builders.
            var options = record.Initialization.Features.ConfiguratorOptions;
            options.AutoConfigurators.Concat(record.ConfigurationSetup.AutoConfigurators).ToList().ForEach(a => output.WriteLine($"  auto-configurator {a.Name}"));
            record.ConfigurationSetup.Validators.ForEach(v => output.WriteLine($"  validator {v.Name}"));
            options.FormBuilders.Concat(options.TreeBuilders).ToList().ForEach(b => output.WriteLine($"  configurator builder {b.Name}"));
            foreach (var configurator in record.Initialization.Features.PublicationOptions.Configurators)
            {
                output.WriteLine($"  publication {configurator.Name}");
            }

            foreach (var name in record.ClientModuleNames)
            {
                output.WriteLine($"  client module {name}");
            }
        }
    }

    public static async Task IndicatorsAsync(PlatformHost host, DateTime from, DateTime to, string entityName, string indicatorName, TextWriter output)
    {
        // A null entity name keeps every entity. The indicator name, null included, is passed on
        // to host.Indicators.For to choose the indicators.
        foreach (var entity in host.Store.Entities.OfType<InfluxEntity>().Where(e => entityName is null || e.Name == entityName))
        {
            foreach (var indicator in host.Indicators.For(entity, indicatorName))
            {
                output.WriteLine($"{entity.Name} {indicator.Name} ({indicator.GetType().Name})");
                // Failures are caught per indicator and printed as an error line, so the remaining
                // indicators and entities still run.
                try
                {
                    WriteResult(await host.Indicators.ComputeAsync(indicator, entity, from, to), output);
                }
                catch (Exception e)
                {
                    output.WriteLine($"  error: {e.GetType().Name}: {e.Message}");
                }
            }
        }
    }

    public static async Task PublicationAsync(PlatformHost host, DateTime from, DateTime to, TextWriter output)
    {
        var webService = new PublicationWebServiceBuilder { Services = host.Services };
        // Each registered configurator type is created with its parameterless constructor and adds
        // its published types to one shared builder.
        foreach (var type in host.Modules.SelectMany(m => m.Initialization.Features.PublicationOptions.Configurators))
        {
            ((IPublicationWebServiceConfigurator)Activator.CreateInstance(type)).Configure(webService);
        }

        foreach (var published in webService.Types)
        {
            output.WriteLine(published.Name);
            // Only store entities that are instances of the published entity type and are also
            // InfluxEntity are evaluated.
            foreach (var entity in host.Store.Entities.Where(published.EntityType.IsInstanceOfType).OfType<InfluxEntity>())
            {
                foreach (var property in published.Properties)
                {
                    output.WriteLine($"  {entity.Name}.{property.Name}");
                    // A property backed by an indicator is computed like the indicators command,
                    // using the indicator name the property gives for this entity. Otherwise the
                    // samples of its time series over the range are printed, and a property
                    // without a series prints "(none)".
                    if (property.Indicator is not null)
                    {
                        var name = property.Indicator(entity);
                        foreach (var indicator in host.Indicators.For(entity, name))
                        {
                            try
                            {
                                WriteResult(await host.Indicators.ComputeAsync(indicator, entity, from, to), output);
                            }
                            catch (Exception e)
                            {
                                output.WriteLine($"  error: {e.GetType().Name}: {e.Message}");
                            }
                        }
                    }
                    else
                    {
                        WriteResult(property.TimeSeries(entity)?.GetDataSamples(from, to), output);
                    }
                }
            }
        }
    }

    internal static void WriteResult(object result, TextWriter output)
    {
        // Case order matters here. Data samples and named values get one indented line each, and
        // null prints "(none)". Anything else uses ToString, with each following line indented to
        // match.
        switch (result)
        {
            case IEnumerable<DataSample<double>> samples:
                foreach (var sample in samples)
                {
                    output.WriteLine($"  {sample.Time:yyyy-MM-ddTHH:mm:ssZ} {(sample.IsMissing ? "missing" : PlatformHost.Format(sample.Value))}");
                }

                break;
            case IEnumerable<DoubleNamedValue> values:
                foreach (var value in values)
                {
                    output.WriteLine($"  {value}");
                }

                break;
            case null:
                output.WriteLine("  (none)");
                break;
            default:
                output.WriteLine("  " + result.ToString().Replace(Environment.NewLine, Environment.NewLine + "  "));
                break;
        }
    }
}
