/*
 * Builds a service provider around an entity store loaded from configuration JSON, then drives
 * each discovered module through the configuration and execution lifecycles in dependency order.
 * Each lifecycle stage runs over all modules before the next stage starts. Track and the indicator
 * counts credit each module with what it adds to the shared registries. AutoConfigure completes
 * the configuration between the two applications.
 */
using System.Globalization;
using System.Reflection;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Influx;
using FendaVia.Influx.Client;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Events;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.SewageDischarge.Entities;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Monitoring.Host;

/// <summary>
/// Does the host's part: holds the configuration and the platform's services, finds the modules of the
/// FendaVia.Influx.Monitoring assembly, orders them by their dependencies and runs their lifecycle.
/// </summary>
public sealed class PlatformHost
{
    /// <summary>
    /// Property initializers run before this body, so Services, Composer, TaskRegistrations,
    /// Tracker, Client and Events already exist when they are registered here.
    /// </summary>
    private PlatformHost(EntityStore store)
    {
        this.Store = store;
        store.Services = this.Services;
        this.Services.Register<IExecutionEntityStore>(store);
        this.Services.Register<IEntityStore>(store);
        this.Services.Register<IHierarchyService>(new HierarchyService(store));
        this.Services.Register<IInfluxSettingsService>(new InfluxSettingsService(store));
        this.Services.Register<IConfigurationComposer>(this.Composer);
        this.Services.Register<ITaskRegistrationService>(this.TaskRegistrations);
        this.Services.Register<ITimeSeriesTrackerManager>(this.Tracker);
        this.Services.Register<IClientService>(this.Client);
        this.Services.Register<IEventManagerConfiguration>(this.Events);
        // The indicator manager gets the provider before the registrations below are added to it.
        this.Indicators = new IndicatorManager(this.Services);
        this.Services.Register<IIndicatorManager>(this.Indicators);
        this.Services.Register<IScalarIndicatorComputer>(new ScalarIndicatorComputer());
        this.Services.Register<IInstantIndicatorComputer>(new InstantIndicatorComputer());
        this.Services.Register<ITimeService>(new TimeService());
        this.Services.Register<ILogger<AreaSpilloverModel>>(NullLogger<AreaSpilloverModel>.Instance);
        store.Services = this.Services;
        this.Services.Register<FendaVia.Em2s.Metadata.IModelMetadata>(new FendaVia.Em2s.Metadata.ModelMetadata());
        this.Services.Register<ITimeSeriesDataContainerManager>(new TimeSeriesDataContainerManager());
        this.Services.Register<IDataSamplesCommentManager>(new DataSamplesCommentManager());
        this.Services.Register<global::Influx.AspNetCore.IAsyncFileProcessor>(new global::Influx.AspNetCore.AsyncFileProcessor());
    }

    public EntityStore Store { get; }

    public PlatformServiceProvider Services { get; } = new();

    public IndicatorManager Indicators { get; }

    public ConfigurationComposer Composer { get; } = new();

    public TaskRegistrationService TaskRegistrations { get; } = new();

    public TimeSeriesTrackerManager Tracker { get; } = new();

    public ClientService Client { get; } = new();

    public EventManagerConfiguration Events { get; } = new();

    /// <summary>What each auto-configurator added and updated when the configuration was applied.</summary>
    public List<(ModuleRecord Module, Type AutoConfigurator, AutoConfigurationVersionContext Version)> Applied { get; } = new();

    /// <summary>The modules in load order, each with what it registered.</summary>
    public List<ModuleRecord> Modules { get; } = new();

    /// <summary>
    /// Loads the store, registers the services and runs the whole module lifecycle, so the returned
    /// host already has its modules started.
    /// </summary>
    public static PlatformHost Start(string configurationJson)
    {
        var host = new PlatformHost(ConfigurationLoader.Load(configurationJson));
        host.Run();
        return host;
    }

    /// <summary>The module classes of the monitoring assembly, each after the modules it depends on.</summary>
    public static IReadOnlyList<Type> DiscoverModules()
    {
        // Only concrete InfluxModule types count; sorting them by full name with an ordinal
        // comparison keeps the load order of independent modules the same on every run.
        var types = typeof(FendaVia.Influx.Monitoring.StandardIndicators.AreaIndicators).Assembly.GetTypes()
            .Where(t => typeof(InfluxModule).IsAssignableFrom(t) && !t.IsAbstract)
            .OrderBy(t => t.FullName, StringComparer.Ordinal)
            .ToList();
        var ordered = new List<Type>();
        // Depth-first visit that orders a type's dependencies before the type and skips a
        // dependency that is not a discovered type: if A depends on B, visiting A gives [B, A].
        void Visit(Type type, HashSet<Type> path)
        {
            if (ordered.Contains(type) || !types.Contains(type))
            {
                return;
            }

            // The path holds the types entered from the current root. Each type is ordered before
            // its visit returns, so only a type still being visited can be met again here, which
            // means a cycle.
            if (!path.Add(type))
            {
                throw new InvalidOperationException($"Module dependency cycle at {type.Name}.");
            }

            foreach (var dependency in type.GetCustomAttributes<ModuleDependencyAttribute>())
            {
                Visit(dependency.Dependency, path);
            }

            ordered.Add(type);
        }

        types.ForEach(t => Visit(t, new HashSet<Type>()));
        return ordered;
    }

    private void Run()
    {
        foreach (var type in DiscoverModules())
        {
            // Modules are created with their parameterless constructor, in dependency order.
            this.Modules.Add(new ModuleRecord((InfluxModule)Activator.CreateInstance(type)));
        }

        // The configuration application.
        var application = new ConfigurationApplication(this.Services);
        application.CreateSingletonEntityIfNeeded<GuiSettings>();
        // Each module is initialized and set up right after its dependencies.
        foreach (var record in this.Modules)
        {
            record.Module.Initialize(record.Initialization);
            record.Module.Setup(record.ConfigurationSetup);
        }

        // Every module finishes its setup before any is told the configuration application is
        // ready, and what each registers here is recorded against it.
        foreach (var record in this.Modules)
        {
            this.Track(record, () => record.Module.ConfigurationApplicationReady(new ConfigurationApplicationStartedContext(application)));
        }

        foreach (var record in this.Modules)
        {
            record.Module.Started(new ConfigurationApplicationModuleStartedContext(application));
        }

        // The configuration is applied: the auto-configurators complete it.
        this.Applied.AddRange(this.AutoConfigure());

        // Host steps marked for the apply stage run after auto-configuration, ordered by type and
        // method name.
        HostSteps.Run(this, "apply");

        // The execution application.
        foreach (var record in this.Modules)
        {
            // Each module's execution setup runs through the mediator together with the record's
            // list of client module names.
            ModuleRegistrationMediator.CollectClientModuleNames(record.ClientModuleNames, () => record.Module.Setup(record.ExecutionSetup));
            foreach (var (service, implementation) in record.ExecutionSetup.EntityStoreServices)
            {
                // Takes the Register overload whose first parameter is generic and registers a
                // function from Factory, so the implementation is built by Create, with its
                // constructor parameters resolved from the services, when that function is called.
                var register = typeof(PlatformServiceProvider).GetMethods().Single(m => m.Name == nameof(PlatformServiceProvider.Register) && m.GetParameters()[0].ParameterType.IsGenericType);
                var factory = typeof(PlatformHost).GetMethod(nameof(this.Factory), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(service).Invoke(this, new object[] { implementation });
                register.MakeGenericMethod(service).Invoke(this.Services, new[] { factory });
            }
        }

        var mvc = new ServiceCollection().AddControllers();
        foreach (var record in this.Modules)
        {
            record.Module.ConfigureMvc(mvc);
        }

        var execution = new ExecutionApplicationModuleContext(this.Services);
        foreach (var record in this.Modules)
        {
            // Indicators added during a module's Starting are credited to it: with 5 before and 8
            // after, the last 3 go to its record, which assumes the manager only appends.
            int before = this.Indicators.Indicators.Count;
            this.Track(record, () => record.Module.Starting(execution));
            record.Indicators.AddRange(this.Indicators.Indicators.Skip(before));
        }

        foreach (var record in this.Modules)
        {
            this.Track(record, () => record.Module.Started(execution));
        }
    }

    /// <summary>Runs a module's lifecycle step and notes what it registered with the shared services.</summary>
    private void Track(ModuleRecord record, Action step)
    {
        // The registry sizes are noted before the step, and the entries appended after them are
        // described and credited to the module, so this assumes the registries only grow.
        int composers = this.Client.Composers.Count, events = this.Events.Factories.Count, tasks = this.TaskRegistrations.Tasks.Count;
        int saves = this.Composer.Composers.Count, settings = this.Composer.AttachedSettings.Count;
        step();
        record.Registrations.AddRange(this.Client.Composers.Skip(composers).Select(c => $"client composer {c.Composer.GetType().FullName} for {c.EntityType.Name}"));
        record.Registrations.AddRange(this.Events.Factories.Skip(events).Select(f => $"event factory {f.GetType().Name}"));
        record.Registrations.AddRange(this.TaskRegistrations.Tasks.Skip(tasks).Select(t => $"task {t.Name} ({t.Task.GetType().Name})"));
        record.Registrations.AddRange(this.Composer.Composers.Skip(saves).Select(c => $"OnSave composer for {c.EntityType.Name}"));
        record.Registrations.AddRange(this.Composer.AttachedSettings.Skip(settings).Select(a => $"attached setting {a.SourceType.Name} on {a.EntityType.Name}"));
    }

    /// <summary>
    /// Runs the registered auto-configurators on the configuration, each with its own record of what it did, pass after
    /// pass while one adds entities (one may create what another needs). One that fails is recorded and leaves the
    /// others to run.
    /// </summary>
    public List<(ModuleRecord Module, Type AutoConfigurator, AutoConfigurationVersionContext Version)> AutoConfigure()
    {
        // One run per auto-configurator type of each module, taken from its setup and its feature
        // options without duplicates within that module, each with its own version context on the
        // store.
        var runs = this.Modules.SelectMany(m => m.ConfigurationSetup.AutoConfigurators.Concat(m.Initialization.Features.ConfiguratorOptions.AutoConfigurators).Distinct()
            .Select(type => (Module: m, AutoConfigurator: type, Version: new AutoConfigurationVersionContext(this.Store)))).ToList();
        // At most three passes. The starting value of -1 forces the first pass, and a later pass
        // runs only if the previous one raised the total of added entities: totals 0, then 2, then
        // 2 stop after the second pass.
        for (int pass = 0, added = -1; pass < 3 && added != runs.Sum(r => r.Version.Added.Count); pass++)
        {
            added = runs.Sum(r => r.Version.Added.Count);
            foreach (var (_, type, version) in runs)
            {
                try
                {
                    ((IConfigurationVersionAutoConfigurator)this.Create(type)).Configure(version);
                }
                catch (Exception e)
                {
                    // A new instance is created on every pass, and TryAdd keeps the first failure
                    // of a type, so a later pass does not replace it.
                    version.Failures.TryAdd(type, e);
                }
            }
        }

        return runs;
    }

    /// <summary>Creates an object of the type, its constructor's parameters resolved from the services.</summary>
    public object Create(Type type)
    {
        // Uses the constructor with the fewest parameters, non-public ones included, and resolves
        // each parameter by calling GetService with that parameter's type.
        var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).OrderBy(c => c.GetParameters().Length).First();
        var resolve = typeof(PlatformServiceProvider).GetMethod(nameof(PlatformServiceProvider.GetService));
        return constructor.Invoke(constructor.GetParameters().Select(p => resolve.MakeGenericMethod(p.ParameterType).Invoke(this.Services, null)).ToArray());
    }

    private Func<T> Factory<T>(Type implementation) => () => (T)this.Create(implementation);

    /// <summary>Ends the modules as the platform does when it stops.</summary>
    public void Close()
    {
        // The tracker is disposed before the modules receive Closing, and the modules close in
        // load order.
        this.Tracker.Dispose();
        var closing = new ExecutionApplicationModuleContext(this.Services);
        foreach (var record in this.Modules)
        {
            record.Module.Closing(closing);
        }
    }

    /// <summary>
    /// Up to three decimals in invariant culture: 1.23456 gives 1.235, 3.0 gives 3, and null gives
    /// a dash.
    /// </summary>
    public static string Format(double? value) => value.HasValue ? value.Value.ToString("0.###", CultureInfo.InvariantCulture) : "-";

    /// <summary>A module and what it registered.</summary>
    public sealed class ModuleRecord
    {
        public ModuleRecord(InfluxModule module) => this.Module = module;

        public InfluxModule Module { get; }

        /// <summary>
        /// Each module keeps its own contexts here, and Run passes them to its lifecycle calls.
        /// </summary>
        public RuntimeInitializationContext Initialization { get; } = new();

        public ConfigurationApplicationModuleSetup ConfigurationSetup { get; } = new();

        public ExecutionApplicationModuleSetup ExecutionSetup { get; } = new();

        public List<Indicator> Indicators { get; } = new();

        /// <summary>Other registrations: composers, event factories, tasks, attached settings.</summary>
        public List<string> Registrations { get; } = new();

        public List<string> ClientModuleNames { get; } = new();
    }
}
