/*
 * Tests that build a platform host from JSON entity configurations, run its commands or compute
 * its indicators, and compare the results with hand-worked numbers. The string helpers assemble
 * configurations: Model and Coast are fixed entities, Weir and At build weirs and timed samples.
 * The reading helpers turn results into comparable values: ScalarValues, InstantValues, Attached
 * and Samples. Each test calls Start on its own configuration, and the Overflows and Plant
 * fixtures are reused across several tests. Most expected volumes are hourly trapezoid areas of
 * flow samples, with time counted in hours.
 */
using System.Globalization;
using FendaVia.Em2s.TimeSeries.ForecastData;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Monitoring.SewageDischarge.Entities;
using Monitoring.Host;
using static Monitoring.Tests.TestPlatform;

namespace Monitoring.Tests;

/// <summary>SewageDischargeModule (overflow indicators, area spillover model, its auto-configurators, settings and
/// configurator) and WasteWaterTreatmentPlantModule (plant volumes of the network, Wwtp publication).</summary>
public class SewageDischargeTests
{
    /// <summary>
    /// Turns on the sewer network, model-only and storm water computations, so tasks write all
    /// three families of spilled flow and volume series.
    /// </summary>
    private const string Flags = "\"SewerNetworkFlowAndVolumeComputationEnabled\":true,\"SewerNetworkModelOnlyFlowAndVolumeComputationEnabled\":true,\"StormWaterFlowAndVolumeComputationEnabled\":true";

    /// <summary>
    /// Doubled braces are literal JSON braces inside the interpolated string; the model gets a
    /// six-hour forecast horizon plus the three flags.
    /// </summary>
    private static readonly string Model = $"{{\"type\":\"AreaSpilloverModel\",\"name\":\"Model\",\"properties\":{{\"ForecastHorizon\":\"06:00:00\",{Flags}}}}}";

    /// <summary>
    /// The root area that Weir uses as its default parent.
    /// </summary>
    private static readonly string Coast = "{\"type\":\"CollectionSewageSystem\",\"name\":\"Coast\"}";

    /// <summary>Samples at the given hours of 2024-01-01, as configuration JSON.</summary>
    private static string At(params (double Hours, double Value)[] samples)
        => "[" + string.Join(",", samples.Select(s => $"[\"{Day.AddSeconds(Math.Round(s.Hours * 3600)):yyyy-MM-ddTHH:mm:ssZ}\",{s.Value.ToString(CultureInfo.InvariantCulture)}]")) + "]";

    /// <summary>
    /// The text in more is placed after the series object inside the same JSON object, so it must
    /// begin with a comma.
    /// </summary>
    private static string Weir(string name, string type, string series, string parent = "Coast", bool included = true, string more = "")
        => $"{{\"type\":\"Weir\",\"name\":\"{name}\",\"parent\":\"{parent}\",\"properties\":{{\"Type\":\"{type}\",\"IncludeInOverflowCalculation\":{(included ? "true" : "false")}}},\"series\":{{{series}}}{more}}}";

    /// <summary>The scalar indicator of the name (an instant one may share it).</summary>
    private static async Task<double[]> ScalarValues(PlatformHost host, string entity, string indicator, DateTime from, DateTime to)
    {
        // Fails here if the name matches no entity in the store.
        var target = host.Store.Find(entity);
        // Single throws unless exactly one scalar indicator of that name applies to the entity,
        // which keeps a same-named instant indicator from being picked.
        var samples = (IEnumerable<DataSample<double>>)await host.Indicators.ComputeAsync(host.Indicators.For(target, indicator).OfType<ScalarIndicator>().Single(), target, from, to);
        // Missing samples become NaN and values are rounded to six decimals, so arrays can be
        // compared exactly.
        return samples.Select(s => s.IsMissing ? double.NaN : Math.Round(s.Value, 6)).ToArray();
    }

    /// <summary>The named values of the instant indicator of the name (a scalar one may share it).</summary>
    private static async Task<Dictionary<string, double?>> InstantValues(PlatformHost host, string entity, string indicator, DateTime from, DateTime to)
    {
        var target = host.Store.Find(entity);
        // The instant indicator is chosen by type, since a scalar indicator can carry the same
        // name.
        var values = (IEnumerable<DoubleNamedValue>)await host.Indicators.ComputeAsync(host.Indicators.For(target, indicator).OfType<InstantIndicator>().Single(), target, from, to);
        // ToDictionary throws if two named values share a name.
        return values.ToDictionary(v => v.Name, v => v.Value);
    }

    /// <summary>
    /// Reads the series that an entity holds under the given tag; the tests use it for written
    /// results and for attached inputs.
    /// </summary>
    private static ScalarTimeSeries Attached(PlatformHost host, string entity, string tag) => host.Store.Find(entity).GetAttachedScalarTimeSeries(tag);

    /// <summary>Each sample as "HOURS VALUE", the hours counted from 2024-01-01.</summary>
    private static string[] Samples(IEnumerable<DataSample<double>> samples)
        => samples.Select(s => string.Create(CultureInfo.InvariantCulture, $"{(s.Time - Day).TotalHours} {Math.Round(s.Value, 6)}")).ToArray();

    /// <summary>
    /// For example, a sample at 04:30 with value 3.0833333 prints as "4.5 3.083333".
    /// </summary>
    private static string[] Samples(ScalarTimeSeries series) => Samples(series.AllSamples);

    [Fact]
    public async Task TasksSumTheCollectorWeirsFlowsAndIntegrateThemHourByHour()
    {
        // Two collector weirs sampled at different times, a storm weir, and weirs the area leaves out.
        var host = Start(
            Model,
            Coast,
            Weir("W1", "Collector", $"\"FlowTimeSeries\":{Series(6, i => new[] { 0, 2, 4, 4, 2, 0 }[i])}"),
            Weir("W2", "Collector", $"\"FlowTimeSeries\":{At((0.5, 2), (2.5, 2), (4.5, 2))}"),
            Weir("Storm", "StormWater", $"\"FlowTimeSeries\":{Series(3, _ => 8, 2)}"),
            Weir("Flap", "Flap", $"\"FlowTimeSeries\":{Series(6, _ => 100)}"),
            Weir("Excluded", "Collector", $"\"FlowTimeSeries\":{Series(6, _ => 100)}", included: false));

        // Runs the scheduled tasks, which write the model's results into series attached to the
        // area.
        string written = await Run(host, "tasks");

        Assert.Contains("task Model", written);
        // From 00:00, the first time every weir that reached back to the start had a value, each weir counts with its
        // last sample: W2 adds 2 from 00:30 on.
        Assert.Equal(new[] { "0 0", "0.5 2", "1 4", "2 6", "2.5 6", "3 6", "4 4", "4.5 4", "5 2" }, Samples(Attached(host, "Coast", "SewerNetworkSpilledFlow")));
        // The volumes are trapezoids of the flow above. Hour 0 is 0→2 over half an hour (0.5) plus
        // 2→4 over half an hour (1.5), giving 2. Hour 4 is 4 flat (2) plus 4→2 (1.5), giving 3.5.
        // No sample closes hour 5, so it has no volume.
        Assert.Equal(new[] { "0 2", "1 5", "2 6", "3 5", "4 3.5" }, Samples(Attached(host, "Coast", "VolumeOfSewerNetworkSpilledFlow")));
        // The storm weir is integrated on its own and gives a constant 8 per hour. The flap and
        // excluded weirs add nothing to either family, although their 100s would stand out.
        Assert.Equal(new[] { "0 8", "1 8", "2 8", "3 8" }, Samples(Attached(host, "Coast", "VolumeOfStormWaterSpilledFlow")));
        // What was recorded is computed once: a second run finds no change.
        Assert.Equal("task Model" + Environment.NewLine, await Run(host, "tasks", "Model"));
    }

    [Fact]
    public async Task ForecastRunsOfTheModelFlowGiveForecastFlowAndVolumeRuns()
    {
        var host = Start(
            Model,
            Coast,
            Weir("W1", "Collector", $"\"FlowTimeSeries\":{Series(6, i => new[] { 0, 2, 4, 4, 2, 0 }[i])},\"ModelFlowTimeSeries\":{Series(6, i => new[] { 0, 1, 3, 3, 1, 0 }[i])}",
                more: $",\"forecasts\":{{\"ModelFlowTimeSeries\":{{\"2024-01-01T04:00:00Z\":{At((4, 2), (5, 4), (6, 6), (7, 2), (8, 0))}}}}}"));

        // The forecasts command processes the forecast run of W1's model flow that starts at
        // 04:00.
        string forecasts = await Run(host, "forecasts");

        var flow = Attached(host, "Coast", "SewerNetworkSpilledFlow").Forecasts;
        // With one weir, the area's forecast flow repeats that weir's forecast samples.
        Assert.Equal(new[] { "4 2", "5 4", "6 6", "7 2", "8 0" }, Samples(flow[Day.AddHours(4)]));
        // Hour by hour up to the last forecast sample (the hour after it has nothing to close it).
        Assert.Equal(new[] { "4 3", "5 5", "6 4", "7 1", "8 0" }, Samples(Attached(host, "Coast", "VolumeOfSewerNetworkSpilledFlow").Forecasts[Day.AddHours(4)]));
        // The model-only series take the model flow for the observed part too.
        Assert.Equal(new[] { "0 0.5", "1 2", "2 3", "3 2", "4 0.5" }, Samples(Attached(host, "Coast", "VolumeOfSewerNetworkModelSpilledFlow")));
        // The command output lists each forecast run it wrote, by series and run time.
        Assert.Contains("Coast.VolumeOfSewerNetworkModelSpilledFlow forecast 2024-01-01T04:00:00Z", forecasts);
    }

    [Fact]
    public async Task AForecastRunOffTheHourIntegratesEachHourFromTheSignalAtItsStart()
    {
        // Observed flows are zero, so every volume in the 02:30 run comes from the forecast alone.
        var host = Start(
            Model,
            Coast,
            Weir("W1", "Collector", $"\"FlowTimeSeries\":{Series(3, _ => 0)},\"ModelFlowTimeSeries\":{Series(3, _ => 0)}", more: $",\"forecasts\":{{\"ModelFlowTimeSeries\":{{\"2024-01-01T02:30:00Z\":{At((2.5, 6), (3.5, 2), (4.5, 0))}}}}}"));

        await Run(host, "forecasts");

        // 03:00-04:00 from 4 (between 6 and 2) through 2 to 1; 04:00-04:30 from 1 to 0.
        Assert.Equal(new[] { "3 2.25", "4 0.25" }, Samples(Attached(host, "Coast", "VolumeOfSewerNetworkSpilledFlow").Forecasts[Day.AddHours(2.5)]));
    }

    [Fact]
    public async Task AnHourPartlyObservedIsCompletedWithTheLatestForecastAndMarkedEstimated()
    {
        // The last observed sample is at 04:20, and the model flow starts empty so that only the
        // forecast saved below feeds the completion.
        var host = Start(
            Model,
            Coast,
            Weir("W1", "Collector", $"\"FlowTimeSeries\":{At((0, 0), (1, 2), (2, 4), (3, 4), (4, 2), (4 + (20 / 60d), 2))},\"ModelFlowTimeSeries\":[]"));
        // A forecast written after the start is seen by the tracker like any other write.
        var weir = (Weir)host.Store.Find("W1");
        // The run starts at 04:30, after the last observation, so it fills the rest of the partly
        // observed hour 04:00-05:00.
        await weir.ModelFlowTimeSeries.SaveForecastDataSamplesAsync(new ForecastDataSamples<double>(new Forecast(Day.AddHours(4.5)), new[]
        {
            new DataSample<double>(Day.AddHours(4.5), 3), new DataSample<double>(Day.AddHours(5), 5), new DataSample<double>(Day.AddHours(6), 5),
        }));

        await Run(host, "tasks");

        // 04:00-05:00: observed up to 04:20, then the 04:30 forecast: 2/3 + 5/12 + 2 = 37/12.
        var volume = Attached(host, "Coast", "VolumeOfSewerNetworkSpilledFlow");
        // In detail, 04:00-04:20 at a flat 2 gives 2/3, 04:20-04:30 from 2 to 3 gives 2.5/6 =
        // 5/12, and 04:30-05:00 from 3 to 5 gives 2.
        Assert.Equal(new[] { "0 1", "1 3", "2 4", "3 3", "4 3.083333" }, Samples(volume));
        // Only the completed hour is Estimated; the fully observed hours are not checked here.
        Assert.Equal(DataSampleStatus.Estimated, volume.AllSamples[^1].Status);
        // The 04:30 run's volumes start at the next whole hour.
        Assert.Equal(new[] { "5 5", "6 0" }, Samples(volume.Forecasts[Day.AddHours(4.5)]));
    }

    /// <summary>
    /// Both weirs have only model series, so each area counts them only where the setting that
    /// applies to it enables virtual weirs.
    /// </summary>
    [Fact]
    public async Task SpilloverSettingAttachedToAnAreaOverridesTheGlobalOne()
    {
        // Weirs with a model flow only: they count where the setting says to use virtual weirs.
        string ModelWeir(string name, string parent) => Weir(name, "Collector", $"\"ModelFlowTimeSeries\":{Series(3, _ => 4)},\"ModelFlow.HourlyVolumeTimeSeries\":{Series(3, _ => 4)}", parent);
        // The global setting is false and only Coast carries an attached true, so Inland falls
        // back to false.
        var host = Start(
            Model,
            "{\"type\":\"SpilloverIndicatorsSettings\",\"name\":\"Global\",\"properties\":{\"UseVirtualWeirForAreaIndicators\":false}}",
            "{\"type\":\"CollectionSewageSystem\",\"name\":\"Coast\",\"attachedProperties\":{\"SpilloverIndicatorsSettings\":{\"UseVirtualWeirForAreaIndicators\":true}}}",
            ModelWeir("Virtual", "Coast"),
            "{\"type\":\"CollectionSewageSystem\",\"name\":\"Inland\"}",
            ModelWeir("Ignored", "Inland"));

        await Run(host, "tasks");

        // With the setting on, Coast's spilled flow is Virtual's model flow, which is 4 each hour.
        Assert.Equal(new[] { "0 4", "1 4", "2 4" }, Samples(Attached(host, "Coast", "SewerNetworkSpilledFlow")));
        Assert.Empty(Attached(host, "Inland", "SewerNetworkSpilledFlow").AllSamples);
        // 12 is Virtual's three hourly model volumes of 4 within the day.
        Assert.Equal(12, (await InstantValues(host, "Coast", "OverflowVolume", Day, Day.AddDays(1)))["Volume of spilled flow"]);
        // Inland counts no weir, so the instant indicator yields no named value at all rather than
        // a zero.
        Assert.Empty(await InstantValues(host, "Inland", "OverflowVolume", Day, Day.AddDays(1)));
    }

    [Fact]
    public async Task AutoConfiguratorsCreateTheDefaultModelThenTheSeriesItsFlagsAsk()
    {
        // No model is configured, and the settings entity carries the scheduler values that the
        // default model takes.
        var bare = Start(Coast, "{\"type\":\"AreaSpilloverIndicatorsSettings\",\"name\":\"Settings\",\"properties\":{\"InfluxScheduler.Enable\":false,\"InfluxScheduler.Period\":\"2.00:00:00\"}}");

        Assert.Contains("    added AreaSpilloverModel Area spillover model" + Environment.NewLine, await Run(bare, "autoconfigure"));
        // Exactly one model is created.
        var model = Assert.Single(bare.Store.GetEntities<AreaSpilloverModel>());
        // The horizon comes out as one day, while Enable false and the two-day period are copied
        // from the settings entity.
        Assert.Equal((TimeSpan.FromDays(1), false, TimeSpan.FromDays(2)), (model.ForecastHorizon, model.InfluxScheduler.Enable, model.InfluxScheduler.Period));

        // Storm water only: its pair of series is added, the configured sewer network series removed.
        var stormOnly = Start(
            "{\"type\":\"AreaSpilloverModel\",\"name\":\"Model\",\"properties\":{\"StormWaterFlowAndVolumeComputationEnabled\":true}}",
            $"{{\"type\":\"CollectionSystem\",\"name\":\"Upstream\",\"attached\":{{\"SewerNetworkSpilledFlow\":{Series(1, _ => 1)}}}}}");
        // This configuration enables storm water only, and Upstream already holds a sewer network
        // flow series.
        string applied = await Run(stormOnly, "autoconfigure");

        // The output is trimmed and filtered to Upstream's series lines, minus lines mentioning
        // "Stored", so the assertion checks only the adds and the delete.
        Assert.Equal(new[] { "added ScalarTimeSeries Upstream.StormWaterSpilledFlow", "added ScalarTimeSeries Upstream.VolumeOfStormWaterSpilledFlow", "deleted ScalarTimeSeries Upstream.SewerNetworkSpilledFlow" }, applied.Split(Environment.NewLine).Select(l => l.Trim()).Where(l => l.Contains(" Upstream.") && !l.Contains("Stored")));
        var flow = Attached(stormOnly, "Upstream", "StormWaterSpilledFlow");
        // The added flow series is named "Spilled flow", is in cubic metres per second, and takes
        // its source from the model's name.
        Assert.Equal(("Spilled flow", StandardQuantities.FlowCubicMeterPerSecond, "Model"), (flow.Name, flow.Quantity.StandardQuantity, flow.Source.ToString()));
        Assert.Equal(StandardQuantities.VolumeM3, Attached(stormOnly, "Upstream", "VolumeOfStormWaterSpilledFlow").Quantity.StandardQuantity);
    }

    [Fact]
    public void AConfigurationWhereNoModelCanBeMadeEndsTheStart()
    {
        // Two settings entities are added with the same name.
        const string Settings = "{\"type\":\"AreaSpilloverIndicatorsSettings\",\"name\":\"Settings\"}";

        // With this configuration, Start itself throws instead of returning a host.
        var error = Assert.Throws<InvalidConfigurationVersionException>(() => Start(Coast, Settings, Settings));

        Assert.Equal("AreaSpilloverModel not found. Please apply a new configuration version.", error.Message);
    }

    [Fact]
    public async Task ValidationWarnsWhenTheModelHasNothingToCompute()
    {
        // Start(Coast) alone still ends up with a model named "Area spillover model", and every
        // one of its flags is false, which triggers the warning.
        Assert.Equal(
            "Area spillover model: Warning: Warning! All computation options are set to false. Consequently, only the daily refresh task will run." + Environment.NewLine,
            await Run(Start(Coast), "validate"));
        // Once any flag is on, validation writes nothing.
        Assert.Equal(string.Empty, await Run(Start(Model, Coast), "validate"));
    }

    [Fact]
    public async Task ConfiguratorShowsTheSettingsAndModelFormsAndTheModelNode()
    {
        // The configurator command prints the settings, the forms and the model tree as text.
        string configurator = await Run(Start(Coast), "configurator");

        Assert.Contains("global setting SpilloverIndicatorsSettings (Spillover indicators settings)", configurator);
        Assert.Contains("attached setting SpilloverIndicatorsSettings on IArea", configurator);
        // The setting's form shows its name as read-only next to the virtual-weir option.
        Assert.Contains("form SpilloverIndicatorsSettings (Hide): Name (read-only), UseVirtualWeirForAreaIndicators", configurator);
        Assert.Contains("form AreaSpilloverModel (Hide): InfluxScheduler, ForecastHorizon, Area spillover model sewer network computation/SewerNetworkFlowAndVolumeComputationEnabled,", configurator);
        // The model appears under a Models node, indented two levels.
        Assert.Contains("  Models" + Environment.NewLine + "    Area spillover model [AreaSpilloverModel, hierarchical]", configurator);
    }

    /// <summary>
    /// W1 carries hourly, daily, flow and attached count and duration series; the flap weir is
    /// under Coast; W2 is under Upstream; and storm weir W3 is under Catchments.
    /// </summary>
    private static readonly string[] Overflows =
    {
        Coast,
        Weir("W1", "Collector", $"\"Flow.HourlyVolumeTimeSeries\":{Series(6, i => new[] { 1, 3, 4, 3, 1, 0 }[i])},\"Flow.DailyVolumeTimeSeries\":[[\"2023-12-29T00:00:00Z\",5],[\"2024-01-01T00:00:00Z\",12]],\"FlowTimeSeries\":{Series(6, i => new[] { 0, 2, 4, 4, 2, 0 }[i])}",
            more: $",\"attached\":{{\"Count1h\":{Series(6, i => i == 1 ? 1 : 0)},\"Duration1h\":{Series(6, i => new[] { 0, 1800, 3600, 3600, 1800, 0 }[i])}}}"),
        Weir("Flap", "Flap", $"\"Flow.HourlyVolumeTimeSeries\":{Series(2, _ => 5)},\"FlowTimeSeries\":{At((0.5, 2), (2.5, 2))}"),
        $"{{\"type\":\"CollectionSystem\",\"name\":\"Upstream\"}}",
        Weir("W2", "Collector", $"\"Flow.HourlyVolumeTimeSeries\":{Series(2, _ => 7)}", "Upstream"),
        $"{{\"type\":\"CatchmentCollectionArea\",\"name\":\"Catchments\"}}",
        Weir("W3", "StormWater", $"\"Flow.HourlyVolumeTimeSeries\":{Series(2, _ => 2)}", "Catchments"),
    };

    [Fact]
    public async Task CollectionSewageSystemOverflowIndicators()
    {
        var host = Start(Overflows);

        // Only W1 has a row, and its count of 1 comes from the single 1 in its Count1h series.
        Assert.Equal("[1 year | 30 days | 7 days]" + Environment.NewLine + "  W1: 1 | 1 | 1", (await Table(host, "Coast", "CalendarOverflowCount")).ToString());
        // Only the year's samples count in the shorter spans too.
        Assert.Equal("W1: 12 | 12 | 12", (await Table(host, "Coast", "CalendarOverflowVolume")).Rows.Single().ToString());
        // The sum of W1's Count1h samples.
        Assert.Equal(new[] { 1d }, await Values(host, "Coast", "OverflowCount"));
        // The sum of W1's Duration1h: 0+1800+3600+3600+1800+0 = 10800 seconds.
        Assert.Equal(new[] { 10800d }, await Values(host, "Coast", "OverflowDuration"));
        // Today and yesterday are local days of the period's end, from the hourly volumes; 7 and 30 days from the daily ones.
        Assert.Equal(new Dictionary<string, double?> { ["W1"] = 12, ["Flap"] = 10 }, await Named(host, "Coast", "OverflowToday", Day, Day.AddHours(12)));
        // The period ends on 2024-01-01, and no hourly volume falls on the day before, so both
        // weirs give null rather than zero.
        Assert.Equal(new Dictionary<string, double?> { ["W1"] = null, ["Flap"] = null }, await Named(host, "Coast", "OverflowYesterday", Day, Day.AddHours(12)));
        // W1's daily volumes 5 (2023-12-29) and 12 (2024-01-01) both fall in the week: 17.
        Assert.Equal(17, (await Named(host, "Coast", "OverflowWeek", Day, Day.AddHours(12)))["W1"]);
        // The spilled volume leaves flap weirs out.
        Assert.Equal(new[] { 1d, 3, 4, 3, 1, 0 }, await ScalarValues(host, "Coast", "OverflowVolume", Day, Day.AddHours(6)));
        // The same hourly volumes summed: 1+3+4+3+1+0 = 12.
        Assert.Equal(12, (await InstantValues(host, "Coast", "OverflowVolume", Day, Day.AddHours(6)))["Volume of spilled flow"]);
        // W3's two hourly volumes of 2 give 4; the storm weir counts for its own area.
        Assert.Equal(4, (await InstantValues(host, "Catchments", "OverflowVolume", Day, Day.AddDays(1)))["Volume of spilled flow"]);
    }

    [Fact]
    public async Task CollectionSystemOverflowIndicators()
    {
        var host = Start(Overflows);

        // W2's two hourly volumes of 7, taken from Upstream's only weir.
        Assert.Equal(new[] { 7d, 7 }, await ScalarValues(host, "Upstream", "OverflowVolume", Day, Day.AddHours(2)));
        // 7+7 = 14.
        Assert.Equal(new Dictionary<string, double?> { ["W2"] = 14 }, await Named(host, "Upstream", "OverflowToday", Day, Day.AddHours(12)));
    }

    [Fact]
    public async Task SewerOverflowDischargedVolumeSumsItsHourlyVolumesOrIntegratesItsFlow()
    {
        var host = Start(Overflows);

        // The sum of W1's six hourly volumes.
        Assert.Equal(new[] { 12d }, await Values(host, "W1", "DischargedVolume"));
        // A sum counts only the samples of the period, not the one before it.
        Assert.Equal(new[] { 5d }, await Values(host, "Flap", "DischargedVolume", Day.AddHours(1), Day.AddDays(1)));
        // The instant form gives the same 12 under a fixed name.
        Assert.Equal(12, (await Named(host, "W1", "InstantDischargedVolume"))["Discharged volume"]);
    }

    [Fact]
    public async Task AreaDischargedVolumeIntegratesTheFlowsOfTheOverflowsBelow()
    {
        var host = Start(Overflows);

        // W1's trapezoids, plus the flap weir's 2 from 00:30 to 02:30.
        Assert.Equal(new[] { 2d, 5, 5, 3, 1 }, await ScalarValues(host, "Coast", "AreaDischargedVolume", Day, Day.AddHours(5)));
        // 12 from W1 plus 4 from Flap; hour 5 adds 0.
        Assert.Equal(16, (await InstantValues(host, "Coast", "AreaDischargedVolume", Day, Day.AddHours(6)))["Discharged volume"]);
    }

    /// <summary>
    /// The plant sits under Coast with constant incoming 100, treated 90 and external 6, a bypass
    /// of 10 only in the first hour, and upstream overflows of 4 only in the second.
    /// </summary>
    private static readonly string Plant =
        $"{{\"type\":\"WasteWaterTreatmentPlant\",\"name\":\"Plant\",\"parent\":\"Coast\",\"series\":{{\"IncommingFlowTimeSeries\":{Series(3, _ => 100)},\"TreatedFlowTimeSeries\":{Series(3, _ => 90)},\"BypassFlowTimeSeries\":{Series(3, i => i == 0 ? 10 : 0)},\"UpStreamOverflowsTimeSeries\":{Series(3, i => i == 1 ? 4 : 0)},\"ExternalInflowsTimeSeries\":{Series(3, _ => 6)}}},\"attached\":{{\"TreatedVolume24h\":{Series(1, _ => 2160)}}}}}";

    [Fact]
    public async Task TreatmentPlantVolumesOfTheNetworkIntegrateThePlantFlows()
    {
        // Inland has no plant, which the empty result below relies on.
        var host = Start(Coast, Plant, "{\"type\":\"CollectionSewageSystem\",\"name\":\"Inland\"}");
        // Two whole hours, 00:00 to 02:00.
        var end = Day.AddHours(2);

        // A constant 100 integrates to 100 in each hour.
        Assert.Equal(new[] { 100d, 100 }, await Values(host, "Coast", "ComputeWasteWaterTreatmentPlantIncomingVolume", Day, end));
        // The bypass runs 10→0 in hour 0, giving 5, and 0→0 in hour 1, giving 0.
        Assert.Equal(new[] { 5d, 0 }, await Values(host, "Coast", "ComputeWasteWaterTreatmentPlantBypassVolume", Day, end));
        Assert.Equal(new Dictionary<string, double?> { ["Incoming volume over period"] = 200 }, await Named(host, "Coast", "ComputeWasteWaterTreatmentPlantIncomingVolumeOverPeriod", Day, end));
        // Overflows of 0,4,0 give 2 in each of the two hours.
        Assert.Equal(new Dictionary<string, double?> { ["Spilled volume over period"] = 4 }, await Named(host, "Coast", "ComputeWasteWaterTreatmentPlantSpilledVolumeOverPeriod", Day, end));
        // A constant 6 over two hours gives 12.
        Assert.Equal(new Dictionary<string, double?> { ["External inflow volume over period"] = 12 }, await Named(host, "Coast", "ComputeWasteWaterTreatmentPlantExternalIncomeVolumeOverPeriod", Day, end));
        // A network without a plant has no value; one with two plants is an error.
        Assert.Empty(await Values(host, "Inland", "ComputeWasteWaterTreatmentPlantTreatedVolume"));
        // Renaming the copy gives Coast two plants.
        var twoPlants = Start(Coast, Plant, Plant.Replace("\"Plant\"", "\"Plant 2\""));
        // The error is raised when the values are computed, not at start.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => Values(twoPlants, "Coast", "ComputeWasteWaterTreatmentPlantTreatedVolume"));
        Assert.Contains("should not have more than one", error.Message);
    }

    [Fact]
    public async Task PublicationGivesTheWwtpIndicatorsAndDailyVolumes()
    {
        var host = Start(Coast, Plant);

        // The period arguments cover the same two hours as the volume test.
        string published = await Run(host, "publication", "2024-01-01T00:00:00Z", "2024-01-01T02:00:00Z");

        var nl = Environment.NewLine;
        // The Wwtp section lists each plant indicator with its timestamped values.
        Assert.Contains($"Wwtp{nl}  Plant.ComputeExternalIncomeVolume{nl}  2024-01-01T00:00:00Z 6{nl}  2024-01-01T01:00:00Z 6{nl}", published);
        Assert.Contains($"  Plant.ComputeSpilledVolume{nl}  2024-01-01T00:00:00Z 2{nl}  2024-01-01T01:00:00Z 2{nl}", published);
        // treatedVolume24h echoes the attached 2160; the incoming 24-hour volume has no data and
        // prints "(none)".
        Assert.Contains($"  Plant.treatedVolume24h{nl}  2024-01-01T00:00:00Z 2160{nl}  Plant.incomingVolume24h{nl}  (none)", published);
    }
}
