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

    public interface IExecutionApplicationModuleStartingContext
    {
        T GetService<T>();

        IExecutionEntityStore EntityStore { get; }
    }

    public interface IExecutionApplicationModuleStartedContext
    {
        T GetService<T>();

        IExecutionEntityStore EntityStore { get; }
    }

    public interface IExecutionApplicationModuleClosingContext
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
