/*
 * Extends the configurator tree with Sandre content. It adds a container node for SandreParameter
 * entities under the system node. It also adds parent-child links that place Scenario under
 * Folder, and Structure, SubContractor, Lab and WasteDestination under Scenario.
 */
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.Sandre;

namespace FendaVia.Influx.Monitoring
{
    public class SandreConfigurationTreeBuilder : IConfigurationTreeServiceBuilder
    {
        public void Configure(IConfigurationTreeService treeService)
        {
            ValidationHelper.IsNotNull(treeService);

            NodeContainerNode system = treeService.GetSystemNode();

            // The node is built first and then attached by the system node's Id, so the parameter
            // container appears as a child of the system node.
            EntityContainerNode parameterNode = EntityContainerNode.Create<SandreParameter>()
                 .WithDisplayName(LocalizableString.FromResource(() => MonitoringResources.LabelSandreParameter))
                 .WithName(MonitoringResources.LabelSandreParameter)
                 .Build();
            treeService.AddNode(parameterNode, system.Id);

            // Registering Scenario as a child type of Folder lets scenarios be placed inside
            // folders.
            treeService.HierarchyForType<Folder>()
                    .AddChildInHerarchy(typeof(Scenario));

            // quand on supprime un scenario on supprime egalement les entitées mères (structure, laboratoire...). Ce sont nos objets "parents"
            // attention aux références circulaires qui peuvent ztre générées par cette manipulation !
            treeService.HierarchyForType<Scenario>()
                  .AddChildInHerarchy(typeof(Structure))
                  .AddChildInHerarchy(typeof(SubContractor))
                  .AddChildInHerarchy(typeof(Lab))
                  .AddChildInHerarchy(typeof(WasteDestination));

        }

    }
}
