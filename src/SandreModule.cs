/*
 * Wires the Sandre feature into the application on top of InfluxCoreModule. It seeds standard
 * Sandre parameters when the configuration application starts and registers the Sandre manager
 * service and the controller assembly. It also declares the configurator entities, attached
 * properties, tree and form builders, auto-configurator and menu provider. Each override calls its
 * base implementation first, so the shared module setup runs before the Sandre additions.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Application.Menu;
using Lordetro.Em2s.Application.Shell;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Influx.Module;
using FendaVia.Influx.Monitoring.Sandre;
using FendaVia.Influx.Monitoring.Sandre.Configuration;
using FendaVia.Influx.Monitoring.Sandre.Menu;
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Monitoring
{
    [ModuleDependency(typeof(InfluxCoreModule))]
    [ExcludeFromCodeCoverage]
    public class SandreModule : InfluxModule
    {
        public override void Started(IConfigurationApplicationModuleStartedContext context)
        {
            base.Started(context);

            var metadata = context.GetService<Em2s.Metadata.IModelMetadata>();
            // The repository is opened on the current configuration version and disposed by the
            // using block. SaveChanges commits the imported parameters before the repository is
            // disposed.
            using (var repository = context.Application.RepositoriesFactory.CreateConfigurationRepositoryFromCurrentVersion())
            {
                SandreParametersConfigurationHelper.ImportStandardParameters(repository, metadata);
                repository.SaveChanges();
            }
        }

        [ExcludeFromCodeCoverage]
        public override void Setup(ExecutionApplicationModuleSetup setup)
        {
            base.Setup(setup);
            // Maps ISandreManager to SandreManager among the execution entity store services.
            setup.RegisterEntityStoreService<ISandreManager, SandreManager>();
        }

        protected override void OnConfigureMvc(IMvcBuilder builder)
        {
            // Adds the assembly holding SandreController as an MVC application part, so its
            // controllers are discovered.
            builder.AddApplicationPart(typeof(SandreController).Assembly);
        }

        protected override void OnInitialize(RuntimeInitializationContext context)
        {
            base.OnInitialize(context);

            context.Features
                .Configurator(options =>
                    {
                        options.RegisterObjectEntitiesFromAssembly(typeof(CollectStructure).Assembly);                      
                        options.RegisterObject<SandreProperties>();
                        options.RegisterObject<SandreVariable>();
                        // Attached properties hang Sandre-specific data on existing entity types,
                        // here overflows, treatment plants and flow meters, without changing those
                        // types.
                        options.RegisterAttachedProperty<SewerOverflowBase, SandreOverflowProperties>();
                        options.RegisterAttachedProperty<Entities.WasteWaterTreatmentPlant, SandreTreatmentPlantProperties>();
                        options.RegisterAttachedProperty<FlowMeter, SandreFlowmeterProperties>();

                        options.RegisterSingletonEntity<SandreSettings>();
                       
                        // Hooks up the tree and form builders defined in the other Sandre classes,
                        // so the configurator uses them.
                        options.RegisterConfiguratorTreeBuilder<SandreConfigurationTreeBuilder>();
                        options.RegisterConfiguratorFormMetadataBuilder<SandreConfigurationFormBuilder>();
         
                        options.RegisterAutoConfigurator<SandreAutoConfigurator>();
                    })
                .Shell(options =>
                    {
                        options.ConfigureMenus(menusOptions =>
                            {
                                menusOptions.RegisterMenuProvider<SandreMenuProvider>();
                            }
                        );
                    });
        }
    }
}
