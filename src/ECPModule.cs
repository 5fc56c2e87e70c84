/*
 * Wires the ECP collection-system features into the runtime in three lifecycle steps. At
 * initialization it registers this assembly's object entities, the ECP colour-scale
 * auto-configurator and a publication web-service configurator. At setup it records its own name
 * as a client module. At start it registers the collection-system indicator factory. Each override
 * calls the base implementation before doing its own work.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Module;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Application.Publication;

namespace FendaVia.Influx.Monitoring;

[ModuleDependency(typeof(InfluxCoreModule))]
[ExcludeFromCodeCoverage]
public class ECPModule : InfluxModule
{
    protected override void OnInitialize(RuntimeInitializationContext context)
    {
        context.Features.Configurator(configuratorOptions =>
            {
                configuratorOptions.RegisterObjectEntitiesFromAssembly(this.GetType().Assembly);
                configuratorOptions.RegisterAutoConfigurator<EcpColorScaleAutoConfigurator>();
            })
            .Publication(publicationOptions =>
            {
                publicationOptions.AddPublicationServiceConfigurator<ECP.EcpPublicationWebServiceConfigurator>();
            });
    }

    public override void Setup(ExecutionApplicationModuleSetup setup)
    {
        base.Setup(setup);
        // The name comes from nameof, so renaming the class changes the name that is registered.
        ModuleRegistrationMediator.RegisterClientModuleName(nameof(ECPModule));
    }

    public override void Starting(IExecutionApplicationModuleStartingContext context)
    {
        base.Starting(context);

        var indicatorManager = context.GetService<IIndicatorManager>();
        indicatorManager.RegisterFactory(new ECP.CollectionSystemBaseIndicators());
    }
}
