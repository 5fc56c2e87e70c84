/*
 * Plugs sewage-discharge monitoring into the host application through InfluxModule's hooks, each
 * calling its base first. Initialization registers this assembly's configurator entities,
 * AreaSpilloverModel, a global SpilloverIndicatorsSettings and the form, tree and
 * auto-configurator builders. When the configuration application is ready, the same settings are
 * attached to IArea. Starting registers three indicator factories. Started requires exactly one
 * AreaSpilloverModel in the entity store and wires its tracker dependencies.
 */
#nullable enable

using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Module;
using FendaVia.Influx.Monitoring.SewageDischarge;
using FendaVia.Influx.Monitoring.SewageDischarge.Entities;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using System.Diagnostics.CodeAnalysis;

namespace FendaVia.Influx.Monitoring
{
    [ExcludeFromCodeCoverage]
    [ModuleDependency(typeof(InfluxCoreModule))]
    public class SewageDischargeModule : InfluxModule
    {
        #region Module Overrides

        public override void Starting(IExecutionApplicationModuleStartingContext context)
        {
            base.Starting(context);

            var indicatorManager = context.GetService<IIndicatorManager>();

            // Indicators
            indicatorManager.RegisterFactory(new CollectionSewageSystemIndicators());
            indicatorManager.RegisterFactory(new CollectionSystemIndicators());
            indicatorManager.RegisterFactory(new SewerOverflowBaseIndicators());
        }

        public override void Started(IExecutionApplicationModuleStartedContext context)
        {
            base.Started(context);

            // SingleOrDefault yields null when no AreaSpilloverModel exists and throws if the
            // store holds more than one, so a duplicate also fails here.
            var areaSpilloverModel = context.EntityStore.GetEntities<AreaSpilloverModel>().SingleOrDefault();
            // A missing model aborts startup rather than letting the module run without spillover
            // tracking.
            if (areaSpilloverModel == null)
            {
                // No model registered for 'AreaSpilloverModel' model type.
                throw new InvalidConfigurationVersionException($"{nameof(AreaSpilloverModel)} not found. Please apply a new configuration version.");
            }

            // Tracker dependencies
            var trackerManager = context.GetService<ITimeSeriesTrackerManager>();
            var hierarchyService = context.GetService<IHierarchyService>();
            // The model gets the tracker manager, entity store and hierarchy service so it can
            // register its own time-series tracker dependencies.
            areaSpilloverModel.RegisterTrackerDependencies(trackerManager, context.EntityStore, hierarchyService);
        }
        #endregion

        #region Method Overrides

        protected override void OnConfigurationApplicationReady(ConfigurationApplicationStartedContext context)
        {
            base.OnConfigurationApplicationReady(context);

            // Creates register between interface type <IArea>
            context.Application.GetService<IConfigurationComposer>().RegisterAttachedSettings(new List<AttachedSettingRegistration>()
            {
                new AttachedSettingRegistration(SewageDischargeResources.SpilloverIndicatorsSettings, typeof(IArea), typeof(SpilloverIndicatorsSettings))
            });
        }

        protected override void OnInitialize(RuntimeInitializationContext context)
        {
            base.OnInitialize(context);

            context.Features.Configurator(options =>
            {
                options.RegisterObjectEntitiesFromAssembly(GetType().Assembly);
                // AreaSpilloverModel is registered explicitly; it is the type Started later looks
                // up in the entity store.
                options.RegisterObject<AreaSpilloverModel>();

                // The same SewageDischargeResources key is reused in
                // OnConfigurationApplicationReady, which attaches this settings type to IArea.
                ModuleRegistrationMediator.RegisterGlobalSetting<SpilloverIndicatorsSettings>(SewageDischargeResources.SpilloverIndicatorsSettings, options);

                options.RegisterConfiguratorFormMetadataBuilder<SewageDischargeConfigurationFormBuilder>();
                options.RegisterConfiguratorTreeBuilder<SewageDischargeConfigurationTreeBuilder>();
                options.RegisterAutoConfigurator<CollectionSystemAutoConfigurator>();
                options.RegisterAutoConfigurator<AreaSpilloverAutoConfigurator>();
            });
        }
        #endregion
    }
}
