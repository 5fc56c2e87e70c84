// Stand-in for the platform (FendaVia.Influx): the module base class the host loads and its core module.
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using Microsoft.Extensions.DependencyInjection;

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

        public virtual void Setup(ConfigurationApplicationModuleSetup setup)
        {
        }

        public virtual void Setup(ExecutionApplicationModuleSetup setup)
        {
        }

        public virtual void Started(IConfigurationApplicationModuleStartedContext context)
        {
        }

        public void Initialize(RuntimeInitializationContext context) => this.OnInitialize(context);

        public void ConfigurationApplicationReady(ConfigurationApplicationStartedContext context) => this.OnConfigurationApplicationReady(context);

        public void ConfigureMvc(IMvcBuilder builder) => this.OnConfigureMvc(builder);

        protected virtual void OnInitialize(RuntimeInitializationContext context)
        {
        }

        protected virtual void OnConfigurationApplicationReady(ConfigurationApplicationStartedContext context)
        {
        }

        protected virtual void OnConfigureMvc(IMvcBuilder builder)
        {
        }
    }

    /// <summary>The platform's core module that every module depends on.</summary>
    public partial class InfluxCoreModule : InfluxModule
    {
    }
}
