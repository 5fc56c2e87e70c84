// Stand-in for the platform (FendaVia.Em2s.Execution, FendaVia.Em2s.Runtime): the contexts the host hands to the
// modules' lifecycle methods.
using FendaVia.Influx.Execution;

namespace FendaVia.Em2s.Execution
{
    /// <summary>A lifecycle context that resolves services.</summary>
    public abstract partial class ModuleContext
    {
        protected ModuleContext(IServiceProvider services) => this.Services = services;

        public IServiceProvider Services { get; }

        public T GetService<T>() => this.Services.GetService<T>();

        public IExecutionEntityStore EntityStore => this.Services.GetService<IExecutionEntityStore>();
    }

    public partial interface IExecutionApplicationModuleStartingContext
    {
        T GetService<T>();

        IExecutionEntityStore EntityStore { get; }
    }

    public partial interface IExecutionApplicationModuleStartedContext
    {
        T GetService<T>();

        IExecutionEntityStore EntityStore { get; }
    }

    public partial interface IExecutionApplicationModuleClosingContext
    {
        T GetService<T>();
    }

    /// <summary>The execution application's contexts (starting, started, closing).</summary>
    public partial class ExecutionApplicationModuleContext : ModuleContext, IExecutionApplicationModuleStartingContext, IExecutionApplicationModuleStartedContext, IExecutionApplicationModuleClosingContext
    {
        public ExecutionApplicationModuleContext(IServiceProvider services)
            : base(services)
        {
        }
    }
}

namespace FendaVia.Em2s.Execution
{
    using FendaVia.Em2s.Configuration;

    /// <summary>What a module registers while the configuration application is set up.</summary>
    public partial class ConfigurationApplicationModuleSetup
    {
        public List<Type> AutoConfigurators { get; } = new();

        public List<Type> Validators { get; } = new();

        public void RegisterAutoConfigurator<T>() where T : IConfigurationVersionAutoConfigurator => this.AutoConfigurators.Add(typeof(T));

        public void RegisterConfigurationVersionValidator<T>() => this.Validators.Add(typeof(T));
    }

    /// <summary>What a module registers while the execution application is set up.</summary>
    public partial class ExecutionApplicationModuleSetup
    {
        /// <summary>Services of the entity store: (service type, implementation type).</summary>
        public List<(Type Service, Type Implementation)> EntityStoreServices { get; } = new();

        public void RegisterEntityStoreService<TService, TImplementation>() where TImplementation : TService => this.EntityStoreServices.Add((typeof(TService), typeof(TImplementation)));
    }

    /// <summary>The configuration application as the modules see it.</summary>
    public partial class ConfigurationApplication
    {
        public ConfigurationApplication(IServiceProvider services) => this.Services = services;

        public IServiceProvider Services { get; }

        public T GetService<T>() => this.Services.GetService<T>();

        /// <summary>Adds a singleton entity of the type to the configuration when it has none.</summary>
        public T CreateSingletonEntityIfNeeded<T>() where T : class, new()
        {
            var store = (EntityStore)this.Services.GetService<IExecutionEntityStore>();
            var existing = store.GetSingleton<T>();
            if (existing is not null)
            {
                return existing;
            }

            var created = new T();
            store.Add(created);
            return created;
        }
    }

    /// <summary>The context of OnConfigurationApplicationReady.</summary>
    public partial class ConfigurationApplicationStartedContext
    {
        public ConfigurationApplicationStartedContext(ConfigurationApplication application) => this.Application = application;

        public ConfigurationApplication Application { get; }
    }

    public partial interface IConfigurationApplicationModuleStartedContext
    {
        T GetService<T>();

        ConfigurationApplication Application { get; }
    }

    /// <summary>The context of the configuration application's Started.</summary>
    public partial class ConfigurationApplicationModuleStartedContext : ModuleContext, IConfigurationApplicationModuleStartedContext
    {
        public ConfigurationApplicationModuleStartedContext(ConfigurationApplication application)
            : base(application.Services) => this.Application = application;

        public ConfigurationApplication Application { get; }
    }
}

namespace FendaVia.Em2s.Runtime
{
    /// <summary>The registrations a module makes while it initializes, by feature.</summary>
    public partial class RuntimeFeatures
    {
    }

    public partial class RuntimeInitializationContext
    {
        public RuntimeFeatures Features { get; } = new();
    }
}
