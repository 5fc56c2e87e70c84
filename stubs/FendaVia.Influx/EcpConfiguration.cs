// Stand-in for the platform (FendaVia.Em2s.Configuration, FendaVia.Em2s.Execution, Lordetro.Em2s.Application.Configurator):
// the configuration members ECPModule calls: the execution setup, the configurator feature, auto-configurators run on a
// configuration version, and the client module names. To be reconciled with the shared configuration stand-in.
using System.Reflection;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Influx.Execution;
using Lordetro.Em2s.Application.Configurator;

namespace FendaVia.Em2s.Execution
{
    /// <summary>What the execution application hands to a module's Setup.</summary>
    public partial class ExecutionApplicationModuleSetup
    {
    }
}

namespace FendaVia.Influx
{
    public abstract partial class InfluxModule
    {
        public virtual void Setup(ExecutionApplicationModuleSetup setup)
        {
        }
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>Completes a configuration version each time it is applied.</summary>
    public interface IConfigurationVersionAutoConfigurator
    {
        void Configure(IAutoConfigurationVersionContext context);
    }

    /// <summary>The configuration version an auto-configurator works on.</summary>
    public interface IAutoConfigurationVersionContext
    {
        IEnumerable<object> Entities { get; }

        void AddEntity(object entity);
    }

    /// <summary>The stand-in version: the entity store; what is added goes into it and is listed in <see cref="Added"/>.</summary>
    public partial class AutoConfigurationVersionContext : IAutoConfigurationVersionContext
    {
        private readonly EntityStore store;

        public AutoConfigurationVersionContext(EntityStore store) => this.store = store;

        public IEnumerable<object> Entities => this.store.Entities.ToList();

        public List<object> Added { get; } = new();

        public void AddEntity(object entity)
        {
            this.store.Add(ValidationHelper.IsNotNull(entity, nameof(entity)));
            this.Added.Add(entity);
        }
    }
}

namespace Lordetro.Em2s.Application.Configurator
{
    /// <summary>What a module registers for the configurator.</summary>
    public partial class ConfiguratorOptions
    {
        public List<Assembly> EntityAssemblies { get; } = new();

        public List<Type> AutoConfigurators { get; } = new();

        public ConfiguratorOptions RegisterObjectEntitiesFromAssembly(Assembly assembly)
        {
            this.EntityAssemblies.Add(ValidationHelper.IsNotNull(assembly, nameof(assembly)));
            return this;
        }

        public ConfiguratorOptions RegisterAutoConfigurator<T>()
            where T : IConfigurationVersionAutoConfigurator, new()
        {
            this.AutoConfigurators.Add(typeof(T));
            return this;
        }
    }

    public static partial class ConfiguratorFeatureExtensions
    {
        public static FendaVia.Em2s.Runtime.RuntimeFeatures Configurator(this FendaVia.Em2s.Runtime.RuntimeFeatures features, Action<ConfiguratorOptions> configure)
        {
            configure(features.ConfiguratorOptions);
            return features;
        }
    }

    /// <summary>Registrations a module makes outside its options.</summary>
    public static partial class ModuleRegistrationMediator
    {
        private static readonly AsyncLocal<ICollection<string>> ClientModuleNames = new();

        /// <summary>Registers the name under which the client loads the module's part; only while the module is set up.</summary>
        public static void RegisterClientModuleName(string name)
            => (ClientModuleNames.Value ?? throw new InvalidOperationException("A client module name is registered while a module is set up."))
                .Add(ValidationHelper.IsNotNull(name, nameof(name)));

        /// <summary>For the host: runs a module's setup, collecting the client module names it registers.</summary>
        public static void CollectClientModuleNames(ICollection<string> names, Action setup)
        {
            var previous = ClientModuleNames.Value;
            ClientModuleNames.Value = names;
            try
            {
                setup();
            }
            finally
            {
                ClientModuleNames.Value = previous;
            }
        }
    }
}

namespace FendaVia.Em2s.Runtime
{
    public partial class RuntimeFeatures
    {
        public ConfiguratorOptions ConfiguratorOptions { get; } = new();
    }
}
