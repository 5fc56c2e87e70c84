/*
 * Console commands that inspect and exercise a PlatformHost's configuration: they list what each
 * module registered for the configurator, replay auto-configuration, validate, save, and run tasks
 * once. Each command writes to the given TextWriter. Validate, Save and RunTasks instead return
 * their lines, so other commands can reuse them, for example through save's "then" chaining.
 * Validate and Save end by running the host steps tagged "validate" and "save" through
 * HostSteps.Run, so lines from those steps follow their own. Save finds new attached series by
 * comparing the store before and after each entity's save. RunTasks captures written samples by
 * subscribing to the static ScalarTimeSeries.SamplesWritten event for the length of each run.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Execution;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;

namespace Monitoring.Host;

/// <summary>The configurator's jobs: registrations, forms and tree, auto-configuration, validation, save, and tasks.</summary>
public static partial class Commands
{
    [Command("configurator", "configurator                             registered objects and settings, forms and configurator tree")]
    private static Task ConfiguratorCommand(PlatformHost host, string[] args, TextWriter output)
    {
        // Every module's builders fill these two shared services before anything about them is
        // printed, so the forms and tree shown are those of all modules together.
        var forms = new FormMetadataService();
        var tree = new ConfigurationTreeService();
        foreach (var record in host.Modules)
        {
            var options = record.Initialization.Features.ConfiguratorOptions;
            output.WriteLine(record.Module.GetType().Name);
            options.EntityAssemblies.ForEach(a => output.WriteLine($"  entities of {a.GetName().Name}"));
            // Generic types are printed without the arity suffix: a type named "Foo`1" with
            // argument Int32 is cut at the backtick and printed as "Foo<Int32>".
            options.Objects.ForEach(o => output.WriteLine($"  object {(o.IsGenericType ? $"{o.Name[..o.Name.IndexOf('`')]}<{string.Join(", ", o.GetGenericArguments().Select(a => a.Name))}>" : o.Name)}"));
            options.AttachedProperties.ForEach(p => output.WriteLine($"  attached property {p.Property.Name} on {p.Entity.Name}"));
            options.SingletonEntities.ForEach(s => output.WriteLine($"  singleton {s.Name}"));
            options.GlobalSettings.ForEach(s => output.WriteLine($"  global setting {s.Setting.Name} ({s.Name})"));
            // Builders are registered as types; host.Create makes each one and casts it to the
            // builder interface, so a registered type that does not implement it throws
            // InvalidCastException.
            foreach (var builder in options.FormBuilders)
            {
                ((IFormMetadataBuilder)host.Create(builder)).Configure(forms);
            }

            foreach (var builder in options.TreeBuilders)
            {
                ((IConfigurationTreeServiceBuilder)host.Create(builder)).Configure(tree);
            }
        }

        host.Composer.AttachedSettings.ForEach(s => output.WriteLine($"attached setting {s.SourceType.Name} on {s.EntityType.Name} ({s.SettingType})"));
        forms.Forms.ForEach(f => output.WriteLine($"form {f}"));
        // The local function recurses with two more spaces per level: roots print with two spaces,
        // their children with four, and so on.
        void Write(ConfigurationTreeNode node, string indent)
        {
            output.WriteLine(indent + node);
            node.Children.ForEach(c => Write(c, indent + "  "));
        }

        output.WriteLine("tree");
        tree.Roots.ForEach(r => Write(r, "  "));
        tree.Hierarchies.ForEach(h => output.WriteLine($"hierarchy {h.Type.Name} > {string.Join(", ", h.Children.Select(c => c.Name))}"));
        return Task.CompletedTask;
    }

    [Command("autoconfigure", "autoconfigure [RUNS]                     what each auto-configurator added and updated when the configuration was applied (run 1), then runs them again up to RUNS times")]
    private static Task AutoConfigureCommand(PlatformHost host, string[] args, TextWriter output)
    {
        // RUNS defaults to 1 and is parsed with the invariant culture, so a non-numeric argument
        // throws FormatException. With 3, run 1 reports host.Applied and runs 2 and 3 each call
        // host.AutoConfigure again. Zero or a negative count prints nothing.
        int runs = args.Length > 0 ? int.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 1;
        for (int run = 1; run <= runs; run++)
        {
            output.WriteLine($"run {run}");
            // Each entry splits into the module record, the auto-configurator type and the version
            // of changes that it produced.
            foreach (var (record, type, version) in run == 1 ? host.Applied : host.AutoConfigure())
            {
                // The summary counts only additions; updates, deletions and failures appear only
                // in the indented lines below it.
                output.WriteLine($"  {record.Module.GetType().Name} {type.Name}: {(version.Added.Count == 0 ? "nothing added" : $"added {version.Added.Count}")}");
                version.Added.ForEach(e => output.WriteLine($"    added {e.GetType().Name} {Describe(e)}"));
                version.Updated.ForEach(e => output.WriteLine($"    updated {e.GetType().Name} {Describe(e)}"));
                version.Deleted.ForEach(e => output.WriteLine($"    deleted {e.GetType().Name} {Describe(e)}"));
                // Failures are enumerated as key/value pairs, and only each value's exception
                // message is printed.
                version.Failures.ToList().ForEach(f => output.WriteLine($"    failed: {f.Value.Message}"));
            }
        }

        return Task.CompletedTask;
    }

    [Command("validate", "validate                                 validates the entities and the configuration version")]
    private static Task ValidateCommand(PlatformHost host, string[] args, TextWriter output)
    {
        foreach (var line in Validate(host))
        {
            output.WriteLine(line);
        }

        return Task.CompletedTask;
    }

    /// <summary>Each entity's validation, each self-validating object's (entities and attached properties), then the validators.</summary>
    public static IEnumerable<string> Validate(PlatformHost host)
    {
        // ToList makes the loop walk a copy, so additions to or removals from the store while
        // validation runs do not affect it.
        foreach (var entity in host.Store.Entities.ToList())
        {
            // A fresh context for each entity keeps errors apart, so each error line is prefixed
            // with the entity it came from.
            var context = new ValidationContext(host.Store);
            (entity as InfluxEntity)?.RunValidation(context);
            // The entity itself plus, for an InfluxEntity, its attached property values; any other
            // entity contributes only itself. Each of these is then validated if it implements
            // IContextualValidatableObject.
            var objects = new[] { entity }.Concat((entity as InfluxEntity)?.AttachedProperties.Values ?? Enumerable.Empty<object>());
            foreach (var validatable in objects.OfType<IContextualValidatableObject>())
            {
                validatable.Validate(context);
            }

            foreach (var error in context.Errors)
            {
                yield return $"{Describe(entity)}: {error}";
            }
        }

        // All configuration-version validators share this one context, and their errors are
        // prefixed with "configuration:".
        var version = new ValidationContext(host.Store);
        foreach (var validator in host.Modules.SelectMany(m => m.ConfigurationSetup.Validators))
        {
            ((IConfigurationVersionValidator)host.Create(validator)).Validate(version);
        }

        foreach (var error in version.Errors)
        {
            yield return $"configuration: {error}";
        }

        // The method is an iterator, so nothing runs until the caller enumerates it; a caller that
        // stops early skips the later validators and host steps.
        foreach (var line in HostSteps.Run(host, "validate"))
        {
            yield return line;
        }
    }

    [Command("save", "save [ENTITY] [then COMMAND ARGS]        saves entities: OnSave composers and the entities' own save, then runs the command on the saved configuration")]
    private static async Task SaveCommand(PlatformHost host, string[] args, TextWriter output)
    {
        // When "then" is the first argument, no entity is named and all entities are saved.
        // Otherwise args[0] names the entity, or the name is null when there are no arguments. For
        // "save Pump then series ...", then is 1, Pump is saved, and series runs with the
        // remaining arguments.
        int then = Array.IndexOf(args, "then");
        foreach (var line in Save(host, then == 0 ? null : args.ElementAtOrDefault(0)))
        {
            output.WriteLine(line);
        }

        if (then >= 0)
        {
            // Everything after the chained command's name is passed as that command's arguments.
            await RunAsync(host, args[then + 1], args[(then + 2)..], output);
        }
    }

    /// <summary>Saves the entities (all, or the one named) and reports the attached series each save created (on the entity or another).</summary>
    public static IEnumerable<string> Save(PlatformHost host, string name)
    {
        // One save context and one repository are shared by the saves of all the selected
        // entities.
        var context = new InfluxEntitySaveChangesContext(host.Store) { Repository = new ConfigurationRepository(host.Store) };
        // A null name saves every InfluxEntity; a name that matches none saves nothing, but the
        // "save" host steps still run.
        foreach (var entity in host.Store.Entities.OfType<InfluxEntity>().Where(e => name is null || e.Name == name).ToList())
        {
            // The snapshot covers the attached series of every entity, taken before this entity's
            // composers and save run. This lets series that the save attaches to other entities be
            // reported too.
            var before = host.Store.Entities.OfType<InfluxEntity>().SelectMany(e => e.AttachedSeries.Values).ToList();
            // Each composer whose EntityType matches runs before the entity's own save, in
            // registration order.
            foreach (var composer in host.Composer.Composers.Where(c => c.EntityType.IsInstanceOfType(entity)))
            {
                composer.Compose(entity, context);
            }

            entity.RunSave(context);
            // Each attached series missing from the snapshot is reported with its owning entity
            // and tag; the check uses the series objects' equality.
            foreach (var (owner, tag, series) in host.Store.Entities.OfType<InfluxEntity>().SelectMany(e => e.AttachedSeries.Select(a => (e, a.Key, a.Value))).Where(a => !before.Contains(a.Value)))
            {
                yield return $"{owner.Name}: {tag} \"{series.Name}\" {series.Quantity}{(series.ComputeMethod is null ? string.Empty : " computed by " + series.ComputeMethod.GetType().Name)}{(series.IsDisabled ? " (disabled)" : string.Empty)}";
            }
        }

        foreach (var line in HostSteps.Run(host, "save"))
        {
            yield return line;
        }
    }

    [Command("tasks", "tasks [NAME] [--OPTION VALUE ...]         runs the registered tasks and the scheduled-task entities once (with options: a user run, e.g. --start FROM --end TO --models M1,M2)")]
    private static Task TasksCommand(PlatformHost host, string[] args, TextWriter output)
    {
        // The name is the first argument only if it comes before any "--" option; the options are
        // everything from the first "--" onward. "tasks Daily --start A --end B" gives the name
        // Daily and four option strings; "tasks --start A" gives a null name, so all tasks run.
        foreach (var line in RunTasks(host, args.TakeWhile(a => !a.StartsWith("--", StringComparison.Ordinal)).FirstOrDefault(), args.SkipWhile(a => !a.StartsWith("--", StringComparison.Ordinal)).ToArray()))
        {
            output.WriteLine(line);
        }

        return Task.CompletedTask;
    }

    /// <summary>Runs each task once on what the tracker recorded (or, given options, as a user run), and reports the series each run wrote.</summary>
    public static List<string> RunTasks(PlatformHost host, string name, string[] options = null)
    {
        // Registered tasks and scheduled-task entities are merged into one list of name/action
        // pairs. Only registered tasks get user options applied; scheduled entities are named
        // through Describe and run with the plain context.
        var tasks = host.TaskRegistrations.Tasks.Select(t => (t.Name, Run: (Action<IInfluxTaskExecutionContext>)(context => t.Task.Execute(WithUserOptions(context, t.Task, options)))))
            .Concat(host.Store.Entities.OfType<IScheduledTask>().Select(t => (Name: Describe(t), Run: (Action<IInfluxTaskExecutionContext>)t.Execute)))
            .Where(t => name is null || t.Name == name)
            .ToList();
        var lines = new List<string>();
        foreach (var (taskName, run) in tasks)
        {
            // A new list for each task, so each run reports only the series written during that
            // run.
            var written = new List<(ScalarTimeSeries Series, int Count)>();
            void Record(ScalarTimeSeries series, IReadOnlyList<DataSample<double>> samples)
            {
                // Other hosts (tests run in parallel) write their own series meanwhile: only this host's are recorded.
                if (series.Parent is null || host.Store.Entities.Contains(series.Parent))
                {
                    // The handler can be called from other threads while the task runs, so the
                    // list is changed only under its lock.
                    lock (written)
                    {
                        written.Add((series, samples.Count));
                    }
                }
            }

            // The handler is attached only for this run. The finally block detaches it even if the
            // task throws, and the exception still leaves RunTasks.
            ScalarTimeSeries.SamplesWritten += Record;
            try
            {
                // Each run gets a new context stamped with the current UTC time.
                run(new InfluxTaskExecutionContext(host.Services, DateTime.UtcNow));
            }
            finally
            {
                ScalarTimeSeries.SamplesWritten -= Record;
            }

            lines.Add($"task {taskName}");
            List<(ScalarTimeSeries Series, int Count)> recorded;
            lock (written)
            {
                // The list is copied under the lock so grouping cannot race with a late handler
                // call.
                recorded = written.ToList();
            }

            // A series written several times appears once with the summed count: writes of 3 and 2
            // samples print "5 samples written". All of the series' samples (AllSamples) are then
            // listed, not only those just written.
            foreach (var group in recorded.GroupBy(w => w.Series))
            {
                var samples = group.Key.AllSamples;
                lines.Add($"  {Describe(group.Key)}: {group.Sum(g => g.Count)} samples written");
                lines.AddRange(samples.Select(s => $"    {s.Time:yyyy-MM-ddTHH:mm:ssZ} {(s.IsMissing ? "missing" : PlatformHost.Format(s.Value))}"));
            }
        }

        return lines;
    }

    /// <summary>
    /// An IEntityBase gives its Name, or its Id when the name is null. A series owned by an
    /// InfluxEntity gives owner.tag, falling back to the series name when it is not among the
    /// owner's attached series. Anything else uses ToString, and null gives null.
    /// </summary>
    private static string Describe(object entity) => entity is IEntityBase named ? named.Name ?? named.Id.ToString()
        : entity is ScalarTimeSeries { Parent: InfluxEntity owner } series ? $"{Describe(owner)}.{owner.AttachedSeries.FirstOrDefault(a => a.Value == series).Key ?? series.Name}" : entity?.ToString();
}
