/*
 * Adds storage indicators for areas, computed by a scheduled task. Initialization registers this
 * assembly's configurator entities, the AreaStorageIndicatorsTask object, a global
 * StorageIndicatorsVirtualSettings and the form and auto-configurator builders. When configuration
 * is ready, those settings are attached to CollectionSystemBase and an
 * AreaStorageIndicatorsSetting singleton is created if absent. Started reads that singleton and,
 * only if its scheduler is enabled, builds, tracks and schedules the task.
 */
#nullable enable

using FendaVia.Influx.Execution;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using FendaVia.Molecules;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Instrumentation;
using FendaVia.Influx.Module;
using FendaVia.Influx.Monitoring.Storage;
using Lordetro.Em2s.Application.Configurator;
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;

namespace FendaVia.Influx.Monitoring
{
    [ExcludeFromCodeCoverage]
    [ModuleDependency(typeof(InfluxCoreModule))]
    public class StorageModule : InfluxModule
    {
        #region Module Overrides
        public override void Started(IExecutionApplicationModuleStartedContext context)
        {
            base.Started(context);

            ScheduleTasks(context);
        }

        protected override void OnInitialize(RuntimeInitializationContext context)
        {
            base.OnInitialize(context);

            context.Features.Configurator(options =>
            {
                options.RegisterObjectEntitiesFromAssembly(GetType().Assembly);
                options.RegisterObject<AreaStorageIndicatorsTask>();

                // This StorageResources key links the global registration to the attached-setting
                // registration in OnConfigurationApplicationReady.
                ModuleRegistrationMediator.RegisterGlobalSetting<StorageIndicatorsVirtualSettings>(StorageResources.StorageIndicatorsVirtualSettings, options);

                options.RegisterConfiguratorFormMetadataBuilder<StorageFormBuilder>();
                options.RegisterAutoConfigurator<AreaEntityAutoConfigurator>();
            });
        }

        protected override void OnConfigurationApplicationReady(ConfigurationApplicationStartedContext context)
        {
            base.OnConfigurationApplicationReady(context);

            // Settings
            context.Application.GetService<IConfigurationComposer>().RegisterAttachedSettings(new List<AttachedSettingRegistration>
            {
                new AttachedSettingRegistration(StorageResources.StorageIndicatorsVirtualSettings, typeof(CollectionSystemBase),
                    typeof(StorageIndicatorsVirtualSettings))
            });

            // Singleton
            context.Application.CreateSingletonEntityIfNeeded<AreaStorageIndicatorsSetting>();
        }
        #endregion

        #region Private Methods

        private static void ScheduleTasks(IExecutionApplicationModuleStartedContext context)
        {
            var trackerManager = context.GetService<ITimeSeriesTrackerManager>();
            var taskRegistrationManager = context.GetService<ITaskRegistrationService>();

            // A missing setting, a null InfluxScheduler or a disabled scheduler each leave the
            // task unregistered without raising an error.
            var setting = context.EntityStore.GetEntities<AreaStorageIndicatorsSetting>().SingleOrDefault();
            if (setting != null)
            {
                if (setting.InfluxScheduler?.Enable ?? false)
                {
                    // The task receives the DefaultForecast of the GuiSettings singleton as read
                    // at startup.
                    var task = new AreaStorageIndicatorsTask(context.EntityStore.GetSingleton<GuiSettings>().DefaultForecast);
                    // The schedule comes from the setting's InfluxScheduler. Runs may not overlap,
                    // users may reschedule the task, and start and end traces are hidden.
                    var taskConfig = new TaskConfiguration(setting.InfluxScheduler)
                    {
                        AllowConcurrentExecution = false,
                        IsUserSchedulable = true,
                        DisplayTraceOfStartAndEnd = false
                    };

                    // The task is attached to the tracker manager and entity store, then
                    // registered under the AreaIndicatorsTask key with its configuration.
                    task.RegisterToTracker(trackerManager, context.EntityStore);
                    taskRegistrationManager.RegisterTask(StorageResources.AreaIndicatorsTask, task, taskConfig);
                }
            }
        }
        #endregion
    }
}
