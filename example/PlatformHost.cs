using System.Globalization;
using System.Reflection;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Influx;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;

namespace Monitoring.Host;

/// <summary>
/// Does the host's part: holds the configuration and the platform's services, finds the modules of the
/// FendaVia.Influx.Monitoring assembly, orders them by their dependencies and runs their lifecycle.
/// </summary>
public sealed class PlatformHost
{
    private PlatformHost(EntityStore store)
    {
        this.Store = store;
        this.Services.Register<IExecutionEntityStore>(store);
        this.Services.Register<IHierarchyService>(new HierarchyService(store));
        this.Indicators = new IndicatorManager(this.Services);
        this.Services.Register<IIndicatorManager>(this.Indicators);
        this.Services.Register<IScalarIndicatorComputer>(new ScalarIndicatorComputer());
        this.Services.Register<IInstantIndicatorComputer>(new InstantIndicatorComputer());
    }

    public EntityStore Store { get; }

    public PlatformServiceProvider Services { get; } = new();

    public IndicatorManager Indicators { get; }

    /// <summary>The modules in load order, each with what it registered.</summary>
    public List<ModuleRecord> Modules { get; } = new();

    public static PlatformHost Start(string configurationJson)
    {
        var host = new PlatformHost(ConfigurationLoader.Load(configurationJson));
        host.Run();
        return host;
    }

    /// <summary>The module classes of the monitoring assembly, each after the modules it depends on.</summary>
    public static IReadOnlyList<Type> DiscoverModules()
    {
        var types = typeof(FendaVia.Influx.Monitoring.StandardIndicators.AreaIndicators).Assembly.GetTypes()
            .Where(t => typeof(InfluxModule).IsAssignableFrom(t) && !t.IsAbstract)
            .OrderBy(t => t.FullName, StringComparer.Ordinal)
            .ToList();
        var ordered = new List<Type>();
        void Visit(Type type, HashSet<Type> path)
        {
            if (ordered.Contains(type) || !types.Contains(type))
            {
                return;
            }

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
            this.Modules.Add(new ModuleRecord((InfluxModule)Activator.CreateInstance(type)));
        }

        // The configuration application.
        foreach (var record in this.Modules)
        {
            record.Module.Initialize(record.Initialization);
        }

        // The execution application.
        var execution = new ExecutionApplicationModuleContext(this.Services);
        foreach (var record in this.Modules)
        {
            ModuleRegistrationMediator.CollectClientModuleNames(record.ClientModuleNames, () => record.Module.Setup(new ExecutionApplicationModuleSetup()));
        }

        foreach (var record in this.Modules)
        {
            int before = this.Indicators.Indicators.Count;
            record.Module.Starting(execution);
            record.Indicators.AddRange(this.Indicators.Indicators.Skip(before));
        }

        foreach (var record in this.Modules)
        {
            record.Module.Started(execution);
        }
    }

    /// <summary>Ends the modules as the platform does when it stops.</summary>
    public void Close()
    {
        var closing = new ExecutionApplicationModuleContext(this.Services);
        foreach (var record in this.Modules)
        {
            record.Module.Closing(closing);
        }
    }

    public static string Format(double? value) => value.HasValue ? value.Value.ToString("0.###", CultureInfo.InvariantCulture) : "-";

    /// <summary>A module and what it registered.</summary>
    public sealed class ModuleRecord
    {
        public ModuleRecord(InfluxModule module) => this.Module = module;

        public InfluxModule Module { get; }

        public RuntimeInitializationContext Initialization { get; } = new();

        public List<Indicator> Indicators { get; } = new();

        public List<string> ClientModuleNames { get; } = new();
    }
}
