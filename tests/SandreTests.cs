using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Resources;
using System.Text.Json;
using System.Xml.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.Sandre;
using Microsoft.AspNetCore.Builder;
using Monitoring.Host;
using static Monitoring.Tests.TestPlatform;

namespace Monitoring.Tests;

/// <summary>SandreModule: the parameter import, the controller over HTTP, the export, configurator, validation and menus.</summary>
public class SandreTests
{
    /// <summary>
    /// A fixed id, so that the URLs can name the folder before the host starts.
    /// </summary>
    private const string FolderId = "5a0d7e00-0000-4000-8000-000000000001";
    /// <summary>
    /// Every element of the export is looked up in this namespace.
    /// </summary>
    private static readonly XNamespace Fct = "http://xml.sandre.eaufrance.fr/scenario/fct_assain/4";

    /// <summary>A scenario with a treatment plant (a flow meter, events) and a collection system (a weir with a variable, a waste).</summary>
    private static readonly string[] Configuration =
    {
        $$"""{"type":"Folder","name":"Sandre","id":"{{FolderId}}"}""",
        """{"type":"Scenario","name":"Scenario","parent":"Sandre","properties":{"Issuer":"Metropole","Recipient":"Agency","Structures":["Plant","Collection"]}}""",
        """{"type":"SubContractor","name":"Metropole","parent":"Scenario","properties":{"Code":"24000000000017"}}""",
        """{"type":"SubContractor","name":"Agency","parent":"Scenario","properties":{"Code":"18000000000012"}}""",
        """{"type":"Lab","name":"Lab1","parent":"Scenario","properties":{"Code":"33000000000015"}}""",
        """{"type":"WasteDestination","name":"Downstream plant","parent":"Scenario","properties":{"Type":"WWTP","DownstreamCode":"0600000002"}}""",
        """{"type":"Unit","name":"m3","properties":{"Dimension":{"Id":"Volume"}}}""",
        """{"type":"Unit","name":"mg/L","properties":{"Dimension":{"Id":"Concentration"}}}""",
        """{"type":"SandreParameter","name":"Ammonium","properties":{"Code":1335}}""",
        """{"type":"SandreParameter","name":"Volume","properties":{"Code":1552}}""",
        """{"type":"SandreSettings","name":"Settings","properties":{"Units":[{"Code":"120","Unit":"m3","DecimalOffset":0},{"Code":"162","Unit":"mg/L","DecimalOffset":2}],"Accreditations":[{"Lab":"Lab1","Parameters":["Ammonium"]}]}}""",
        """{"type":"CollectionSewageSystem","name":"Network","series":{"RawRainTimeSeries":[["2024-01-01T02:00:00Z",1.5],["2024-01-01T10:00:00Z",2.5],["2024-01-02T04:00:00Z",1]]}}""",
        """
        {"type":"Weir","name":"Weir A","parent":"Network",
         "series":{"Flow.DailyVolumeTimeSeries":[["2024-01-01T00:00:00Z",120],["2024-01-02T00:00:00Z",80]]},
         "attached":{"Duration1h":[["2024-01-01T02:00:00Z",1800],["2024-01-01T03:00:00Z",3600],["2024-01-02T10:00:00Z",600]]},
         "attachedProperties":{"SandreOverflowProperties":{"Code":"PM1","Name":"Weir A point","ExportOverflowDuration":true,"ExportVolume":true,"ExportRain":true,
           "Variables":[{"Name":"NH4","Parameter":"Ammonium","Unit":"mg/L","Lab":"Lab1","DetectionThreshold":0.5,"QuantificationThreshold":2,
             "TimeSeries":[["2024-01-01T08:00:00Z",12.345],["2024-01-02T08:00:00Z",1.2]]}]}}}
        """,
        """
        {"type":"FlowMeter","name":"Inlet","parent":"Network","series":{"Flow.DailyVolumeTimeSeries":[["2024-01-01T00:00:00Z",5000],["2024-01-02T00:00:00Z",5200]]},
         "attachedProperties":{"SandreFlowmeterProperties":{"Code":"A3","Name":"Inlet","ExportVolume":true}}}
        """,
        """
        {"type":"CollectStructure","name":"Collection","parent":"Scenario","properties":{"Code":"060000000001","CityCode":"060088","CityName":"Nice","MeasuringPoints":["Weir A"],
         "WasteCollection":[{"Parameter":"Volume","Unit":"m3","WasteDestination":"Downstream plant","AggregationFunction":"Sum","AggregateOnExportPeriod":true,
           "TimeSeries":[["2024-01-01T06:00:00Z",10],["2024-01-01T18:00:00Z",15],["2024-01-02T06:00:00Z",7]]}]}}
        """,
        """
        {"type":"SewageStructure","name":"Plant","parent":"Scenario","properties":{"Code":"0600000001","INSEENumber":"06088","Municipality":"Nice","Type":"WWTP",
         "ContractingAuthority":"Metropole","Operator":"Metropole","MeasuringPoints":["Inlet"]},"series":{"EventTimeSeries":[["2024-01-02T00:00:00Z",2]]}}
        """,
    };

    [Fact]
    public void StartedImportsTheFiftyFourStandardParametersAndRenamesTheConfiguredOnes()
    {
        var host = Start(Configuration);

        var parameters = host.Store.GetEntities<SandreParameter>().ToList();
        Assert.Equal(54, parameters.Count);
        Assert.Equal(54, parameters.Select(p => p.Code).Distinct().Count());
        Assert.Equal(Text("NH4"), Assert.Single(parameters, p => p.Code == 1335).Name);
        // The configured Ammonium (1335) is renamed in place to the resource text. No second
        // entity is added, as the 54 distinct codes also show.
        Assert.Same(host.Store.Find(Text("NH4")), parameters.Single(p => p.Code == 1335));
        // 1782 is not in the configuration; its name comes from the resources alone.
        Assert.Equal(Text("TempsDeversement"), Assert.Single(parameters, p => p.Code == 1782).Name);
    }

    [Fact]
    public void SetupRegistersTheSandreManagerForTheController()
        => Assert.IsType<SandreManager>(Start(Configuration).Services.GetService<ISandreManager>());

    [Fact]
    public async Task ReportDownloadZipsTheScenarioExportWithTheValuesOfThePeriod()
    {
        var host = Start(Configuration);
        // Port 0 lets the system pick a free port; Client reads the bound address back.
        await using var web = await Commands.StartWebAsync(host, "http://127.0.0.1:0");
        using var http = Client(web);
        var scenario = host.Store.GetEntities<Scenario>().Single();

        // The code NONE matches no structure, so its comment must be dropped without failing the
        // request.
        var task = await http.PostAsJsonAsync("api/sandre/report/download", new { startTime = Day, endTime = Day.AddDays(2), id = scenario.Id, finality = 1, comments = new[] { new { code = "0600000001", comment = "Plant comment" }, new { code = "NONE", comment = "skipped" } } });
        var handle = await task.Content.ReadFromJsonAsync<JsonElement>();
        // The name is the issuer code followed by the start and end dates as ddMMyyyy. The end is
        // Day + 2, which is 3 January.
        Assert.Equal("Rendering sandre report 24000000000017-01012024-03012024.zip", handle.GetProperty("name").GetString());
        var file = await http.GetAsync($"api/files/{handle.GetProperty("id").GetString()}");
        Assert.Equal("application/zip", file.Content.Headers.ContentType.MediaType);
        using var zip = new ZipArchive(await file.Content.ReadAsStreamAsync());
        var entry = Assert.Single(zip.Entries);
        Assert.Equal("24000000000017-01012024-03012024.xml", entry.Name);
        var xml = XDocument.Load(entry.Open()).Root;

        Assert.Equal(Fct + "FctAssain", xml.Name);
        // The reference end date is the exclusive end of the request, 3 January.
        Assert.Equal(new[] { "FCT_ASSAIN", "4", "2024-01-01", "2024-01-03" }, new[] { "CodeScenario", "VersionScenario", "DateDebutReference", "DateFinReference" }.Select(n => xml.Element(Fct + "Scenario").Element(Fct + n).Value));
        var plant = xml.Element(Fct + "OuvrageDepollution");
        Assert.Equal("0600000001", plant.Element(Fct + "CdOuvrageDepollution").Value);
        // The Type of the plant, WWTP, is exported as 4.
        Assert.Equal("4", plant.Element(Fct + "TypeOuvrageDepollution").Value);
        // These are the daily volumes of the Inlet flow meter, parameter 1552, with no
        // accreditation (0).
        Assert.Equal(new[] { "1552 2024-01-01 5000 0", "1552 2024-01-02 5200 0" }, Analyses(plant));
        Assert.Equal("2024-01-02 2", string.Join(" ", plant.Element(Fct + "EvenOuvrageAssainissement").Elements().Select(e => e.Value).Take(2)));
        Assert.Equal("Plant comment", plant.Element(Fct + "CommentairesGlobaux").Element(Fct + "Commentaires").Value);

        var collection = xml.Element(Fct + "SystemeCollecte");
        // Only the plant's code was given a comment, so the collection structure gets no comment
        // block.
        Assert.Null(collection.Element(Fct + "CommentairesGlobaux"));
        Assert.Equal("PM1", collection.Element(Fct + "PointMesure").Element(Fct + "NumeroPointMesure").Value);
        // NH4 rounded to its unit's 2 decimals, then below the quantification limit (remark 7: the limit is reported);
        // overflow minutes (5400 s, 600 s), daily volumes and the rain of the area by day (1.5 + 2.5, 1).
        Assert.Equal(
            new[]
            {
                "1335 2024-01-01 12.34 1 rem 1", "1335 2024-01-02 2 1 rem 7",
                "1782 2024-01-01 90 0", "1552 2024-01-01 120 0", "1553 2024-01-01 4 0",
                "1782 2024-01-02 10 0", "1552 2024-01-02 80 0", "1553 2024-01-02 1 0",
            },
            Analyses(collection, withRemark: "1335"));
        // The first value spans the whole export because AggregateOnExportPeriod is set: 10 + 15 +
        // 7 = 32. Then come the daily sums: 10 + 15 = 25 on 1 January and 7 on 2 January.
        Assert.Equal(
            new[] { "2024-01-01 2024-01-03 1 1552 3 4 0600000002 32 120", "2024-01-01 2024-01-02 1 1552 3 4 0600000002 25 120", "2024-01-02 2024-01-03 1 1552 3 4 0600000002 7 120" },
            collection.Elements(Fct + "ValeurCaracteristiqueRejet").Select(v => string.Join(" ", v.Descendants().Where(d => !d.HasElements).Select(d => d.Value))));
    }

    [Fact]
    public async Task AnExportHoldsTheCommentsOfItsOwnRequestOnly()
    {
        var host = Start(Configuration);
        await using var web = await Commands.StartWebAsync(host, "http://127.0.0.1:0");
        using var http = Client(web);
        var id = host.Store.GetEntities<Scenario>().Single().Id;
        async Task<XElement> Plant(object comments)
        {
            var task = await (await http.PostAsJsonAsync("api/sandre/report/download", new { startTime = Day, endTime = Day.AddDays(2), id, finality = 2, comments })).Content.ReadFromJsonAsync<JsonElement>();
            using var zip = new ZipArchive(await (await http.GetAsync($"api/files/{task.GetProperty("id").GetString()}")).Content.ReadAsStreamAsync());
            return XDocument.Load(zip.Entries[0].Open()).Root.Element(Fct + "OuvrageDepollution");
        }

        Assert.NotNull((await Plant(new[] { new { code = "0600000001", comment = "Storm" } })).Element(Fct + "CommentairesGlobaux"));
        // A null comments list must yield no comments at all, so nothing carries over from the
        // previous request.
        Assert.Null((await Plant(null)).Element(Fct + "CommentairesGlobaux"));
    }

    [Fact]
    public async Task ReportRequestWithoutBodyIsRefused()
    {
        await using var web = await Commands.StartWebAsync(Start(Configuration), "http://127.0.0.1:0");
        using var http = Client(web);

        // A JSON request with an empty body has no query and is refused before any export starts.
        var response = await http.PostAsync("api/sandre/report/download", new StringContent(string.Empty, null, "application/json"));

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("query is required", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ScenariosAreListedBelowTheEntityWithTheirStructures()
    {
        var host = Start(Configuration);
        await using var web = await Commands.StartWebAsync(host, "http://127.0.0.1:0");
        using var http = Client(web);

        var below = await http.GetFromJsonAsync<JsonElement>($"api/sandre/scenarios?entityId={FolderId}");
        Assert.Equal("Scenario", below[0].GetProperty("name").GetString());
        Assert.Equal("0600000001 Plant, 060000000001 Collection", string.Join(", ", below[0].GetProperty("comments").EnumerateArray().Select(c => c.GetProperty("code").GetString() + " " + c.GetProperty("name").GetString())));
        // An entity with no scenario below it gives an empty list rather than an error.
        Assert.Equal(0, (await http.GetFromJsonAsync<JsonElement>($"api/sandre/scenarios?entityId={host.Store.Find("Network").Id}")).GetArrayLength());
        // An entityId that is not a GUID is refused.
        Assert.Equal(HttpStatusCode.BadRequest, (await http.GetAsync("api/sandre/scenarios?entityId=folder")).StatusCode);
    }

    [Fact]
    public async Task StructureEventsFieldsDescribeTheGridColumns()
    {
        await using var web = await Commands.StartWebAsync(Start(Configuration), "http://127.0.0.1:0");
        using var http = Client(web);

        var table = await http.GetFromJsonAsync<JsonElement>("api/sandre/structure-events-fields");

        // The column order is part of the expected result.
        Assert.Equal("Status StructureName Start Event Comment", string.Join(" ", table.GetProperty("columns").EnumerateArray().Select(c => c.GetProperty("field").GetString())));
        Assert.Equal("StatusIconClass", table.GetProperty("columns")[0].GetProperty("iconClassField").GetString());
    }

    [Fact]
    public async Task MeasuringPointsAreTheEventSeriesOfTheStructuresBelowTheEntity()
    {
        var host = Start(Configuration);
        await using var web = await Commands.StartWebAsync(host, "http://127.0.0.1:0");
        using var http = Client(web);

        var points = (await http.GetFromJsonAsync<JsonElement>($"api/sandre/measuring-point?entityId={FolderId}")).GetProperty("measuringPoints");

        // The plant is listed through its own event series. Inlet, a measuring point of the plant,
        // does not appear, because only event series are listed.
        Assert.Equal(new[] { "Plant", "Weir A" }, points.EnumerateArray().Select(p => p.GetProperty("structureName").GetString()));
        Assert.Equal("Network / Weir A", points[1].GetProperty("structureFullName").GetString());
        Assert.Equal(host.Store.Find("Weir A").GetAttachedProperty<SandreOverflowProperties>().EventTimeSeries.Id, points[1].GetProperty("eventSeriesId").GetGuid());
    }

    [Fact]
    public async Task AMeasuringPointWithoutSandrePropertiesLeavesTheOthersListed()
    {
        // Weir B has no Sandre properties. Listing it as a measuring point must not stop the other
        // points from being listed.
        var host = Start(Configuration.Select(c => c.Replace("\"MeasuringPoints\":[\"Weir A\"]", "\"MeasuringPoints\":[\"Weir A\",\"Weir B\"]")).Append("""{"type":"Weir","name":"Weir B","parent":"Network"}""").ToArray());
        await using var web = await Commands.StartWebAsync(host, "http://127.0.0.1:0");
        using var http = Client(web);

        var points = (await http.GetFromJsonAsync<JsonElement>($"api/sandre/measuring-point?entityId={FolderId}")).GetProperty("measuringPoints");

        Assert.Equal(new[] { "Plant", "Weir A" }, points.EnumerateArray().Select(p => p.GetProperty("structureName").GetString()));
    }

    [Fact]
    public async Task StructureEventsAreCreatedListedCheckedForConflictsAndDeleted()
    {
        var host = Start(Configuration);
        await using var web = await Commands.StartWebAsync(host, "http://127.0.0.1:0");
        using var http = Client(web);
        var weir = host.Store.Find("Weir A").GetAttachedProperty<SandreOverflowProperties>().EventTimeSeries.Id;
        var plant = ((SewageStructure)host.Store.Find("Plant")).EventTimeSeries.Id;
        string conflicts = $"api/sandre/structure-events-conflicts?start=2024-01-01T00:00:00Z&end=2024-01-03T00:00:00Z&eventSeriesIds={weir}&eventSeriesIds={plant}";
        string list = $"api/sandre/structure-events?start=2024-01-01T00:00:00Z&end=2024-01-05T00:00:00Z&entityId={FolderId}";

        // Before any event is created, only the plant conflicts, because of its event on 2
        // January.
        Assert.Equal(new[] { plant }, (await http.GetFromJsonAsync<ClientStructureEventConflicts>(conflicts)).ConflictEventSeriesIds);
        // An event from 06:00 on 1 January to 06:00 on 2 January is stored as two samples, one at
        // each of these times.
        var created = await http.PostAsJsonAsync("api/sandre/structure-events", new { start = Day.AddHours(6), end = Day.AddDays(1).AddHours(6), incidentType = 3, eventSeriesIds = new[] { weir }, comments = "Pump failure" });
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        Assert.Equal(new[] { weir, plant }, (await http.GetFromJsonAsync<ClientStructureEventConflicts>(conflicts)).ConflictEventSeriesIds);
        // This event overlaps the one just created on the weir, so it is refused.
        var again = await http.PostAsJsonAsync("api/sandre/structure-events", new { start = Day, end = Day.AddDays(1), incidentType = 4, eventSeriesIds = new[] { weir } });
        Assert.Equal(HttpStatusCode.InternalServerError, again.StatusCode);

        // The plant event has no comment, which leaves a trailing space in its line.
        Assert.Equal(
            new[] { "Plant 2024-01-02T00:00:00Z 2 ", "Weir A 2024-01-01T06:00:00Z 3 Pump failure", "Weir A 2024-01-02T06:00:00Z 3 Pump failure" },
            Events(await http.GetFromJsonAsync<ClientStructureEvents>(list)));
        // The date is 20:00 on 1 January, not the exact start of a sample, yet it removes the
        // 06:00 sample of 1 January and leaves the one of 2 January.
        var delete = new HttpRequestMessage(HttpMethod.Delete, "api/sandre/structure-events") { Content = JsonContent.Create(new { eventTimeSeriesId = weir, date = Day.AddHours(20) }) };
        Assert.Equal(HttpStatusCode.OK, (await http.SendAsync(delete)).StatusCode);
        Assert.Equal(new[] { "Plant 2024-01-02T00:00:00Z 2 ", "Weir A 2024-01-02T06:00:00Z 3 Pump failure" }, Events(await http.GetFromJsonAsync<ClientStructureEvents>(list)));
        // A start later than the end is refused.
        Assert.Equal(HttpStatusCode.BadRequest, (await http.GetAsync($"api/sandre/structure-events?start=2024-01-05T00:00:00Z&end=2024-01-01T00:00:00Z&entityId={FolderId}")).StatusCode);
    }

    [Fact]
    public async Task SeriesLocksAreSetAndReadBackAndANewerLockIsKept()
    {
        var host = Start(Configuration);
        await using var web = await Commands.StartWebAsync(host, "http://127.0.0.1:0");
        using var http = Client(web);
        var weir = host.Store.Find("Weir A");
        var events = weir.GetAttachedProperty<SandreOverflowProperties>().EventTimeSeries.Id;
        var duration = weir.GetAttachedScalarTimeSeries("Duration1h").Id;

        // Day + 31 days locks both series to 2024-02-01.
        Assert.Equal(HttpStatusCode.OK, (await http.PostAsJsonAsync("api/sandre/series/lock", new { seriesId = new[] { events, duration }, lockTime = Day.AddDays(31) })).StatusCode);
        // This lock is earlier than the one already set on the events series, so it is ignored and
        // the events series stays locked to 2024-02-01.
        Assert.Equal(HttpStatusCode.OK, (await http.PostAsJsonAsync("api/sandre/series/lock", new { seriesId = new[] { events }, lockTime = Day.AddDays(10) })).StatusCode);
        var locks = await http.GetFromJsonAsync<LockInformation>($"api/sandre/scenario/{host.Store.GetEntities<Scenario>().Single().Id}/lock");

        // Series of the scenario's structures that are not locked show "-".
        Assert.Equal(
            new[] { "Plant EventTimeSeries -", "Weir A Duration1h 2024-02-01", "Weir A Flow.DailyVolumeTimeSeries -", "Weir A Weir A structure events 2024-02-01", "Weir A TimeSeries -" },
            locks.SeriesLockInformation.Select(l => $"{l.StructureName} {l.SeriesShortName} {l.LockTime?.ToString("yyyy-MM-dd") ?? "-"}"));
        // A request with an empty body is refused, as for the report.
        Assert.Equal(HttpStatusCode.BadRequest, (await http.PostAsync("api/sandre/series/lock", new StringContent(string.Empty, null, "application/json"))).StatusCode);
    }

    [Fact]
    public async Task ConfiguratorShowsTheSandreRegistrationsFormsAndTree()
    {
        string output = await Run(Start(Configuration), "configurator");

        // The expected text fixes the registration order and uses "\n" only, which is why carriage
        // returns are stripped.
        Assert.Contains("SandreModule\n  entities of FendaVia.Influx.Monitoring\n  object SandreProperties\n  object SandreVariable\n  attached property SandreOverflowProperties on SewerOverflowBase\n  attached property SandreTreatmentPlantProperties on WasteWaterTreatmentPlant\n  attached property SandreFlowmeterProperties on FlowMeter\n  singleton SandreSettings\n", output.Replace("\r", string.Empty));
        Assert.Contains("form SandreVariable (Hide): Name, Parameter, Unit, TimeSeries, Support, AnalysedFraction, Lab, DetectionThreshold (advanced), QuantificationThreshold (advanced), SaturationThreshold (advanced)", output);
        // This label comes from MonitoringResources, not from the SandreResource used by Text.
        Assert.Contains($"    {new ResourceManager("FendaVia.Influx.Monitoring.MonitoringResources", typeof(SandreParameter).Assembly).GetString("LabelSandreParameter", CultureInfo.InvariantCulture)} [SandreParameter]", output);
        // Scenario may stand anywhere in the list of the Folder's children.
        Assert.Matches(@"hierarchy Folder > (.*, )?Scenario(,|\r?\n)", output);
        Assert.Contains("hierarchy Scenario > Structure, SubContractor, Lab, WasteDestination", output);
    }

    [Fact]
    public async Task AutoconfigureGivesEachWeirWithSandrePropertiesItsStructureEventsSeries()
    {
        var host = Start(Configuration.Append("""{"type":"Weir","name":"Weir B","parent":"Network"}""").ToArray());

        // Both weirs are reported as updated, yet only Weir A, which has Sandre properties, gets
        // an events series.
        Assert.Contains("  SandreModule SandreAutoConfigurator: nothing added\n    updated Weir Weir A\n    updated Weir Weir B\n  ", (await Run(host, "autoconfigure")).Replace("\r", string.Empty));
        var series = host.Store.Find("Weir A").GetAttachedProperty<SandreOverflowProperties>().EventTimeSeries;
        Assert.Equal("Weir A structure events", series.Name);
        Assert.IsType<ManualScalarDataSource>(series.Source);
        // Weir B had no Sandre properties, and autoconfigure does not create them.
        Assert.Null(host.Store.Find("Weir B").GetAttachedProperty<SandreOverflowProperties>());
        // Running the configurator again must reuse the same series and restore its name, not add
        // another series.
        series.Name = "renamed";
        new FendaVia.Influx.Monitoring.Sandre.Configuration.SandreAutoConfigurator().Configure(new FendaVia.Em2s.Configuration.AutoConfigurationVersionContext(host.Store));
        Assert.Same(series, host.Store.Find("Weir A").GetAttachedProperty<SandreOverflowProperties>().EventTimeSeries);
        Assert.Equal("Weir A structure events", series.Name);
    }

    [Fact]
    public async Task ValidateReportsTheFaultsOfTheSandreEntities()
    {
        // 116 characters is one over the limit of 115, and longName[..61] is one over the limit of
        // 60 for the collect structure name.
        string longName = new('x', 116);
        var host = Start(
            """{"type":"Scenario","name":"No issuer"}""",
            $$$"""{"type":"SubContractor","name":"{{{longName}}}","properties":{"Code":"1"}}""",
            $$$"""{"type":"Lab","name":"{{{longName}}}","properties":{"Code":"2"}}""",
            """{"type":"Unit","name":"mg/L","properties":{"Dimension":{"Id":"Concentration"}}}""",
            """{"type":"Weir","name":"Bare weir"}""",
            """{"type":"Weir","name":"Coded weir","attachedProperties":{"SandreOverflowProperties":{"Name":" ","Code":"PM","Variables":[{"Name":"NH4","Unit":"mg/L","TimeSeries":[]}]}}}""",
            $$$"""{"type":"CollectStructure","name":"{{{longName[..61]}}}","properties":{"Code":"C","MeasuringPoints":["Bare weir","Coded weir"]}}""");
        var variable = host.Store.Find("Coded weir").GetAttachedProperty<SandreOverflowProperties>().Variables[0];
        // A volume quantity on a series whose variable uses mg/L, a concentration, raises the
        // unit-dimension warning.
        variable.TimeSeries.Quantity = new Quantity(StandardQuantities.Volume) { Unit = new Unit { Name = "m3", Dimension = new UnitDimension { Id = "Volume" } } };

        // The area spillover model the sewage discharge auto-configurator adds reports its own warning.
        var lines = (await Run(host, "validate")).Replace("\r", string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries).Where(l => !l.StartsWith("Area spillover model: ", StringComparison.Ordinal));

        Assert.Equal(
            new[]
            {
                "No issuer: Error: No issuer: a required reference to a SubContractor is not set.",
                $"{longName}: Content: Name must not exceed 115 characters",
                $"{longName}: Error: Name must not exceed 115 characters",
                $"{longName[..61]}: Content: Name must not exceed 60 characters",
                $"{longName[..61]}: Content: Bare weir has no Sandre properties",
                $"{longName[..61]}: Content: The measuring point Coded weir requires a name",
                "SandreVariable NH4: Warning: The dimension of the unit mg/L differs from that of the series TimeSeries",
            },
            lines);
    }

    [Fact]
    public async Task ValidateReportsAWasteWithoutAggregationFunction()
    {
        var host = Start("""{"type":"CollectStructure","name":"Collection","properties":{"Code":"C","WasteCollection":[{"AggregationFunction":"None"}]}}""");

        // An aggregation function of None is an error for a waste.
        Assert.Contains($"SandreWaste: Error: {Text("AggregationRequired")}\n", (await Run(host, "validate")).Replace("\r", string.Empty));
    }

    [Fact]
    public async Task MenusShowBothSandreEntriesOnlyToAProfileWithTheExportPermissionWhenAScenarioExists()
    {
        var host = Start(Configuration);

        Assert.Equal(
            "profile: SandreExport\nSandreModule: Sandre export -> /sandre (Second, fa fa-pencil-alt; needs SandreExport)\nSandreModule: Sandre structure events -> /sandre/structure-events (Second, fa fa-solid fa-list; needs SandreExport)\n",
            (await Run(host, "menus", "SandreExport")).Replace("\r", string.Empty));
        Assert.Equal("profile: no permission\n", (await Run(host, "menus")).Replace("\r", string.Empty));
        // With no scenario, not even the export permission shows the menus.
        Assert.Empty(await Commands.MenusAsync(Start("""{"type":"Folder","name":"Empty"}"""), new[] { "SandreExport" }));
        // The configured profile has the permission, so there are three lines: the profile line
        // and the two menu entries.
        Assert.Equal(3, (await Run(Start(Configuration.Append("""{"type":"UserProfile","name":"Exporter","properties":{"Permissions":["SandreExport"]}}""").ToArray()), "menus")).Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
    }

    [Fact]
    public void AccreditationIsZeroWithoutAccreditedLabOneForAnAccreditedParameterAndTwoOtherwise()
    {
        var host = Start(Configuration);
        var settings = host.Store.GetSingleton<SandreSettings>();

        // Of the eight collection analyses, the two NH4 ones use Lab1, which is accredited for
        // Ammonium, so they get 1. The others have no lab and get 0.
        Assert.Equal(new[] { "1", "1", "0", "0", "0", "0", "0", "0" }, Export(host, Day, Day.AddDays(2)).Element(Fct + "SystemeCollecte").Descendants(Fct + "AccreAna").Select(a => a.Value));
        settings.Accreditations[0].Parameters.Clear();
        // Once Lab1 has no accredited parameters, the NH4 analyses still name a lab and get 2.
        Assert.Equal(new[] { "2", "2" }, Export(host, Day, Day.AddDays(2)).Element(Fct + "SystemeCollecte").Descendants(Fct + "AccreAna").Select(a => a.Value).Take(2));
    }

    [Fact]
    public void AWholeMonthWasteValueCoversTheMonthWithTheNearestPeriodCode()
    {
        // Day plus 31 days runs from 1 January to 1 February. The period code is 30, not 31, and
        // the value is still 10 + 15 + 7 = 32.
        var values = Export(Start(Configuration), Day, Day.AddDays(31)).Element(Fct + "SystemeCollecte").Elements(Fct + "ValeurCaracteristiqueRejet").First();

        Assert.Equal(
            new[] { "2024-01-01", "2024-02-01", "30", "32" },
            new[] { "DateDebutPeriodeReference", "DateFinPeriodeReference", "PeriodeCalcul", "ValeurCaracteristique" }.Select(n => values.Element(Fct + n).Value));
    }

    [Fact]
    public void DailyValuesFollowTheLocalDaysOfThePlatform()
    {
        var host = Start(Configuration);
        // The time zone is registered after Start. The export reads ITimeService when it runs, so
        // it picks up this zone.
        host.Services.Register<ITimeService>(new TimeService(TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris")));
        ((RainArea)host.Store.Find("Network")).RawRainTimeSeries.SaveDataSamples(new[] { DataSampleHelper.CreateRaw(Day.AddHours(23.5), 3, true) });

        var collection = Export(host, Day, Day.AddDays(2)).Element(Fct + "SystemeCollecte");

        // In Paris a day starts at 23:00 UTC: the rain at 2024-01-01T23:30Z falls on 2 January (1 + 3), and the days
        // run to the end of the local 3 January.
        Assert.Equal(new[] { "1553 2024-01-01 4 0", "1553 2024-01-02 4 0", "1553 2024-01-03 0 0" }, Analyses(collection).Where(a => a.StartsWith("1553", StringComparison.Ordinal)));
        // The waste samples at 06:00Z and 18:00Z are 07:00 and 19:00 in Paris, so both stay on 1
        // January (25). The whole-period value still starts on 1 January.
        Assert.Equal(new[] { "2024-01-01 32", "2024-01-01 25", "2024-01-02 7" }, collection.Elements(Fct + "ValeurCaracteristiqueRejet").Select(v => v.Element(Fct + "DateDebutPeriodeReference").Value + " " + v.Element(Fct + "ValeurCaracteristique").Value));
    }

    [Fact]
    public void AWeirWithoutRainAreaExportsItsOtherAnalysesWithoutRain()
    {
        // Without Network as its parent, Weir A has no rain area. The rain analyses (1553) are
        // dropped and the others remain.
        var host = Start(Configuration.Select(c => c.Replace("\"name\":\"Weir A\",\"parent\":\"Network\",", "\"name\":\"Weir A\",")).ToArray());

        Assert.Equal(new[] { "1782 2024-01-01 90 0", "1552 2024-01-01 120 0", "1782 2024-01-02 10 0", "1552 2024-01-02 80 0" }, Analyses(Export(host, Day, Day.AddDays(2)).Element(Fct + "SystemeCollecte")).Where(a => !a.StartsWith("1335", StringComparison.Ordinal)));
    }

    [Fact]
    public async Task AVariableWithoutParameterFailsTheExport()
    {
        var host = Start(Configuration);
        // The download request still returns a task. The missing parameter only fails the file
        // request.
        host.Store.Find("Weir A").GetAttachedProperty<SandreOverflowProperties>().Variables[0].Parameter = null;
        await using var web = await Commands.StartWebAsync(host, "http://127.0.0.1:0");
        using var http = Client(web);

        var task = await (await http.PostAsJsonAsync("api/sandre/report/download", new { startTime = Day, endTime = Day.AddDays(2), id = host.Store.GetEntities<Scenario>().Single().Id, finality = 1 })).Content.ReadFromJsonAsync<JsonElement>();
        var file = await http.GetAsync($"api/files/{task.GetProperty("id").GetString()}");

        Assert.Equal(HttpStatusCode.InternalServerError, file.StatusCode);
        Assert.Contains(Text("MissingSandreParameterExceptionMessage"), await file.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task AScenarioWithoutIssuerExportsThePlantAnalysesWithoutProducer()
    {
        // Removing the issuer must not drop the plant analyses; only the producer element goes.
        var host = Start(Configuration.Select(c => c.Replace("\"Issuer\":\"Metropole\",", string.Empty)).ToArray());
        await using var web = await Commands.StartWebAsync(host, "http://127.0.0.1:0");
        using var http = Client(web);

        var task = await (await http.PostAsJsonAsync("api/sandre/report/download", new { startTime = Day, endTime = Day.AddDays(2), id = host.Store.GetEntities<Scenario>().Single().Id, finality = 1 })).Content.ReadFromJsonAsync<JsonElement>();
        using var zip = new ZipArchive(await (await http.GetAsync($"api/files/{task.GetProperty("id").GetString()}")).Content.ReadAsStreamAsync());
        var plant = XDocument.Load(zip.Entries[0].Open()).Root.Element(Fct + "OuvrageDepollution");

        Assert.Equal(new[] { "1552 2024-01-01 5000 0", "1552 2024-01-02 5200 0" }, Analyses(plant));
        Assert.Empty(plant.Descendants(Fct + "Producteur"));
    }

    [Fact]
    public void ADayWithSeveralEventSamplesIsFlaggedAsAnError()
    {
        var host = Start(Configuration);
        var series = ((SewageStructure)host.Store.Find("Plant")).EventTimeSeries;
        // A second sample on 2 January at 12:00 sits beside the sample at 00:00. It yields one row
        // in error, and that row still shows the first value, 2.
        series.SaveDataSamples(new[] { DataSampleHelper.CreateRaw(Day.AddDays(1).AddHours(12), 5, true) });

        var events = host.Services.GetService<ISandreManager>().GetStructureEvents(new StructureEventsContext { Start = Day, End = Day.AddDays(3), EntityId = Guid.Parse(FolderId) }).ToClient().Events;

        var row = Assert.Single(events);
        Assert.Equal((Text("StatusError"), "red", Text("ErrorMultipleEventsOnSameDay"), "2"), (row.Status, row.StatusIconColor, row.StatusIconTooltip, row.Event));
    }

    /// <summary>
    /// This is the Sandre resource set; the configurator label at 261 uses MonitoringResources
    /// instead.
    /// </summary>
    private static readonly ResourceManager Resources = new("FendaVia.Influx.Monitoring.Sandre.SandreResource", typeof(SandreParameter).Assembly);

    /// <summary>
    /// The invariant culture keeps the expected texts independent of the machine's culture.
    /// </summary>
    private static string Text(string key) => Resources.GetString(key, CultureInfo.InvariantCulture);

    /// <summary>
    /// The address comes from web.Urls because port 0 only binds to a real port at start.
    /// </summary>
    private static HttpClient Client(WebApplication web) => new() { BaseAddress = new Uri(web.Urls.First()), Timeout = TimeSpan.FromSeconds(60) };

    /// <summary>The export of the scenario through the serializer, with the services the host registered.</summary>
    private static XElement Export(PlatformHost host, DateTime start, DateTime end)
    {
        var services = host.Services;
        // The finality is always 1 here, and the serializer gets the same services that the host
        // registered.
        var bytes = new SandreSerializer(host.Store.GetEntities<Scenario>().Single(), 1, start, end, services.GetService<ITimeService>(), host.Store, services.GetService<IHierarchyService>(), services.GetService<ITimeSeriesDataContainerManager>(), services.GetService<IDataSamplesCommentManager>()).Serialize();
        return XDocument.Parse(System.Text.Encoding.UTF8.GetString(bytes)).Root;
    }

    /// <summary>Each analysis of the structure: parameter, date, result and accreditation (and remark for one parameter).</summary>
    private static string[] Analyses(XElement structure, string withRemark = null)
        => structure.Descendants(Fct + "Analyse").Select(a =>
        {
            string parameter = a.Element(Fct + "Parametre").Value;
            string text = $"{parameter} {a.Element(Fct + "DateAnalyse").Value} {a.Element(Fct + "RsAnalyse").Value} {a.Element(Fct + "AccreAna").Value}";
            // A null withRemark matches no parameter, because an element's value is never null.
            return parameter == withRemark ? text + " rem " + a.Element(Fct + "CdRemAnalyse").Value : text;
        }).ToArray();

    private static string[] Events(ClientStructureEvents events)
        => events.Events.Select(e => $"{e.StructureName} {e.Start.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)} {e.Event} {e.Comment}").ToArray();
}
