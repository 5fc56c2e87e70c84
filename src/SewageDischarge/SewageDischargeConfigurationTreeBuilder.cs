/*
 * Adds a configuration tree node for area spillover model entities and hangs it under the existing
 * models node. Configure looks up that parent first, builds the container node, then attaches it
 * by the parent's Id.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Monitoring.SewageDischarge.Entities;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.Editor;
using Lordetro.Em2s.Configuration.Services.Icons;
using Lordetro.Em2s.Configuration.Services.Rendering;
using Lordetro.Em2s.EntityManagement;
using System.Diagnostics.CodeAnalysis;

namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    /// <summary>
    /// Configuration service.
    /// </summary>
#pragma warning disable SA1300 // Element should begin with upper-case letter
    [ExcludeFromCodeCoverage]
    public class SewageDischargeConfigurationTreeBuilder : IConfigurationTreeServiceBuilder
#pragma warning restore SA1300 // Element should begin with upper-case letter
    {
        /// <inheritdoc />
        public void Configure(IConfigurationTreeService service)
        {
            service.IsNotNull();

            // Le modèle de déversement appartient au node Modeles
            var modelsNode = service.GetModelsNode();


            // Hierarchical mode is switched on. The display name is read from the resource through
            // a lambda, while WithName takes the resource string's value once, when this line
            // runs.
            var spilloverModelNode = EntityContainerNode.Create<AreaSpilloverModel>()
                .WithEntityType(typeof(AreaSpilloverModel))
                .WithHierarchicalMode(true)
                .WithDisplayName(LocalizableString.FromResource(() => SewageDischargeResources.LabelAreaSpilloverModel)).WithName(SewageDischargeResources.LabelAreaSpilloverModel).Build();

            // The parent is the node returned by GetModelsNode, so the new node attaches beneath
            // it by Id.
            service.AddNode(spilloverModelNode, modelsNode.Id);
        }
    }
}
