/*
 * Adds waste-water treatment plant monitoring. When starting, it registers one collection sewage
 * system indicator factory. During initialization it adds a publication service configurator for
 * this area's entities API.
 */
using FendaVia.Em2s.Runtime;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Instrumentation;
using FendaVia.Influx.Module;
using FendaVia.Influx.Monitoring.WasteWaterTreatmentPlant;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Publication;
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s.Execution;

namespace FendaVia.Influx.Monitoring
{
    [ExcludeFromCodeCoverage]
    [ModuleDependency(typeof(InfluxCoreModule))]
    public class WasteWaterTreatmentPlantModule : InfluxModule 
    {
        #region Module Overrides
        public override void Starting(IExecutionApplicationModuleStartingContext context)
        {
            base.Starting(context);

            var indicatorManager = context.GetService<IIndicatorManager>();

            // Collection Sewage System
            indicatorManager.RegisterFactory(new FendaVia.Influx.Monitoring.WasteWaterTreatmentPlant.CollectionSewageSystemIndicators());
        }

        protected override void OnInitialize(RuntimeInitializationContext context)
        {
            base.OnInitialize(context);

            context.Features.Publication(options =>
            {
                options.AddPublicationServiceConfigurator<WasteWaterTreatmentPlantEntitiesApiConfigurator>();
            });
        }
        #endregion
    }
}
