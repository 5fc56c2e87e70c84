/*
 * Checks the indicators computed for each kind of monitored asset against one shared set of JSON
 * entities, which form a tree under a Network root. Each test starts a host from that
 * configuration, or from entities of its own. It then reads an indicator for one entity and period
 * through the TestPlatform helpers and compares it with figures worked out by hand. Those figures
 * treat each series index as an hour of the first day. One test runs a save command before
 * querying, and another runs the publication command and searches its text output.
 */
using static Monitoring.Tests.TestPlatform;

namespace Monitoring.Tests;

/// <summary>StandardIndicatorsModule's indicator factories and its publication configurator.</summary>
public class StandardIndicatorsTests
{
    // 4 mm over the day, 2 mm in the wettest hour.
    private static readonly string Rain = Series(24, i => i switch { 2 => 1.5, 3 => 2, 4 => 0.5, _ => 0 });

    /// <summary>
    /// Entities link to their parent by name. Network holds North, South, Upstream and Plant, and
    /// the sensors, pumps, tanks, weir and meter sit lower down. Only Tank carries
    /// StorageTankCoreIndicatorProperties, which the storage tank test relies on.
    /// </summary>
    private static readonly string[] Configuration =
    {
        "{\"type\":\"PluviometerSetting\",\"name\":\"Settings\",\"properties\":{\"ComputeWindow\":\"01:00:00\"}}",
        $"{{\"type\":\"CollectionSewageSystem\",\"name\":\"Network\",\"series\":{{\"RawRainTimeSeries\":{Rain}}}}}",
        $"{{\"type\":\"Catchment\",\"name\":\"North\",\"parent\":\"Network\",\"series\":{{\"RawRainTimeSeries\":{Rain}}},\"attached\":{{\"DrainVolume1h\":{Series(25, _ => 10)},\"SteadyVolumeTimeSeries\":{Series(25, _ => 4)}}}}}",
        $"{{\"type\":\"Catchment\",\"name\":\"South\",\"parent\":\"Network\",\"series\":{{\"RawRainTimeSeries\":{Series(24, i => i == 3 ? 8 : 0)}}},\"attached\":{{\"DrainVolume1h\":{Series(24, _ => 20)}}}}}",
        $"{{\"type\":\"CollectionSystem\",\"name\":\"Upstream\",\"parent\":\"Network\",\"attached\":{{\"DrainVolume1h\":{Series(25, _ => 10)},\"SteadyVolumeTimeSeries\":{Series(25, _ => 4)}}}}}",
        $"{{\"type\":\"Sensor\",\"name\":\"Probe\",\"parent\":\"North\"}}",
        $"{{\"type\":\"RainGauge\",\"name\":\"Gauge\",\"parent\":\"North\",\"series\":{{\"PrecipitationTimeSeries\":{Rain}}}}}",
        $"{{\"type\":\"PumpingStation\",\"name\":\"PS\",\"parent\":\"South\",\"series\":{{\"FlowTimeSeries\":{Series(25, _ => 12)},\"ReferenceFlow.HourlyVolumeTimeSeries\":{Series(24, _ => 12)}}}}}",
        $"{{\"type\":\"Pump\",\"name\":\"P1\",\"parent\":\"PS\",\"series\":{{\"FaultTimeSeries\":[[\"2024-01-01T00:00:00Z\",0],[\"2024-01-01T05:00:00Z\",1],[\"2024-01-01T06:00:00Z\",0]],\"RunTimeSeries\":[[\"2024-01-01T01:00:00Z\",1]]}},\"attached\":{{\"FunctioningTime1h\":{Series(24, i => 0.5 * i)},\"NumberOfStart1h\":{Series(24, i => i / 6)},\"PumpedVolume1h\":{Series(24, i => 10 * i)}}}}}",
        $"{{\"type\":\"Pump\",\"name\":\"P2\",\"parent\":\"PS\",\"series\":{{\"FaultTimeSeries\":[[\"2024-01-01T00:00:00Z\",0],[\"2024-01-01T08:00:00Z\",1]],\"RunTimeSeries\":[[\"2024-01-01T02:00:00Z\",1]]}}}}",
        $"{{\"type\":\"StorageTank\",\"name\":\"Tank\",\"parent\":\"South\",\"series\":{{\"VolumeTimeSeries\":{Series(25, i => new[] { 100, 105, 103, 110 }[i % 4])}}},\"attachedProperties\":{{\"StorageTankCoreIndicatorProperties\":{{\"Threshold\":6}}}}}}",
        $"{{\"type\":\"StorageTank\",\"name\":\"Bare tank\",\"parent\":\"South\",\"series\":{{\"VolumeTimeSeries\":{Series(25, _ => 1)}}}}}",
        $"{{\"type\":\"RetentionTank\",\"name\":\"Basin\",\"parent\":\"South\",\"attached\":{{\"PumpedVolume1h\":{Series(25, _ => 3)}}}}}",
        $"{{\"type\":\"SewerOverflowBase\",\"name\":\"Weir\",\"parent\":\"South\",\"series\":{{\"Flow.HourlyVolumeTimeSeries\":{Series(25, _ => 6)}}}}}",
        $"{{\"type\":\"WasteWaterTreatmentPlant\",\"name\":\"Plant\",\"parent\":\"Network\",\"series\":{{\"IncommingFlowTimeSeries\":{Series(25, _ => 100)},\"TreatedFlowTimeSeries\":{Series(25, _ => 90)},\"BypassFlowTimeSeries\":{Series(25, i => i < 2 ? 10 : 0)},\"UpStreamOverflowsTimeSeries\":{Series(25, _ => -5)}}},\"attached\":{{\"TreatedVolume1h\":{Series(25, _ => 2)}}}}}",
        $"{{\"type\":\"FlowMeter\",\"name\":\"Meter\",\"parent\":\"South\",\"series\":{{\"FlowTimeSeries\":{Series(25, i => i % 2 == 0 ? 40 : 20)}}}}}",
    };

    [Fact]
    public async Task AreaIndicatorsGiveDrainedVolumeAndSubAreaRain()
    {
        var host = Start(Configuration);

        // The network has no drained series of its own: its catchments' are summed (10 and 20 an hour).
        Assert.Equal(new[] { 720d }, await Values(host, "Network", "DrainVolumeArea"));
        // North alone gives 24 × 10 = 240, and South's 24 × 20 = 480 makes up the rest of the
        // network's 720.
        Assert.Equal(new[] { 240d }, await Values(host, "North", "DrainVolumeArea"));
        var today = await Named(host, "Network", "SubAreaRain");
        // Upstream has no raw rain series, so it appears as null rather than 0, while South's
        // single 8 at hour 3 is its whole day.
        Assert.Equal(new Dictionary<string, double?> { ["North"] = 4, ["South"] = 8, ["Upstream"] = null }, today);
        // Queried from the next day, the yesterday window covers the first day and must give the
        // same map.
        Assert.Equal(today, await Named(host, "Network", "SubAreaRainYesterday", Day.AddDays(1), Day.AddDays(1).AddHours(12)));

        var calendar = await Table(host, "Network", "CalendarRainAccumulationBySubareas", Day.AddDays(1), Day.AddDays(1).AddHours(12));
        Assert.Equal(new[] { "Today", "Yesterday", "Week", "Month", "Minus24Hours", "Minus48Hours", "Minus7Days", "Minus30Days" }, calendar.Headers);
        // At 12:00 on day two, Today and Minus24Hours reach back only to 12:00 on day one, after
        // the rain at hours 2 to 4, so both give 0. Every longer window holds North's full 4.
        Assert.Equal("North: 0 | 4 | 4 | 4 | 0 | 4 | 4 | 4", calendar.Rows[0].ToString());
    }

    [Fact]
    public async Task SteadyRatioIsSteadyOverDrainedVolumeAndMissingWithoutASteadySeries()
    {
        var host = Start(Configuration);

        // Steady volume 4 against drained volume 10 in every hour gives 0.4.
        Assert.Equal(new[] { 0.4 }, await Values(host, "North", "SteadyRatio"));
        // South has drained volume but no SteadyVolumeTimeSeries, so the ratio is NaN instead of
        // an error.
        Assert.True(double.IsNaN((await Values(host, "South", "SteadyRatio")).Single()));
    }

    [Fact]
    public async Task SynthesisListsRainAndTheVolumesOfWhatLiesBelow()
    {
        var host = Start(Configuration);

        var network = await Named(host, "Network", "Synthesis");
        Assert.Equal(4, network["RainAccumulation"]);
        Assert.Equal(2, network["Rain intensity"]);
        // The overflow comes from the Weir two levels down, under South, so the synthesis gathers
        // volumes from the whole subtree.
        Assert.Equal(6 * 23, network["OverflowVolume"]);
        Assert.Equal(2 * 23, network["TreatedVolume"]);
        Assert.Equal(0, network["IncomingVolume"]);
        Assert.Equal(3 * 23, network["StoredVolume"]);
        // The root itself gives no drained volume; only collection systems below it do.
        Assert.False(network.ContainsKey("Drain Volume"));

        // A collection system below the root also gives its drained and steady (ECP) volumes.
        var upstream = await Named(host, "Upstream", "Synthesis");
        Assert.Equal(10 * 23, upstream["Drain Volume"]);
        Assert.Equal(4 * 23, upstream["ECPVolume"]);
    }

    [Fact]
    public async Task RainIndicatorsOfPlantsAndGauges()
    {
        var host = Start(Configuration);

        // The probe takes the raw rain of its catchment, integrated (trapezoids of the hourly rain).
        Assert.Equal(new[] { 4d }, await Values(host, "Probe", "RainAccumulation"));
        Assert.Equal(new[] { 4d }, await Values(host, "Gauge", "RainGaugeAccumulation"));
        Assert.Equal(new[] { 4d }, await Values(host, "Gauge", "RainIncrementalAccumulation"));
        // With an hourly step the gauge gives one value per hour, and hours 2 to 4 hold the day's
        // rain.
        Assert.Equal(new[] { 1.5, 2, 0.5 }, (await Values(host, "Gauge", "RainGaugeAccumulation", period: TimeSpan.FromHours(1))).Skip(2).Take(3));
        // 4 mm spread over 24 hours, compared to six decimal places.
        Assert.Equal(4d / 24, (await Values(host, "Gauge", "RainIntensity")).Single(), 6);
    }

    [Fact]
    public async Task PumpAndPumpingStationIndicators()
    {
        var host = Start(Configuration);

        // Pump series are hourly values: the day sums them.
        Assert.Equal(new[] { 138d }, await Values(host, "P1", "PumpingFunctioningTime"));
        // NumberOfStart1h is i / 6 in integer division: 0 for hours 0–5, 1 for 6–11, 2 for 12–17
        // and 3 for 18–23, so the sum is 6 × (0 + 1 + 2 + 3) = 36.
        Assert.Equal(new[] { 36d }, await Values(host, "P1", "PumpingNumberStarts"));
        // P2 has no attached hourly values, which gives 0 rather than an empty result.
        Assert.Equal(new[] { 0d }, await Values(host, "P2", "PumpingNumberStarts"));
        // 288 is 12 × 24 from the station's own series, not the 2760 that P1's PumpedVolume1h
        // values would sum to.
        Assert.Equal(new[] { 288d }, await Values(host, "PS", "PumpedVolume"));
        Assert.Equal(288, (await Named(host, "PS", "InstantPumpedVolume"))["PumpedVolume"]);
        // Faults are aligned on the union of the pumps' sample times and summed.
        Assert.Equal(new[] { 0d, 1, 0, 1 }, await Values(host, "PS", "PumpingNumberDefault"));
        // The runs at 01:00 (P1) and 02:00 (P2) give 1 at 01:00, where only P1 has a sample, and 1
        // + 1 = 2 at 02:00.
        Assert.Equal(new[] { 1d, 2 }, await Values(host, "PS", "PumpingNumberRuns"));
    }

    [Fact]
    public async Task APumpsDayOfSavedHoursIsItsStationsDay()
    {
        // Neither entity has attached hourly values, so these results come from the raw run and
        // flow samples after the save.
        var host = Start(
            "{\"type\":\"PumpingStation\",\"name\":\"Lift\"}",
            "{\"type\":\"Pump\",\"name\":\"Alone\",\"parent\":\"Lift\",\"series\":{\"RunTimeSeries\":[[\"2024-01-01T00:00:00Z\",1],[\"2024-01-01T02:00:00Z\",0],[\"2024-01-01T05:00:00Z\",1],[\"2024-01-01T06:00:00Z\",0]],"
                + "\"FlowTimeSeries\":[[\"2024-01-01T00:00:00Z\",100],[\"2024-01-01T01:00:00Z\",160],[\"2024-01-01T02:00:00Z\",200]]}}");
        await Run(host, "save");

        // Runs of two hours and of one: 3 h and 2 starts, as the station sums them; the counter rose by 100.
        Assert.Equal(new[] { 10800d }, await Values(host, "Alone", "PumpingFunctioningTime"));
        Assert.Equal(new[] { 2d }, await Values(host, "Alone", "PumpingNumberStarts"));
        // The station has no series of its own, so with one pump its day equals that pump's day.
        Assert.Equal(await Values(host, "Lift", "PumpingFunctioningTime"), await Values(host, "Alone", "PumpingFunctioningTime"));
        Assert.Equal(await Values(host, "Lift", "PumpingNumberStarts"), await Values(host, "Alone", "PumpingNumberStarts"));
        Assert.Equal(new[] { 100d }, await Values(host, "Alone", "PumpedVolume"));
    }

    [Fact]
    public async Task PumpingStationFaultsAndRunsKeepOnlyTheSamplesOfThePeriod()
    {
        var host = Start(Configuration);

        // The faults at 06:00 and 08:00 and the run at 02:00 lie at or after the end.
        Assert.Equal(new[] { 0d, 1 }, await Values(host, "PS", "PumpingNumberDefault", Day, Day.AddHours(6)));
        Assert.Equal(new[] { 1d }, await Values(host, "PS", "PumpingNumberRuns", Day, Day.AddHours(2)));
    }

    [Fact]
    public async Task StorageTankIndicatorsNeedTheTankProperties()
    {
        var host = Start(Configuration);

        // 100, 105, 103, 110 repeated: only the rises above the threshold of 6 (103 -> 110) count.
        Assert.Equal(new[] { 42d }, await Values(host, "Tank", "DynamicStoredVolume", period: TimeSpan.FromDays(1)));
        // The 25 samples give 24 steps, or six cycles of +5, −2, +7 and −10. One +7 per cycle
        // gives 6 × 7 = 42, for the daily value and the instant one alike.
        Assert.Equal(42, (await Named(host, "Tank", "InstantDynamicStoredVolume"))["DynamicStoredVolume"]);
        Assert.Equal(110, (await Named(host, "Tank", "InstantMaxStoredVolume"))["MaxStoredVolume"]);
        Assert.Equal(new[] { 100d, 105, 103, 110 }, (await Values(host, "Tank", "MaxStoredVolume")).Take(4));
        // Bare tank lacks the tank properties, so asking for its dynamic volume throws instead of
        // returning a value.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => Values(host, "Bare tank", "DynamicStoredVolume"));
        Assert.Contains("No SteadyFlow property", error.Message);
    }

    [Fact]
    public async Task TreatmentPlantAndFlowMeterVolumesIntegrateTheirFlows()
    {
        var host = Start(Configuration);

        Assert.Equal(Enumerable.Repeat(100d, 24), await Values(host, "Plant", "ComputeIncomingVolume"));
        // Bypass flow is 10 at indices 0 and 1 and 0 afterwards. Trapezoids give (10 + 10) / 2 =
        // 10 for hour 0 and (10 + 0) / 2 = 5 for hour 1.
        Assert.Equal(new[] { 10d, 5 }, (await Values(host, "Plant", "ComputeBypassVolume")).Take(2));
        Assert.Equal(2160, (await Named(host, "Plant", "InstantComputeTreatedVolume"))["WwtpTreatedVolume"]);
        // Negative flows count as zero.
        Assert.Equal(0, (await Named(host, "Plant", "InstantComputeSpilledVolume"))["WwtpSpilledVolume"]);
        // No entity gives the plant an external income series, so the result is empty rather than
        // zeros.
        Assert.Empty(await Values(host, "Plant", "ComputeExternalIncomeVolume"));
        // Flow alternates 40 and 20, so each hour's trapezoid is 30, and 24 × 30 = 720.
        Assert.Equal(720, (await Named(host, "Meter", "TransitedInstantVolume"))["TransitedVolume"]);
    }

    [Fact]
    public async Task PublicationEvaluatesThePumpingStationIndicators()
    {
        var host = Start(Configuration);

        string published = await Run(host, "publication", "2024-01-01T00:00:00Z", "2024-01-02T00:00:00Z");

        // The publication text lists the station under a PumpingStations heading, with the same
        // 288 and 138 that the pump test reads directly.
        Assert.Contains("PumpingStations" + Environment.NewLine + "  PS.PumpedVolume" + Environment.NewLine + "  2024-01-01T00:00:00Z 288", published);
        Assert.Contains("PS.PumpingFunctioningTime" + Environment.NewLine + "  2024-01-01T00:00:00Z 138", published);
    }
}
