/*
 * Adds one node to the configuration tree, under the existing connectors node, that holds
 * PumpEventDynamicConditionImport entities.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Monitoring.Events;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;

namespace FendaVia.Influx.Monitoring;

[ExcludeFromCodeCoverage]
public class MonitoringConfigurationTreeBuilder : IConfigurationTreeServiceBuilder
{
    public void Configure(IConfigurationTreeService service)
    {
        var connectorsContainerNode = service.GetConnectorsNode();

        // The container is flat rather than hierarchical. Its display name stays a localizable
        // resource reference, while Name takes the resource string as it reads when Configure
        // runs.
        var pumpEventDynamicConditionImportContainerNode = EntityContainerNode
            .Create<PumpEventDynamicConditionImport>()
            .WithEntityType(typeof(PumpEventDynamicConditionImport))
            .WithHierarchicalMode(false)
            .WithDisplayName(LocalizableString.FromResource(() => EventsResourcesUI.PumpEventDynamicConditionImport))
            .WithName(EventsResourcesUI.PumpEventDynamicConditionImport)
            .Build();

        // Passing the connectors node's Id places the new node beneath it.
        service.AddNode(pumpEventDynamicConditionImportContainerNode, connectorsContainerNode.Id);
    }
}
