/*
 * Adds obstruction and pipe-overload monitoring. Setup registers an auto-configurator and a
 * configuration version validator. Initialization registers the module's entities, the
 * ObstructionComputationSettings singleton, two global settings and the configurator builders, and
 * configuration readiness attaches those settings to ObstructionModel and IArea. At execution
 * start it registers obstruction and overload event factories, indicator factories and a
 * SensorWithLevel composer. Once started, it schedules the obstruction computation task only if an
 * enabled obstruction model exists, and on closing it clears the four custom event definitions.
 */
namespace FendaVia.Influx.Monitoring;

using System.Diagnostics.CodeAnalysis;
using FendaVia.Influx.Client;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Events;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Module;
using FendaVia.Influx.Monitoring.Obstruction;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
[ModuleDependency(typeof(InfluxCoreModule))]
[ExcludeFromCodeCoverage]
public class ObstructionModule : InfluxModule
{
    /// <inheritdoc />
    public override void Setup(ConfigurationApplicationModuleSetup setup)
    {
        base.Setup(setup);
        setup.RegisterAutoConfigurator<ObstructionAutoConfigurator>();
        setup.RegisterConfigurationVersionValidator<ObstructionEventConfigurationValidator>();
    }

    /// <inheritdoc />
    public override void Closing(IExecutionApplicationModuleClosingContext context)
    {
        // Removes the custom event definitions for dry- and wet-weather obstruction and pipe
        // overloading, which are the four identifiers exposed by ObstructionEvent and
        // OverloadEvent.
        _ = EventDefinition.ClearCustomEventDefinitionRegistration(new List<Guid>()
        {
            ObstructionEvent.DryWeatherObstructionEventDefinitionId,
            OverloadEvent.DryWeatherPipeOverloadingEventDefinitionId,
            ObstructionEvent.WetWeatherObstructionEventDefinitionId,
            OverloadEvent.WetWeatherPipeOverloadingEventDefinitionId
        });
    }

    /// <inheritdoc />
    public override void Started(IExecutionApplicationModuleStartedContext context)
    {
        base.Started(context);
        this.ScheduleTasks(context);
    }

    /// <inheritdoc />
    public override void Starting(IExecutionApplicationModuleStartingContext context)
    {
        base.Starting(context);
        var eventManagerConfig = context.GetService<IEventManagerConfiguration>();
        // Each factory receives its own list built by ToList, a snapshot of the EntityBase
        // entities in the store at this moment; entities added to the store later are not in those
        // lists.
        eventManagerConfig.RegisterEntityEventFactory(new ObstructionEvent(context.EntityStore.Entities.OfType<EntityBase>().ToList()));
        eventManagerConfig.RegisterEntityEventFactory(new OverloadEvent(context.EntityStore.Entities.OfType<EntityBase>().ToList()));

        _ = context.GetService<IIndicatorManager>().RegisterFactory(new ObstructionIndicators());

        context.GetService<IClientService>()
            .RegisterComposer<SensorWithLevel>(new SensorWithLevelEntityExtensions());
    }

    /// <inheritdoc />
    protected override void OnInitialize(RuntimeInitializationContext context)
    {
        base.OnInitialize(context);

        _ = context.Features.Configurator(options =>
        {
            options.RegisterObjectEntitiesFromAssembly(this.GetType().Assembly);
            // Registered as a singleton so that ScheduleTasks can read it with GetSingleton when
            // it builds the scheduler and the task configuration.
            _ = options.RegisterSingletonEntity<ObstructionComputationSettings>();
            ModuleRegistrationMediator.RegisterGlobalSetting<ObstructionEventGlobalSettings>(ObstructionResourcesUI.BlockageEventGlobalSettings, options);
            ModuleRegistrationMediator.RegisterGlobalSetting<PipeOverloadEventGlobalSettings>(ObstructionResourcesUI.PipeOverloadEventGlobalSettings, options);
            ModuleRegistrationMediator.RegisterGlobalSetting<ObstructionEventGlobalSettings>(ObstructionResourcesUI.BlockageEventGlobalSettings, options);
            ModuleRegistrationMediator.RegisterGlobalSetting<PipeOverloadEventGlobalSettings>(ObstructionResourcesUI.PipeOverloadEventGlobalSettings, options);

            _ = options.RegisterConfiguratorFormMetadataBuilder<ObstructionConfigurationFormBuilder>();
            _ = options.RegisterConfiguratorTreeBuilder<ObstructionConfigurationTreeBuilder>();
        });
    }

    /// <inheritdoc />
    protected override void OnConfigurationApplicationReady(ConfigurationApplicationStartedContext context)
    {
        base.OnConfigurationApplicationReady(context);
        // Each of the two global settings is attached both to ObstructionModel and to IArea,
        // giving four registrations that use the same keys as OnInitialize.
        _ = context.Application.GetService<IConfigurationComposer>().RegisterAttachedSettings([
                  new AttachedSettingRegistration(
                      settingType: ObstructionResourcesUI.BlockageEventGlobalSettings,
                      entityType: typeof(ObstructionModel),
                      sourceType: typeof(ObstructionEventGlobalSettings)),

                  new AttachedSettingRegistration(
                      settingType: ObstructionResourcesUI.PipeOverloadEventGlobalSettings,
                      entityType: typeof(ObstructionModel),
                      sourceType: typeof(PipeOverloadEventGlobalSettings)),

                  new AttachedSettingRegistration(
                      settingType: ObstructionResourcesUI.BlockageEventGlobalSettings,
                      entityType: typeof(IArea),
                      sourceType: typeof(ObstructionEventGlobalSettings)),

                  new AttachedSettingRegistration(
                      settingType: ObstructionResourcesUI.PipeOverloadEventGlobalSettings,
                      entityType: typeof(IArea),
                      sourceType: typeof(PipeOverloadEventGlobalSettings))
                      ]);
    }

    /// <summary>
    /// Registers the obstruction computation as a scheduled task under the BlockageModel key.
    /// Nothing is registered, and the settings singleton is not read, when no ObstructionModel has
    /// Enable set: for example with zero models, or with three models that are all disabled. A
    /// single enabled model is enough to register the task.
    /// </summary>
    private void ScheduleTasks(IExecutionApplicationModuleStartedContext context)
    {
        var timeSeriesTrackerManager = context.GetService<ITimeSeriesTrackerManager>();

        ITaskRegistrationService taskRegistrationService = context.GetService<ITaskRegistrationService>();

        if (context.EntityStore.Entities.OfType<ObstructionModel>().Any(e => e.Enable))
        {
            var settings = context.EntityStore.GetSingleton<ObstructionComputationSettings>();

            var scheduler = new ObstructionScheduler(timeSeriesTrackerManager, settings);
            // The scheduler registers its time-series tracker dependencies against the started
            // context before the task is registered.
            scheduler.RegisterTrackerDepencies(context);

            // The task takes its schedule from settings.InfluxScheduler and is configured not to
            // run concurrently. It is marked user-schedulable, runs right after startup only when
            // the settings say so, and does not trace its start and end.
            var taskConfiguration = new TaskConfiguration(settings.InfluxScheduler)
            {
                AllowConcurrentExecution = false,
                IsUserSchedulable = true,
                RunImmediatelyAfterStartup = settings.RunImmediatelyAfterStartup,
                DisplayTraceOfStartAndEnd = false
            };
            _ = taskRegistrationService.RegisterTask(ObstructionResourcesUI.BlockageModel, scheduler, taskConfiguration);
        }
    }
}
