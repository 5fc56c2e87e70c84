/*
 * Places each ObstructionModel under a SensorWithLevel node in the configuration tree; Configure
 * checks its argument, then delegates to ConfigureHierarchy.
 */
using System;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Monitoring.Obstruction
{
    public class ObstructionConfigurationTreeBuilder : IConfigurationTreeServiceBuilder
    {
        public void Configure(IConfigurationTreeService treeService)
        {
            // A null tree service is rejected before any hierarchy is added.
            if (treeService == null)
            {
                throw new ArgumentNullException(nameof(treeService));
            }
            ConfigureHierarchy(treeService);
        }

        private static void ConfigureHierarchy(IConfigurationTreeService configurationTreeService)
        {
            configurationTreeService.HierarchyForType<SensorWithLevel>().AddChildInHerarchy(typeof(ObstructionModel));
        }
    }
}
