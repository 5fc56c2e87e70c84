// Stand-in for the platform (FendaVia.Influx): the module base class the host loads and its core module.
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;

namespace FendaVia.Influx
{
    /// <summary>
    /// Base of the platform's modules. The host calls, in order: Initialize, the configuration application's
    /// Setup, ConfigurationApplicationReady and Started; then the execution application's Setup, ConfigureMvc,
    /// Starting and Started; Closing at the end.
    /// </summary>
    public abstract partial class InfluxModule
    {
        public virtual void Starting(IExecutionApplicationModuleStartingContext context)
        {
        }

        public virtual void Started(IExecutionApplicationModuleStartedContext context)
        {
        }

        public virtual void Closing(IExecutionApplicationModuleClosingContext context)
        {
        }

        public void Initialize(RuntimeInitializationContext context) => this.OnInitialize(context);

        protected virtual void OnInitialize(RuntimeInitializationContext context)
        {
        }
    }

    /// <summary>The platform's core module that every module depends on.</summary>
    public partial class InfluxCoreModule : InfluxModule
    {
    }
}
