/*
 * Wires the monitoring features into the host application across three lifecycle hooks. During
 * initialization it registers the module's configurable object types, attached properties, global
 * settings, configurator form and tree builders, and the web-service publication configurator.
 * When the configuration application is ready, it attaches save callbacks and event settings to
 * entity types. When execution starts, it registers event factories and client composers. The
 * EventsResourcesUI keys passed to ModuleRegistrationMediator in OnInitialize are the same keys
 * used in the attached-setting registrations, so the setting types and keys in both places must be
 * kept in step.
 */
namespace FendaVia.Influx.Monitoring;

using FendaVia.Influx.Client;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Events;
using FendaVia.Influx.Monitoring.Events;
using FendaVia.Influx.Monitoring.General;
using FendaVia.Influx.Monitoring.General.ComputeMethod;
using FendaVia.Influx.Monitoring.RegulatoryReport;
using FendaVia.Influx.Monitoring.RegulatoryReport.EntitiesExtension;
using FendaVia.Influx.Module;
using FendaVia.Influx.PublicationService;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Application.Publication;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using System.Diagnostics.CodeAnalysis;
[ModuleDependency(typeof(InfluxCoreModule))]
[ExcludeFromCodeCoverage]
public class MonitoringModule : InfluxModule
{
    /// <inheritdoc />
    public override void Starting(IExecutionApplicationModuleStartingContext context)
    {
        base.Starting(context);
        // Five event factories are registered on the shared event manager configuration, one each
        // for sewer overflows, pumps, pumping stations, sensors and flooding.
        var eventConfig = context.GetService<IEventManagerConfiguration>();
        eventConfig.RegisterEntityEventFactory(new SewerOverflowEvents());
        eventConfig.RegisterEntityEventFactory(new PumpEvent());
        eventConfig.RegisterEntityEventFactory(new PumpingStationEvent());
        eventConfig.RegisterEntityEventFactory(new SensorEvent());
        eventConfig.RegisterEntityEventFactory(new FloodingEvent());

        // Each RegisterComposer call returns the object the next call is made on, and the final
        // result is discarded. PumpingStation and PumpingStationOld get separate instances of the
        // same PumpingStationExtensions composer, so both station types are composed the same way.
        _ = context.GetService<IClientService>()
            .RegisterComposer<PumpingStation>(new PumpingStationExtensions())
            .RegisterComposer<PumpingStationOld>(new PumpingStationExtensions())
            .RegisterComposer<PlantEntity>(new RainfallPlantEntityExtensions())
            .RegisterComposer<Weir>(new SewerOverflowBaseExtensions())
            .RegisterComposer<Entities.WasteWaterTreatmentPlant>(new WasteWaterTreatmentPlantEntityExtensions());
    }

    /// <inheritdoc />
    protected override void OnConfigurationApplicationReady(ConfigurationApplicationStartedContext context)
    {
        base.OnConfigurationApplicationReady(context);
        IConfigurationComposer configuration = context.Application.GetService<IConfigurationComposer>();

        // Each configuration pairs an entity type with a save callback that casts the entity back
        // to that type before calling its OnSave. If a callback is invoked with an entity of
        // another type, the cast throws InvalidCastException, so the type in each pair must match
        // its cast. Catchment and CatchmentCollection both route to CatchmentExtensions.OnSave
        // overloads.
        configuration.RegisterEntityComposer([
            new EntityComposerConfiguration(
              typeof(RunableEquipment), (entity, c) => RunableEquipementExtensions.OnSave((RunableEquipment)entity, c)),
                new EntityComposerConfiguration(typeof(SewerOverflowBase), (entity, d) => SewerOverflowExtensions.OnSave((SewerOverflowBase)entity, d)),
            new EntityComposerConfiguration(
              typeof(Pump), (entity, e) => PumpExtensions.OnSave((Pump)entity, e)),

            new EntityComposerConfiguration(
              typeof(Catchment), (entity, f) => CatchmentExtensions.OnSave((Catchment)entity, f)),
            new EntityComposerConfiguration(
              typeof(CatchmentCollection), (entity, g) => CatchmentExtensions.OnSave((CatchmentCollection)entity, g)),

            new EntityComposerConfiguration(
                typeof(Entities.RetentionTank), (entity, h) => RetentionTankExtensions.OnSave((Entities.RetentionTank)entity, h))
            ]);

        // Six registrations attach five setting kinds. All five are attached to IArea, and the
        // sensor settings are attached a second time to Sensor with the same key and source type,
        // so sensors carry them as well as areas.
        _ = configuration.RegisterAttachedSettings([
                  new AttachedSettingRegistration(
                      settingType: Events.EventsResourcesUI.SewerOverflowEventOptions,
                      entityType: typeof(IArea),
                      sourceType: typeof(SewerOverflowEventsSettings)),

                  new AttachedSettingRegistration(
                      settingType: Events.EventsResourcesUI.PumpEventGlobalSettings,
                      entityType: typeof(IArea),
                      sourceType: typeof(PumpEventGlobalSettings)),
                  new AttachedSettingRegistration(
                      settingType: Events.EventsResourcesUI.PumpingStationEventGlobalSettings,
                      entityType: typeof(IArea),
                      sourceType: typeof(PumpingStationEventGlobalSettings)),

                  new AttachedSettingRegistration(
                        settingType: Events.EventsResourcesUI.SensorEventGlobalSettings,
                        entityType: typeof(IArea),
                        sourceType: typeof(SensorEventGlobalSettings)),

                  new AttachedSettingRegistration(
                        settingType: Events.EventsResourcesUI.SensorEventGlobalSettings,
                        entityType: typeof(Sensor),
                        sourceType: typeof(SensorEventGlobalSettings)),
                  new AttachedSettingRegistration(
                        settingType: Events.EventsResourcesUI.FloodingEventSettings,
                        entityType: typeof(IArea),
                        sourceType: typeof(FloodingEventSettings))
                      ]);
    }

    /// <inheritdoc />
    protected override void OnInitialize(RuntimeInitializationContext context)
    {
        base.OnInitialize(context);
        // Configurator and Publication are chained on the feature builder; the second lambda adds
        // MonitoringWebServiceConfigurator, which publishes weir and flowmeter daily volumes.
        context.Features.Configurator(options =>
        {
            // Registers the object entities found in this module's own assembly; the explicit
            // RegisterObject calls below add the settings, compute-method and condition types.
            options.RegisterObjectEntitiesFromAssembly(this.GetType().Assembly);
            _ = options.RegisterObject<FlowToVolume>();
            _ = options.RegisterObject<SewerOverflowEventsSettings>();
            _ = options.RegisterObject<FloodingEventSettings>();
            _ = options.RegisterObject<SteadyFlowComputeMethod>();
            _ = options.RegisterObject<VolumeThreshold>();
            _ = options.RegisterObject<SewerOverflowBaseExtension>();
            _ = options.RegisterObject<PumpEventConditionBase>();
            _ = options.RegisterObject<PumpEventDynamicConditionBetween>();
            _ = options.RegisterObject<PumpEventStaticConditionBetween>();
            // Pumps carry PumpEventSettings, and both the old and the current pumping-station
            // types carry PumpingStationEventSettings.
            _ = options.RegisterAttachedProperty<Pump, PumpEventSettings>();
            _ = options.RegisterAttachedProperty<PumpingStationOld, PumpingStationEventSettings>();
            _ = options.RegisterAttachedProperty<PumpingStation, PumpingStationEventSettings>();

            // Each global setting is registered under the same EventsResourcesUI key that
            // OnConfigurationApplicationReady uses for its attached-setting registration.
            ModuleRegistrationMediator.RegisterGlobalSetting<SewerOverflowEventsSettings>(Events.EventsResourcesUI.SewerOverflowEventOptions, options);
            ModuleRegistrationMediator.RegisterGlobalSetting<PumpEventGlobalSettings>(Events.EventsResourcesUI.PumpEventGlobalSettings, options);
            ModuleRegistrationMediator.RegisterGlobalSetting<PumpingStationEventGlobalSettings>(Events.EventsResourcesUI.PumpingStationEventGlobalSettings, options);
            ModuleRegistrationMediator.RegisterGlobalSetting<SensorEventGlobalSettings>(Events.EventsResourcesUI.SensorEventGlobalSettings, options);
            ModuleRegistrationMediator.RegisterGlobalSetting<FloodingEventSettings>(Events.EventsResourcesUI.FloodingEventSettings, options);

            options.RegisterConfiguratorFormMetadataBuilder<MonitoringConfigurationFormBuilder>();
            options.RegisterConfiguratorTreeBuilder<MonitoringConfigurationTreeBuilder>();
        }).Publication(options =>
        {
            options.AddPublicationServiceConfigurator<MonitoringWebServiceConfigurator>();
        });
    }
}
