/*
 * Registers indicator factories for collection sewage systems and collection systems on the shared
 * indicator manager when execution starts.
 */
namespace FendaVia.Influx.Monitoring;

using System.Diagnostics.CodeAnalysis;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring.Pumping;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
[ModuleDependency(typeof(InfluxCoreModule))]
[ExcludeFromCodeCoverage]
public class PumpingModule : InfluxModule
{
    /// <inheritdoc />
    public override void Starting(IExecutionApplicationModuleStartingContext context)
    {
        base.Starting(context);
        var indicatorManager = context.GetService<IIndicatorManager>();
        indicatorManager.RegisterFactory(new CollectionSewageSystemIndicators());
        indicatorManager.RegisterFactory(new CollectionSystemIndicators());
    }
}
