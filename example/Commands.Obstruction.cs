/*
 * Replays incoming data, applies user options to task runs, deletes entities, and creates missing
 * singletons. arrive writes each series' own samples at or after FROM back into it, runs tasks
 * through RunTasks, and can then chain another command. WithUserOptions uses reflection to turn
 * "--NAME VALUE" pairs into a task's user-run parameters; RunTasks applies it only to registered
 * tasks. An "apply" host step adds an instance of each registered singleton type that the store
 * lacks.
 */
using System.Collections;
using System.Reflection;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities.Models;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Execution.TasksManagement;

namespace Monitoring.Host;

/// <summary>Runs of tasks on data that arrives, user runs of tasks, and deletion of entities.</summary>
public static partial class Commands
{
    [Command("arrive", "arrive FROM [NAME] [then COMMAND ARGS]   the configuration's samples at or after FROM arrive again (the tracker records them), the tasks run, then the command runs on their results", 1)]
    private static async Task ArriveCommand(PlatformHost host, string[] args, TextWriter output)
    {
        int then = Array.IndexOf(args, "then");
        // The name is args[1] unless "then" sits there or there are too few arguments. "arrive T
        // then events A B" runs all tasks, while "arrive T Daily then ..." runs only Daily.
        string name = then == 1 || args.Length < 2 ? null : args[1];
        var from = ConfigurationLoader.ParseTime(args[0]);
        int count = 0;
        foreach (var entity in host.Store.Entities.OfType<InfluxEntity>().ToList())
        {
            // Public instance properties typed ScalarTimeSeries are joined with the attached
            // series, and nulls are dropped. Distinct writes a series that is both a property and
            // attached only once.
            var series = entity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(ScalarTimeSeries) && p.GetIndexParameters().Length == 0)
                .Select(p => p.GetValue(entity) as ScalarTimeSeries)
                .Concat(entity.AttachedSeries.Values)
                .Where(s => s is not null)
                .Distinct();
            foreach (var each in series)
            {
                // ToList copies the samples before Write, so writing back into the same series
                // does not disturb the enumeration.
                var arrived = each.AllSamples.Where(s => s.Time >= from).ToList();
                each.Write(arrived);
                count += arrived.Count;
            }
        }

        output.WriteLine($"arrived {count} samples");

        // Followed by a command, the runs report the series they wrote without their samples.
        RunTasks(host, name).Where(line => then < 0 || !line.StartsWith("    ", StringComparison.Ordinal)).ToList().ForEach(output.WriteLine);
        // Chaining needs "then" after FROM: at index 0 it would have been parsed as FROM.
        if (then > 0)
        {
            await RunAsync(host, args[then + 1], args[(then + 2)..], output);
        }
    }

    [Command("delete", "delete ENTITY                            deletes the entity (its own delete step), then validates the configuration", 1)]
    private static Task DeleteCommand(PlatformHost host, string[] args, TextWriter output)
    {
        var entity = host.Store.Find(args[0]) ?? throw new InvalidOperationException($"Unknown entity '{args[0]}'.");
        var repository = new ConfigurationRepository(host.Store);
        // A Model runs its own delete through the repository; any other entity is deleted
        // directly. Everything the repository records as deleted is then printed, with attached
        // entities shown as owner.tag and the series name.
        if (entity is Model model)
        {
            model.RunDelete(repository);
        }
        else
        {
            repository.Delete(entity);
        }

        foreach (var deleted in repository.Deleted)
        {
            output.WriteLine(deleted is AttachedEntity attached ? $"deleted {attached.OwnerEntity.Name}.{attached.Tag} \"{attached.Series.Name}\"" : $"deleted {deleted.GetType().Name} {Describe(deleted)}");
        }

        // The whole configuration is validated after the deletion, and every line is printed.
        Validate(host).ToList().ForEach(output.WriteLine);
        return Task.CompletedTask;
    }

    /// <summary>The singleton entities the modules registered for the configurator are created when the configuration has none.</summary>
    [HostStep("apply")]
    private static IEnumerable<string> CreateSingletonEntities(PlatformHost host)
    {
        // Distinct creates a type registered by several modules at most once, and IsInstanceOfType
        // counts a subclass instance as present. The step is lazy, so nothing is created unless
        // its lines are enumerated.
        foreach (var type in host.Modules.SelectMany(m => m.Initialization.Features.ConfiguratorOptions.SingletonEntities).Distinct())
        {
            if (!host.Store.Entities.Any(type.IsInstanceOfType))
            {
                // nonPublic: true also allows a non-public parameterless constructor.
                host.Store.Add(Activator.CreateInstance(type, nonPublic: true));
                yield return $"created singleton {type.Name}";
            }
        }
    }

    /// <summary>
    /// Given options (--NAME VALUE) and a task that takes user options, the context of a user run: the task's default
    /// options with the given ones set (times; a list of models keeps the named ones, comma-separated).
    /// </summary>
    private static IInfluxTaskExecutionContext WithUserOptions(IInfluxTaskExecutionContext context, ITask task, string[] options)
    {
        // The context is returned unchanged unless options are given, the task takes user options,
        // and the context is an InfluxTaskExecutionContext.
        if (options is not { Length: > 0 } || task is not ITaskWithUserOptions withOptions || context is not InfluxTaskExecutionContext run)
        {
            return context;
        }

        var parameters = withOptions.GetUserRunDefaultOptions();
        // Options are read in pairs, and a trailing name without a value is ignored. For "--start
        // A --models M1,M2", i takes the values 0 and 2.
        for (int i = 0; i + 1 < options.Length; i += 2)
        {
            // The leading dashes are removed and the property is matched ignoring case. An unknown
            // option throws.
            var property = parameters.GetType().GetProperty(options[i].TrimStart('-'), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                ?? throw new InvalidOperationException($"{parameters.GetType().Name} has no option {options[i]}.");
            // DateTime properties are parsed. List properties keep only the named items: defaults
            // M1, M2 and M3 given "M1,M2" lose M3. Properties of any other type are left as they
            // are.
            if (property.PropertyType == typeof(DateTime))
            {
                property.SetValue(parameters, ConfigurationLoader.ParseTime(options[i + 1]));
            }
            else if (property.GetValue(parameters) is IList list)
            {
                var names = options[i + 1].Split(',');
                // Items are compared by ToString. ToList copies the items to remove first, so the
                // list is not changed while it is being enumerated.
                list.Cast<object>().Where(item => !names.Contains(item.ToString())).ToList().ForEach(list.Remove);
            }
        }

        // The same context object is returned, now carrying the filled-in parameters.
        run.Parameters = parameters;
        return run;
    }
}
