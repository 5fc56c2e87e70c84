/*
 * Adds the standard indicator set to the host application. When starting, it registers one
 * indicator factory per kind of monitored asset on the indicator manager. During initialization it
 * adds a publication service configurator for the standard indicators entities API. It overrides
 * no other hooks.
 */
using FendaVia.Em2s.Runtime;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Instrumentation;
using FendaVia.Influx.Module;
using FendaVia.Influx.Monitoring.StandardIndicators;
using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Shared;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Application.Publication;
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s.Execution;

namespace FendaVia.Influx.Monitoring
{
    [ExcludeFromCodeCoverage]
    [ModuleDependency(typeof(InfluxCoreModule))]
    public class StandardIndicatorsModule : InfluxModule
    {
        #region Module Overrides
        public override void Starting(IExecutionApplicationModuleStartingContext context)
        {
            base.Starting(context);

            // The manager comes from the starting context's services, and each factory below is a
            // new instance. Together they cover areas, catchments, collection sewage systems,
            // plants, rain gauges, pumps, pumping stations, storage tanks, treatment plants and
            // flow meters.
            var indicatorManager = context.GetService<IIndicatorManager>();

            // Indicators
            indicatorManager.RegisterFactory(new AreaIndicators());
            indicatorManager.RegisterFactory(new CatchmentIndicators());
            indicatorManager.RegisterFactory(new CollectionSewageSystemIndicators());
            indicatorManager.RegisterFactory(new PlantEntityIndicators());
            indicatorManager.RegisterFactory(new RainGaugeIndicators());
            indicatorManager.RegisterFactory(new PumpIndicators());
            indicatorManager.RegisterFactory(new PumpingStationIndicators());
            indicatorManager.RegisterFactory(new StorageTankIndicators());
            indicatorManager.RegisterFactory(new WasteWaterTreatmentPlantIndicators());
            indicatorManager.RegisterFactory(new FlowMeterIndicators());
        }

        protected override void OnInitialize(RuntimeInitializationContext context)
        {
            base.OnInitialize(context);

            // The publication configurator is registered by type, not as an instance, through the
            // context's Publication feature.
            context.Features.Publication(options =>
            {
                options.AddPublicationServiceConfigurator<StandardIndicatorsEntitiesApiConfigurator>();
            });
        }
        #endregion
    }
}
