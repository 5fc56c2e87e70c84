/*
 * Registers the pump and pumping-station indicator factories when the module starts, and attaches
 * a pumping-station composer to the client service; the attribute makes the module depend on the
 * core Influx module.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;

namespace FendaVia.Influx.Monitoring;

[ModuleDependency(typeof(InfluxCoreModule))]
[ExcludeFromCodeCoverage]
public class CoyoteModule : InfluxModule
{
    public override void Starting(IExecutionApplicationModuleStartingContext context)
    {
        base.Starting(context);

        var indicatorManager = context.GetService<IIndicatorManager>();
        indicatorManager.RegisterFactory(new Coyote.PumpIndicators());
        indicatorManager.RegisterFactory(new Coyote.PumpingStationIndicators());

        // The same composer type is registered for both the old and the current pumping-station
        // entity types, each with its own instance.
        context.GetService<IClientService>()
            .RegisterComposer<PumpingStationOld>(new Coyote.PumpingStationExtensions())
            .RegisterComposer<PumpingStation>(new Coyote.PumpingStationExtensions());
    }
}
