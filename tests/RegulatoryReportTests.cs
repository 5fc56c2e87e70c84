/*
 * Covers regulatory reporting on a collection sewage system named "Network". Its attached
 * regulatory properties name a plant, two weirs as overflows and the COD pollutant, while its
 * WetWeather series makes day 1 dry, day 2 wet and day 3 dry. The configuration is started through
 * TestPlatform. Records are AttachedEntityMapping entities tagged "RegulatoryReports", optionally
 * with a role and pollutant suffix. Tests find a record by owner name and tag, then read its first
 * daily values as numbers, or compare the text of the save, validate, publication, configurator
 * and client commands. Expected values trace back to the constant flows of 100, 90 and 10 and to
 * the concentrations.
 */
using System.Globalization;
using FendaVia.Influx.Monitoring.RegulatoryReport;
using static Monitoring.Tests.TestPlatform;

namespace Monitoring.Tests;

/// <summary>
/// MonitoringRegulatoryReportModule: the regulatory properties of a collection sewage system and their save (the
/// regulatory records of its overflows, flow meters and plant), the records' computed series, the Weirs publication,
/// the configurator builders and the validation.
/// </summary>
public class RegulatoryReportTests
{
    /// <summary>
    /// These outputs are compared with their own line ends left in place, so expected text joins
    /// lines with the platform newline.
    /// </summary>
    private static readonly string Nl = Environment.NewLine;

    /// <summary>Samples at hours from 2024-01-01, as configuration JSON.</summary>
    private static string At(params (double Hours, double Value)[] samples)
        => "[" + string.Join(",", samples.Select(s => $"[\"{Day.AddHours(s.Hours):yyyy-MM-ddTHH:mm:ssZ}\",{s.Value.ToString(CultureInfo.InvariantCulture)}]")) + "]";

    /// <summary>
    /// By default the reporting is enabled for plant "Plant", overflows Weir A and Weir B, and
    /// pollutant COD. The result is the attached property JSON fragment.
    /// </summary>
    private static string Properties(string properties = "\"Enable\":true,\"WasteWaterTreatmentPlant\":\"Plant\",\"Overflows\":[{\"Overflow\":\"Weir A\"},{\"Overflow\":\"Weir B\"}],\"Pollutants\":[\"COD\"]")
        => $"\"attachedProperties\":{{\"CollectionSewageSystemRegulatoryProperties\":{{{properties}}}}}";

    /// <summary>Dry, wet, dry.</summary>
    private static string Network(string properties = null, string weather = null)
        => $"{{\"type\":\"CollectionSewageSystem\",\"name\":\"Network\",\"attached\":{{\"WetWeather\":{weather ?? At((0, 0), (24, 1), (48, 0))}}},{properties ?? Properties()}}}";

    /// <summary>
    /// Places the weir under Network with the given overflow states. Each flow value comes from
    /// flow(i) for each index of Series; the lambdas below read i as hours from the first day's
    /// midnight.
    /// </summary>
    private static string Weir(string name, string overflow, Func<int, double> flow)
        => $"{{\"type\":\"Weir\",\"name\":\"{name}\",\"parent\":\"Network\",\"series\":{{\"OverflowTimeSeries\":{overflow},\"FlowTimeSeries\":{Series(73, i => flow(i))}}}}}";

    /// <summary>
    /// Meters hang under Plant with a constant flow.
    /// </summary>
    private static string Meter(string name, double flow) => $"{{\"type\":\"FlowMeter\",\"name\":\"{name}\",\"parent\":\"Plant\",\"series\":{{\"FlowTimeSeries\":{Series(73, _ => flow)}}}}}";

    /// <summary>
    /// A measured concentration of COD, attached to its owner under the "RegulatoryReports_COD"
    /// tag. The type picks either the flow meter record or the overflow record.
    /// </summary>
    private static string Concentration(string type, string owner, string samples)
        => $"{{\"type\":\"{type}\",\"name\":\"COD at {owner}\",\"attachedTo\":\"{owner}\",\"tag\":\"RegulatoryReports_COD\",\"properties\":{{\"Pollutant\":\"COD\"}},\"series\":{{\"MeasuredConcentrationTimeSeries\":{samples}}}}}";

    /// <summary>
    /// Weir A spills 300 an hour from 08:00 to 12:00 on the wet day; Weir B, upstream of the plant, 100 an hour from
    /// 10:00 to 12:00 on the first dry day. The plant takes 100 an hour, treats 90 and bypasses 10.
    /// </summary>
    private static readonly string[] Configuration =
    {
        Network(),
        "{\"type\":\"RegulatoryPollutant\",\"name\":\"COD\"}",
        Weir("Weir A", At((0, 0), (32, 1), (36, 0)), h => h is >= 32 and <= 35 ? 300 : 0),
        Weir("Weir B", At((0, 0), (10, 1), (12, 0)), h => h is 10 or 11 ? 100 : 0),
        "{\"type\":\"WasteWaterTreatmentPlant\",\"name\":\"Plant\",\"parent\":\"Network\",\"properties\":{\"Inflows\":[\"Inlet\"],\"Outflows\":[\"Outlet\"],"
            + "\"ByPasses\":[\"Bypass\"],\"UpStreamOverflows\":[\"Weir B\"]},\"series\":{\"AvailableCapacityTimeSeries\":" + At((0, 0.05)) + "}}",
        Meter("Inlet", 100),
        Meter("Outlet", 90),
        Meter("Bypass", 10),
        Concentration("RegulatoryPollutantFlowmeter", "Inlet", At((6, 0.5), (30, 0.5), (54, 0.5))),
        Concentration("RegulatoryPollutantFlowmeter", "Outlet", At((6, 0.05), (30, 0.05), (54, 0.05))),
        Concentration("RegulatoryPollutantFlowmeter", "Bypass", At((30, 0.3))),
        Concentration("RegulatoryPollutantOverflow", "Weir A", At((33, 0.2))),
    };

    /// <summary>
    /// Single throws when no mapping, or more than one, matches owner and tag, so each lookup also
    /// asserts uniqueness.
    /// </summary>
    private static T Record<T>(Monitoring.Host.PlatformHost host, string owner, string tag = "RegulatoryReports") where T : class
        => host.Store.GetEntities<AttachedEntityMapping<T>>().Single(m => m.OwnerEntity.Name == owner && m.Tag == tag).Entity;

    /// <summary>
    /// Daily samples from Day over the given number of days, rounded to 6 decimals so that computed
    /// sums compare exactly. Missing samples become NaN.
    /// </summary>
    private static double[] Days(ScalarTimeSeries series, int days = 3)
        => series.GetDataSamples(Day, Day.AddDays(days)).Select(s => s.IsMissing ? double.NaN : Math.Round(s.Value, 6)).ToArray();

    [Fact]
    public async Task SaveCreatesTheRecordsOfEachOverflowFlowMeterAndThePlantOnce()
    {
        var host = Start(Configuration);

        string saved = await Run(host, "save");

        // The owner's record under the plain tag carries its volumes.
        Assert.Contains($"Weir A: attached RegulatoryOverflow \"Regulatory data\" on Weir A [RegulatoryReports]", saved);
        Assert.Contains($"Inlet: attached RegulatoryFlowmeter \"Regulatory data\" on Inlet [RegulatoryReports]", saved);
        Assert.Contains("Weir B: attached RegulatoryPollutantOverflow \"Pollutant data COD\" on Weir B [RegulatoryReports_COD]", saved);
        Assert.Contains("Plant: attached RegulatoryPollutantEfficiencyWasteWaterTreatmentPlant \"Regulatory efficiency COD\" on Plant [RegulatoryReports_Efficiency_COD]", saved);
        // Plant records are tagged by role and pollutant, as in Efficiency_COD,
        // UpstreamOverflow_COD and ByPass_COD.
        Assert.Contains("Plant: attached RegulatoryPollutantWasteWaterTreatmentPlant \"Upstream overflows: pollutant data COD\" on Plant [RegulatoryReports_UpstreamOverflow_COD]", saved);
        // Two overflows and three meters with their pollutant record each, the plant, its efficiency and one record
        // per flow type it has (no external inflow): saving again finds them all.
        Assert.Equal(16, host.Store.GetEntities<AttachedEntityMapping>().Count());
        // 4 overflow records + 6 meter records + plant and efficiency 2 + 4 flow types (inflow,
        // outflow, bypass, upstream overflow) = 16, and this save adds none of them again.
        Assert.DoesNotContain("(created)", saved);
        // The bypass-tagged record has its FlowType set to ByPass.
        Assert.Equal(FlowType.ByPass, Record<RegulatoryPollutantWasteWaterTreatmentPlant>(host, "Plant", "RegulatoryReports_ByPass_COD").FlowType);
    }

    [Fact]
    public void DisabledPropertiesCreateNothingAndOverridePollutantsMustBeTheSystems()
    {
        // Enable is false, even though a plant and an overflow are named.
        var disabled = Start(
            Network(Properties("\"Enable\":false,\"WasteWaterTreatmentPlant\":\"Plant\",\"Overflows\":[{\"Overflow\":\"Weir A\"}]")),
            Configuration[2],
            "{\"type\":\"WasteWaterTreatmentPlant\",\"name\":\"Plant\",\"parent\":\"Network\"}");
        // Weir A overrides its pollutants with NH4, which is not in the system's list; Weir B
        // overrides with COD, which is. No plant is named.
        var overridden = Start(
            Network(Properties("\"Enable\":true,\"Pollutants\":[\"COD\"],\"Overflows\":[{\"Overflow\":\"Weir A\",\"OverrideConfiguration\":true,\"Pollutants\":[\"NH4\"]},{\"Overflow\":\"Weir B\",\"OverrideConfiguration\":true,\"Pollutants\":[\"COD\"]}]")),
            "{\"type\":\"RegulatoryPollutant\",\"name\":\"COD\"}",
            "{\"type\":\"RegulatoryPollutant\",\"name\":\"NH4\"}",
            Configuration[2],
            Configuration[3]);

        Assert.Empty(disabled.Store.GetEntities<AttachedEntityMapping>());
        // Weir A gets no record at all, not even its regulatory data. Mapping names read
        // "owner/tag".
        Assert.Equal(new[] { "Weir B/RegulatoryReports", "Weir B/RegulatoryReports_COD" }, overridden.Store.GetEntities<AttachedEntityMapping>().Select(m => m.Name));
    }

    [Fact]
    public async Task ValidationNeedsAWeatherSeriesAndAPlantForPollutants()
    {
        // Renaming the empty WetWeather attachment to "Rain" leaves the system with no weather
        // series, and the properties name no plant.
        var host = Start(Network(Properties("\"Enable\":true,\"Overflows\":[{\"Overflow\":\"Weir A\"}],\"Pollutants\":[\"COD\"]"), "[]").Replace("\"WetWeather\":[]", "\"Rain\":[]"), Configuration[1], Configuration[2]);

        string errors = await Run(host, "validate");

        Assert.Contains("Network: InvalidProperty: Weather context is required to compute yearly pollutant mass." + Nl + "Network: InvalidProperty: Regulatory waste water treatment plant is required", errors);
        // Each record that needs the weather reports the same error on its own.
        Assert.Contains("Regulatory data: Error: Unable to find weather context time series within sewage system and overflow", errors);
        Assert.Contains("Pollutant data COD: Error: Unable to find weather context time series within sewage system and overflow", errors);
        // The full configuration passes this validation.
        Assert.DoesNotContain("Weather context", await Run(Start(Configuration), "validate"));
    }

    [Fact]
    public async Task PublicationGivesTheNineDailySeriesOfEachWeir()
    {
        var host = Start(Configuration);

        string published = await Run(host, "publication", "2024-01-01T00:00:00Z", "2024-01-04T00:00:00Z");

        // Expected text for one published property: a header line, then one line per day of the
        // window, holding that day's midnight and the value.
        string Lines(string weir, string property, params int[] values)
            => $"  {weir}.{property}" + string.Concat(values.Select((v, i) => $"{Nl}  {Day.AddDays(i):yyyy-MM-ddTHH:mm:ssZ} {v}"));

        // Weir A: 4 h at 300 on the wet day; Weir B: 2 h at 100 on the first (dry) day.
        Assert.Contains(Lines("Weir A", "OverflowVolume", 0, 1200, 0) + Nl + Lines("Weir A", "OverflowDuration", 0, 14400, 0) + Nl
            + Lines("Weir A", "DryWeatherOverflowDuration", 0, 0, 0) + Nl + Lines("Weir A", "DryWeatherOverflowVolume", 0, 0, 0) + Nl
            + Lines("Weir A", "WetWeatherOverflowDuration", 0, 14400, 0) + Nl + Lines("Weir A", "WetWeatherOverflowVolume", 0, 1200, 0) + Nl
            + Lines("Weir A", "IsDryWeatherOverflowDay", 0, 0, 0) + Nl + Lines("Weir A", "IsOverflowDay", 0, 1, 0) + Nl
            + Lines("Weir A", "IsWetWeatherOverflowDay", 0, 1, 0), published);
        // Weir B spills 2 h at 100 = 200 on day 1, which is dry.
        Assert.Contains(Lines("Weir B", "DryWeatherOverflowVolume", 200, 0, 0), published);
        Assert.Contains(Lines("Weir B", "IsDryWeatherOverflowDay", 1, 0, 0), published);
    }

    [Fact]
    public async Task ConfiguratorShowsTheSewageSystemFormTheHierarchyAndTheMappings()
    {
        string configurator = await Run(Start(Configuration), "configurator");

        Assert.Contains("form SewageSystem (Hide): EventTimeSeries, Overflows, Pollutants, WasteWaterTreatmentPlant, WeatherContextTimeSeries", configurator);
        // RegulatoryPollutant may close the hierarchy line, so either a comma or a line end may
        // follow it.
        Assert.Matches(@"hierarchy Folder > SewageSystem, RegulatoryPollutant(,|\r?\n)", configurator);
        Assert.Contains("hierarchy SewageSystem > RegulatoryPollutant" + Nl, configurator);
        Assert.Contains("  object AttachedEntityMapping<RegulatoryPollutantFlowmeter>" + Nl + "  attached property CollectionSewageSystemRegulatoryProperties on CollectionSewageSystem", configurator);
    }

    [Fact]
    public async Task ThePlantsDetailsShowItsVolumesByWeatherAndOneSectionPerPollutant()
    {
        // A collection sewage system without regulatory properties is passed over.
        var host = Start(Configuration.Append("{\"type\":\"CollectionSewageSystem\",\"name\":\"Other network\"}").ToArray());

        // The plant's view at noon on the wet day.
        string details = await Run(host, "client", "Plant", "2024-01-02T12:00:00Z");

        // 2400 = 24 hours at the inlet's 100 on the wet day.
        Assert.Contains("  section 10 Volumes" + Nl + "    chart horizon 7d" + Nl + "      group (unnamed) (stacked)" + Nl
            + "        series Pollutant elements between sewer overflow and waste water treatment plant in overflow wet weather overflow volume [cumulative, stackedColumn, Blue]: 2400 at 2024-01-02T00:00:00Z", details);
        Assert.Contains("        series Pollutant elements in overflow dry weather overflow volume [cumulative, stackedColumn, Orange]: 0 at 2024-01-02T00:00:00Z", details);
        // Inflow mass = 0.5 × 2400 = 1200. The upstream overflows' mass is printed "-", a missing
        // value on this day.
        Assert.Contains("  section 11 COD" + Nl + "    chart horizon 7d" + Nl + "      group Mass" + Nl + "        rain of Network (Hour): 0 over the day" + Nl
            + "        series Serie of the daily mass in pollutant (Upstream overflows) [cumulative, stackedColumn, Red]: - at 2024-01-02T00:00:00Z" + Nl
            + "        series Serie of the daily mass in pollutant (Inflows) [cumulative, stackedColumn, Blue]: 1200 at 2024-01-02T00:00:00Z", details);
        // Bypass mass = 0.3 × (10 × 24) = 72. Efficiency = 1 − (108 + 72) / 1200 = 0.85, where 108
        // = 0.05 × 2160 from the outlet.
        Assert.Contains("        series Serie of the daily mass in pollutant (Bypasses) [cumulative, stackedColumn, Orange]: 72 at 2024-01-02T00:00:00Z" + Nl
            + "      group Efficiency timeseries of the station in percentage" + Nl + "        series Efficiency timeseries of the station in percentage []: 0.85 at 2024-01-02T00:00:00Z", details);
    }

    [Fact]
    public async Task ThePlantsSectionsAreComposedOnceThoughBothModulesRegisterTheirComposer()
    {
        string[] details = (await Run(Start(Configuration), "client", "Plant", "2024-01-02T12:00:00Z")).Split(Nl);

        // Single asserts that exactly one line holds each heading.
        Assert.Single(details, line => line == "  section 10 Volumes");
        Assert.Single(details, line => line == "  section 11 COD");
    }

    [Fact]
    public async Task AnOverflowsDetailsShowItsRegulatoryDataAndPollutantsOnlyWithARecord()
    {
        var host = Start(Configuration);
        // Reporting disabled, so Weir A has no record.
        var bare = Start(Network(Properties("\"Enable\":false")), Configuration[2]);

        string details = await Run(host, "client", "Weir A", "2024-01-02T12:00:00Z");

        // Weir A spills 4 h at 300 = 1200 on day 2.
        Assert.Contains("  section 1 Regulatory data" + Nl + "    chart horizon 7d" + Nl + "      group (unnamed)" + Nl + "        series Serie of the daily volume spilled [Area]: 1200 at 2024-01-02T00:00:00Z", details);
        Assert.Contains("        series The source is a 0 or 1 time serie wich allow to know which elements is concerned with an overflow on wet weather day. [Area, Orange]: 1 at 2024-01-02T00:00:00Z", details);
        // Pollutant mass = 0.2 × 1200 = 240, from the concentration sampled during the wet spill.
        Assert.Contains("  section 2 Regulatory Pollutant" + Nl + "    chart horizon 7d" + Nl + "      group Rainfall" + Nl + "        rain of Network (Day): 0 over the day" + Nl
            + "      group COD" + Nl + "        series Serie of the daily mass in pollutant [Area]: 240 at 2024-01-02T00:00:00Z", details);
        // No regulatory section (MonitoringModule's rainfall section of the plant remains).
        Assert.DoesNotContain(" Regulatory", await Run(bare, "client", "Weir A", "2024-01-02T12:00:00Z"));
    }

    [Fact]
    public void OverflowRecordsCarryTheStateIntoTheDayAndClipDurationsToIt()
    {
        // Spilling from 22:00 on the first day to 02:00 on the second, from 10:00 to 11:30 on the second and from
        // 12:00 on the third on.
        var spills = At((0, 0), (22, 1), (26, 0), (34, 1), (35.5, 0), (60, 1));
        // Weir B stops at midnight and spills again from 10:00 to 11:00 on the second day, then from 22:00 to the
        // third day's midnight.
        var stops = At((0, 0), (22, 1), (24, 0), (34, 1), (35, 0), (46, 1), (48, 0));
        // Both weirs have zero flow, and no concentration is configured. Indexes 4–7 are the plant
        // and its three meters.
        var host = Start(Network(), Configuration[1], Weir("Weir A", spills, _ => 0), Weir("Weir B", stops, _ => 0), Configuration[4], Configuration[5], Configuration[6], Configuration[7]);
        var overflow = Record<RegulatoryOverflow>(host, "Weir A");

        // Day 1: 22:00–24:00 = 7200. Day 2: 00:00–02:00 = 7200, plus 10:00–11:30 = 5400. Day 3:
        // 12:00–24:00 = 43200.
        Assert.Equal(new[] { 7200d, 7200 + 5400, 43200 }, Days(overflow.OverflowDurationTimeSeries));
        // The second day starts in a spill that goes on until 02:00, so it is an overflow day too.
        Assert.Equal(new[] { 1d, 1, 1 }, Days(overflow.IsOverflowDayTimeSeries));
        // Days 1 and 3 are dry and both have spills; day 2 is wet.
        Assert.Equal(new[] { 1d, 0, 1 }, Days(overflow.IsDryWeatherOverflowDayTimeSeries));
        Assert.Equal(new[] { 0d, 1, 0 }, Days(overflow.IsWetWeatherOverflowDayTimeSeries));
        // 7200 + 5400 = 12600 seconds on the wet day, none on the dry ones.
        Assert.Equal(new[] { 0d, 12600, 0 }, Days(overflow.WetWeatherOverflowDurationTimeSeries));
        // A stop at midnight leaves the day without overflow unless it spills again in the day.
        Assert.Equal(new[] { 1d, 1, 0 }, Days(Record<RegulatoryOverflow>(host, "Weir B").IsOverflowDayTimeSeries));
    }

    [Fact]
    public void AnOverflowRecordsDailyVolumeKeepsASpillAcrossAMidnightWithoutASample()
    {
        // 0 at 21:00, 90 from 22:00 to 02:00, 0 at 03:00: 45 + 180 on each side of midnight.
        var weir = Weir("Weir A", At((0, 0), (22, 1), (27, 0)), _ => 0).Replace(Series(73, _ => 0), At((0, 0), (21, 0), (22, 90), (26, 90), (27, 0), (72, 0)));
        var host = Start(Network(), Configuration[1], weir, Weir("Weir B", At((0, 0)), _ => 0), Configuration[4], Configuration[5], Configuration[6], Configuration[7]);

        // The volume integrates linearly between samples. Day 1: ramp 0→90 from 21:00 to 22:00 =
        // 45, plus 90 × 2 h = 180, giving 225. Day 2: 90 × 2 h = 180, plus ramp 90→0 from 02:00 to
        // 03:00 = 45, giving 225. The spill state spans midnight with no sample at 24:00.
        Assert.Equal(new[] { 225d, 225, 0 }, Days(Record<RegulatoryOverflow>(host, "Weir A").OverflowVolumeTimeSeries));
    }

    [Fact]
    public void FlowMeterAndPlantRecordsSplitTheDailyVolumesByWeather()
    {
        var host = Start(Configuration);
        var inlet = Record<RegulatoryFlowmeter>(host, "Inlet");
        var plant = Record<RegulatoryWasteWaterTreatmentPlant>(host, "Plant");

        // 100 × 24 = 2400 each day.
        Assert.Equal(new[] { 2400d, 2400, 2400 }, Days(inlet.VolumeTimeSeries));
        // Only the dry days 1 and 3 count as dry weather volume.
        Assert.Equal(new[] { 2400d, 0, 2400 }, Days(inlet.DryWeatherVolumeTimeSeries));
        // Outlet 90 × 24 = 2160 on the wet day.
        Assert.Equal(new[] { 0d, 2160, 0 }, Days(plant.OutflowWetWeatherOverflowVolumeTimeSeries));
        // Weir B, upstream of the plant, spills 200 on dry day 1.
        Assert.Equal(new[] { 200d, 0, 0 }, Days(plant.UpstreamDryWeatherOverflowVolumeTimeSeries));
        // No external inflow: its sums are disabled.
        Assert.True(plant.ExternalInflowDryWeatherOverflowVolumeTimeSeries.IsDisabled);
        Assert.Empty(Days(plant.ExternalInflowDryWeatherOverflowVolumeTimeSeries));
    }

    [Fact]
    public void PollutantRecordsComputeMassesConcentrationsAndTheEfficiency()
    {
        var host = Start(Configuration);
        var inlet = Record<RegulatoryPollutantFlowmeter>(host, "Inlet", "RegulatoryReports_COD");
        var weirA = Record<RegulatoryPollutantOverflow>(host, "Weir A", "RegulatoryReports_COD");
        var plantInflow = Record<RegulatoryPollutantWasteWaterTreatmentPlant>(host, "Plant", "RegulatoryReports_Inflow_COD");
        // The efficiency record is tagged separately from the per-flow-type plant records.
        var efficiency = Record<RegulatoryPollutantEfficiencyWasteWaterTreatmentPlant>(host, "Plant", "RegulatoryReports_Efficiency_COD");

        // 0.5 x 2400 a day, in the split of the day's weather.
        Assert.Equal(new[] { 1200d, 1200, 1200 }, Days(inlet.DailyMassTimeSeries));
        // The wet weather mass appears on day 2 only.
        Assert.Equal(new[] { 0d, 1200, 0 }, Days(inlet.DailyWetWeatherMassTimeSeries));
        // Days with a count of 1 reads only the first day of the yearly series.
        Assert.Equal(new[] { 1200d }, Days(inlet.YearlyMassTimeSeries, 1));
        Assert.Equal(new[] { 0.5d }, Days(inlet.YearlyConcentrationTimeSeries, 1));
        // Weir A: 0.2 x 1200 on the wet day.
        Assert.Equal(240, Days(weirA.DailyWetWeatherMassTimeSeries)[1]);
        Assert.Equal(new[] { 0.2d }, Days(weirA.YearlyWetWeatherConcentrationTimeSeries, 1));
        // Plant inflow mass matches the inlet: 0.5 × 2400.
        Assert.Equal(new[] { 1200d, 1200, 1200 }, Days(plantInflow.DailyMassTimeSeries));
        Assert.Equal(new[] { 0.5d, 0.5, 0.5 }, Days(plantInflow.DailyConcentrationTimeSeries));
        // 1 - (out 108 + bypass 0.3 x 240) / in 1200 on the wet day; the bypass has no concentration on the dry days.
        Assert.Equal(new[] { 1 - (108d / 1200), 1 - (180d / 1200), 1 - (108d / 1200) }, Days(efficiency.EfficiencyTimeSeries));
    }

    [Fact]
    public void OnlyElementsOutsideThePlantFallBackOnTheYearlyMass()
    {
        // Dry days; the inlet and Weir A (not upstream of the plant) are measured on the first day only.
        var host = Start(
            Network(weather: At((0, 0))),
            Configuration[1],
            Weir("Weir A", At((0, 0), (10, 1), (14, 0), (34, 1), (38, 0)), h => h % 24 is >= 10 and <= 13 ? 300 : 0),
            Weir("Weir B", At((0, 0)), _ => 0),
            Configuration[4], Configuration[5], Configuration[6], Configuration[7],
            Concentration("RegulatoryPollutantFlowmeter", "Inlet", At((6, 0.5))),
            Concentration("RegulatoryPollutantOverflow", "Weir A", At((11, 0.2))));

        // The inlet, inside the plant, has no concentration on day 2, so day 2 stays missing
        // (NaN). Weir A repeats day 1's 0.2 × 1200 = 240 on day 2 through its yearly mass. Weir A
        // spills 10:00–14:00 at 300 each day, because of h % 24.
        Assert.Equal(new[] { 1200d, double.NaN }, Days(Record<RegulatoryPollutantFlowmeter>(host, "Inlet", "RegulatoryReports_COD").DailyDryWeatherMassTimeSeries, 2));
        Assert.Equal(new[] { 240d, 240 }, Days(Record<RegulatoryPollutantOverflow>(host, "Weir A", "RegulatoryReports_COD").DailyDryWeatherMassTimeSeries, 2));
    }

    [Fact]
    public void AnUnmeasuredElementOutsideThePlantTakesThePlantsYearlyConcentrationAsAMass()
    {
        // Weir A, not upstream of the plant, spills 1200 on the wet day and is never measured; the plant's inflow is
        // given 0.4 for the year.
        var host = Start(Configuration.Take(8).Append("{\"type\":\"RegulatoryPollutantWasteWaterTreatmentPlant\",\"name\":\"COD inflow\",\"attachedTo\":\"Plant\","
            + "\"tag\":\"RegulatoryReports_Inflow_COD\",\"properties\":{\"Pollutant\":\"COD\",\"FlowType\":\"Inflow\"},\"series\":{\"YearlyConcentrationTimeSeries\":" + At((0, 0.4)) + "}}").ToArray());
        var weirA = Record<RegulatoryPollutantOverflow>(host, "Weir A", "RegulatoryReports_COD");

        // 0.4 × 1200 = 480, from Weir A's one wet day spill.
        Assert.Equal(new[] { 480d }, Days(weirA.YearlyMassTimeSeries, 1));
        Assert.Equal(new[] { 0.4d }, Days(weirA.YearlyConcentrationTimeSeries, 1));
        // The mass falls on day 2, the wet day of the spill.
        Assert.Equal(new[] { 0d, 480, 0 }, Days(weirA.DailyWetWeatherMassTimeSeries));
    }

    [Fact]
    public async Task SewageSystemsSaveTheirRecordsAndMayNotShareAnOverflow()
    {
        // Plain sewage systems carry their overflows and weather series as properties and series,
        // not as attached regulatory properties.
        string System(string name, string overflow) => $"{{\"type\":\"SewageSystem\",\"name\":\"{name}\",\"properties\":{{\"Overflows\":[{{\"Overflow\":\"{overflow}\"}}],\"Pollutants\":[\"COD\"]}},"
            + $"\"series\":{{\"WeatherContextTimeSeries\":{At((0, 0))}}}}}";
        // North and South both list Weir A. The area named Network is only the weirs' parent, and
        // Weir B is in no system.
        var host = Start("{\"type\":\"Area\",\"name\":\"Network\"}", Configuration[1], Configuration[2], Configuration[3], System("North", "Weir A"), System("South", "Weir A"));

        // Saving North alone creates Weir A's pollutant record, reported with "(created)".
        string saved = await Run(host, "save", "North");
        string errors = await Run(host, "validate");

        Assert.Contains("Weir A: attached RegulatoryPollutantOverflow \"Pollutant data COD\" on Weir A [RegulatoryReports_COD] (created)", saved);
        // The duplicate overflow is reported on each system that lists it.
        Assert.Contains("North: DataBaseError: Overflow [Weir A] is defined in more than one sewage system.", errors);
        Assert.Contains("South: DataBaseError: Overflow [Weir A] is defined in more than one sewage system.", errors);
        Assert.DoesNotContain("Weir B", saved);
    }

    [Fact]
    public async Task ARecordWhoseOverflowHasNoStateSeriesIsDisabledAndReported()
    {
        // Removes only Weir A's overflow state series; its record still gets created.
        var host = Start(Configuration.Select(e => e.Replace("\"OverflowTimeSeries\":" + At((0, 0), (32, 1), (36, 0)) + ",", string.Empty)).ToArray());

        string errors = await Run(host, "validate");

        Assert.Contains("Regulatory data (RegulatoryOverflow on Weir A): ArgumentException: A computed series and each of its inputs must exist.", errors);
        // The disabled series reads no samples.
        Assert.Empty(Days(Record<RegulatoryOverflow>(host, "Weir A").WetWeatherOverflowVolumeTimeSeries));
    }
}
