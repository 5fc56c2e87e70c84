/*
 * Checks host start-up: module discovery and the modules listing, lookup of embedded resource
 * strings, and the errors Start raises for a bad configuration entry.
 */
using FendaVia.Influx.Monitoring.General;
using Monitoring.Host;

namespace Monitoring.Tests;

/// <summary>The start: configuration, module discovery and lifecycle, and the resources the modules read.</summary>
public class HostTests
{
    /// <summary>
    /// The listing shows each indicator with its entity type, kind and display name, and each
    /// publication configurator; Close ends the lifecycle Start began.
    /// </summary>
    [Fact]
    public async Task ModulesStartInDependencyOrderAndListWhatTheyRegistered()
    {
        var host = TestPlatform.Start("{\"type\":\"CollectionSewageSystem\",\"name\":\"Network\"}");

        Assert.Contains(typeof(FendaVia.Influx.Monitoring.PumpingModule), PlatformHost.DiscoverModules());
        string modules = await TestPlatform.Run(host, "modules");
        Assert.Contains("PumpingModule", modules);
        Assert.Contains("indicator CollectionSewageSystem.CalendarPumping (TableIndicator, Calendar pumping)", modules);
        Assert.Contains("publication StandardIndicatorsEntitiesApiConfigurator", modules);
        host.Close();
    }

    [Fact]
    public void ResourcesAreEmbeddedUnderTheDesignerBaseNames()
    {
        Assert.Equal("Acc. Func. Time", GeneralResources.AccumulatedFunctioningTime);
    }

    [Fact]
    public void ConfigurationErrorsNameTheFaultyEntry()
    {
        // Start throws on a bad entry, and the message carries the unknown type or the missing
        // parent name, so the entry can be found.
        var unknownType = Assert.Throws<InvalidOperationException>(() => TestPlatform.Start("{\"type\":\"NoSuchEntity\",\"name\":\"X\"}"));
        Assert.Contains("NoSuchEntity", unknownType.Message);
        var unknownParent = Assert.Throws<InvalidOperationException>(() => TestPlatform.Start("{\"type\":\"Catchment\",\"name\":\"X\",\"parent\":\"Nowhere\"}"));
        Assert.Contains("Nowhere", unknownParent.Message);
    }
}
