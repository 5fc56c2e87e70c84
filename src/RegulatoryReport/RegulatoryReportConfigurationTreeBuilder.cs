/*
 * Registers which entity types may sit under which in the configuration tree for regulatory
 * reports: folders may hold sewage systems and regulatory pollutants, and sewage systems may hold
 * regulatory pollutants.
 */
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Monitoring.RegulatoryReport;

/// <summary>
/// Represents a configuration tree service builder for regulatory reports.
/// </summary>
public class RegulatoryReportConfigurationTreeBuilder : IConfigurationTreeServiceBuilder
{
    /// <inheritdoc/>
    public void Configure(IConfigurationTreeService treeService)
    {
        // A null service throws before any hierarchy is registered.
        _ = treeService ?? throw new ArgumentNullException(nameof(treeService));
        ConfigureHierarchy(treeService);
    }

    private static void ConfigureHierarchy(IConfigurationTreeService configurationTreeService)
    {
        configurationTreeService.HierarchyForType<Folder>()
            .AddChildInHerarchy(typeof(SewageSystem))
            .AddChildInHerarchy(typeof(RegulatoryPollutant));

        // Regulatory pollutants are allowed under both folders and sewage systems.
        configurationTreeService.HierarchyForType<SewageSystem>()
            .AddChildInHerarchy(typeof(RegulatoryPollutant));
    }
}
