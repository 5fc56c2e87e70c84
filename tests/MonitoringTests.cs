/*
 * Starts a PlatformHost from JSON entity descriptions, drives it with text commands ("events",
 * "series", "save", "client", "validate", "configurator", "publication") and asserts on the text
 * each command prints. Alarm tests give weirs, a spillover, flow meters, tanks and pumps sample
 * series plus a settings entity that enables event computation. They then read event lines of
 * start, end or "open", entity, title, level and value, followed by an "N event(s)" count line.
 * Compute method tests attach "computed" entries that name a method, its properties and its input
 * series. Carriage returns are stripped before comparing, so the expected text uses plain \n line
 * ends.
 */
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.Events;
using Monitoring.Host;
using static Monitoring.Tests.TestPlatform;

namespace Monitoring.Tests;

/// <summary>MonitoringModule's alarm factories, as its Starting registers them with the event manager.</summary>
public class MonitoringTests
{
    /// <summary>
    /// Wet weather state of the rain area: dry from 00:00, wet from 06:00, dry again from 12:00.
    /// This is why W1's 02:00–04:00 overflow counts as dry and its 08:00–10:00 overflow as wet.
    /// </summary>
    private static readonly string Weather = "[[\"2024-01-01T00:00:00Z\",0],[\"2024-01-01T06:00:00Z\",1],[\"2024-01-01T12:00:00Z\",0]]";

    /// <summary>
    /// Splits the "events" output into non-empty lines, so the count line is always the last
    /// element. An empty result still yields exactly one line, "0 event(s)". The default window is
    /// the first day.
    /// </summary>
    private static async Task<string[]> Events(PlatformHost host, string from = "2024-01-01T00:00:00Z", string to = "2024-01-02T00:00:00Z")
        => (await Run(host, "events", from, to)).Replace("\r", string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries);

    /// <summary>
    /// Returns its argument unchanged. The default enables overflow event computation; tests pass
    /// other settings JSON to disable the alarms or to tune their durations.
    /// </summary>
    private static string Overflow(string settings = "{\"type\":\"SewerOverflowEventsSettings\",\"name\":\"Overflow alarms\",\"properties\":{\"EnableEventComputation\":true}}")
        => settings;

    /// <summary>
    /// A rain area carrying Weather, with weir W1 under it. W1 spills 02:00–04:00 and 08:00–10:00.
    /// Its flow steps to 30 at 02:00, 60 at 03:00 and 10 at 08:00, and the expected values
    /// integrate these steps. Index 1 is reused alone to build a weir without the area.
    /// </summary>
    private static readonly string[] Weir =
    {
        $"{{\"type\":\"RainArea\",\"name\":\"Area\",\"attached\":{{\"WetWeather\":{Weather}}}}}",
        "{\"type\":\"Weir\",\"name\":\"W1\",\"parent\":\"Area\",\"series\":{\"OverflowTimeSeries\":[[\"2024-01-01T02:00:00Z\",1],[\"2024-01-01T04:00:00Z\",0],[\"2024-01-01T08:00:00Z\",1],[\"2024-01-01T10:00:00Z\",0]],"
            + "\"FlowTimeSeries\":[[\"2024-01-01T02:00:00Z\",30],[\"2024-01-01T03:00:00Z\",60],[\"2024-01-01T08:00:00Z\",10]]}}",
    };

    [Fact]
    public async Task SewerOverflowEventsSplitDryAndWetWeatherOverflowsAndIntegrateTheirFlow()
    {
        // Both entities plus the default enabling settings, so each overflow of W1 yields one
        // event.
        var host = Start(Weir.Append(Overflow()).ToArray());

        var events = await Events(host);

        // Dry: 30 m3/h for an hour, then 60 m3/h for an hour; wet: 10 m3/h for two hours.
        Assert.Equal("2024-01-01T02:00:00Z 2024-01-01T04:00:00Z W1 Overflow in Dry Weather Critical 90", events[0]);
        // Same weir and same settings: the wet weather event is rated Warning, while the dry one
        // is rated Critical.
        Assert.Equal("2024-01-01T08:00:00Z 2024-01-01T10:00:00Z W1 Overflow in Wet Weather Warning 20", events[1]);
        // Two overflows give two events, so the count line comes third.
        Assert.Equal("2 event(s)", events[2]);
    }

    [Fact]
    public async Task NoAlarmWhenTheSettingDisablesItOrTheOverflowIsOutsideARainArea()
    {
        // Identical to the first test's configuration except that EnableEventComputation is false.
        var disabled = Start(Weir.Append(Overflow("{\"type\":\"SewerOverflowEventsSettings\",\"name\":\"Off\",\"properties\":{\"EnableEventComputation\":false}}")).ToArray());
        // Removing the parent leaves W1 with no rain area ancestor, and no area entity is started
        // at all, even though the settings are enabled.
        var outside = Start(Weir[1].Replace(",\"parent\":\"Area\"", string.Empty), Overflow());

        Assert.Equal(new[] { "0 event(s)" }, await Events(disabled));
        Assert.Equal(new[] { "0 event(s)" }, await Events(outside));
    }

    [Fact]
    public async Task MinimalDetectionAndAutoCloseDurationsShapeTheEvents()
    {
        // Durations are TimeSpan strings in hh:mm:ss form, here two and a half hours.
        var longOnly = Start(Weir.Append(Overflow("{\"type\":\"SewerOverflowEventsSettings\",\"name\":\"S\",\"properties\":{\"EnableEventComputation\":true,\"MinimalDetectionDuration\":\"02:30:00\"}}")).ToArray());
        // W2 has no FlowTimeSeries, so the merged event's integrated value is 0, as the expected
        // line shows. Its start and end are the first overflow's start (01:00) and the second's
        // end (04:00).
        var merged = Start(
            Weir[0],
            "{\"type\":\"Weir\",\"name\":\"W2\",\"parent\":\"Area\",\"series\":{\"OverflowTimeSeries\":[[\"2024-01-01T01:00:00Z\",1],[\"2024-01-01T02:00:00Z\",0],[\"2024-01-01T03:00:00Z\",1],[\"2024-01-01T04:00:00Z\",0]]}}",
            "{\"type\":\"SewerOverflowEventsSettings\",\"name\":\"S\",\"properties\":{\"EnableEventComputation\":true,\"AutoCloseDuration\":\"01:30:00\"}}");

        // Both overflows of W1 last two hours: shorter than 2 h 30 min.
        Assert.Equal(new[] { "0 event(s)" }, await Events(longOnly));
        // W2's two one-hour overflows are an hour apart, less than the auto-close duration: one event of two occurrences.
        Assert.Equal("2024-01-01T01:00:00Z 2024-01-01T04:00:00Z W2 Overflow in Dry Weather Critical 0", (await Events(merged))[0]);
    }

    [Fact]
    public async Task FloodingEventIsRaisedWhileTheSpilloverSpills()
    {
        // The second sample repeats state 1 at 05:30. It does not split the spill: a single event
        // runs from 05:00 until the 0 at 07:00.
        var host = Start(
            "{\"type\":\"Spillover\",\"name\":\"Street\",\"series\":{\"SpilloverTimeSeries\":[[\"2024-01-01T05:00:00Z\",1],[\"2024-01-01T05:30:00Z\",1],[\"2024-01-01T07:00:00Z\",0]]}}",
            "{\"type\":\"FloodingEventSettings\",\"name\":\"Flooding\",\"properties\":{\"EnableEventComputation\":true}}");

        // Flooding has no weather split and is rated Critical; the value is 1.
        Assert.Equal("2024-01-01T05:00:00Z 2024-01-01T07:00:00Z Street Flooding Critical 1", (await Events(host))[0]);
    }

    [Fact]
    public async Task SensorThresholdsRateTheEventByTheFirstLevelCrossed()
    {
        // Two thresholds in list order: Warning above 50, then Alert above 80. A value of 90
        // passes both, and the expected level shows that the first match in the list wins.
        const string thresholds = "[{\"Level\":\"Warning\",\"GenerateEvent\":true,\"Conditions\":[{\"$type\":\"Greater\",\"Threshold\":50}]},{\"Level\":\"Alert\",\"GenerateEvent\":true,\"Conditions\":[{\"$type\":\"Greater\",\"Threshold\":80}]}]";
        // FM reads 40, 90, 60 and 10 on the hour from 01:00. It is above 50 from 02:00 and drops
        // to 10 at 04:00, which gives the 02:00–04:00 event. Alarms are enabled by the Zone's
        // attached setting, which FM reaches through its parent.
        var host = Start(
            "{\"type\":\"Area\",\"name\":\"Zone\",\"attachedProperties\":{\"SensorEventGlobalSettings\":{\"EnableEventComputation\":true}}}",
            $"{{\"type\":\"FlowMeter\",\"name\":\"FM\",\"parent\":\"Zone\",\"properties\":{{\"FlowThresholds\":{thresholds}}},\"series\":{{\"FlowTimeSeries\":[[\"2024-01-01T01:00:00Z\",40],[\"2024-01-01T02:00:00Z\",90],[\"2024-01-01T03:00:00Z\",60],[\"2024-01-01T04:00:00Z\",10]]}}}}",
            $"{{\"type\":\"FlowMeter\",\"name\":\"Elsewhere\",\"properties\":{{\"FlowThresholds\":{thresholds}}},\"series\":{{\"FlowTimeSeries\":[[\"2024-01-01T01:00:00Z\",90]]}}}}");

        // 90 crosses the warning threshold first (the list order wins); the value is the maximum. The flow meter outside
        // the zone has no setting enabling its alarms.
        Assert.Equal(new[] { "2024-01-01T02:00:00Z 2024-01-01T04:00:00Z FM Flow threshold. If not defined, the critical flow specified on component parametrization will be used Warning 90", "1 event(s)" }, await Events(host));
    }

    [Fact]
    public async Task PumpingStationIsUnavailableWhileTooFewPumpsAreAvailable()
    {
        // Enabling comes from the global settings entity, while the threshold of 1 is attached to
        // PS itself. P1 is unavailable from 10:00 to 12:00; P2 is available throughout.
        var host = Start(
            $"{{\"type\":\"RainArea\",\"name\":\"Area\"}}",
            "{\"type\":\"PumpingStationEventGlobalSettings\",\"name\":\"Stations\",\"properties\":{\"EnableEventComputation\":true}}",
            "{\"type\":\"PumpingStation\",\"name\":\"PS\",\"parent\":\"Area\",\"attachedProperties\":{\"PumpingStationEventSettings\":{\"MinimumAvailablePumps.Threshold\":1}}}",
            "{\"type\":\"Pump\",\"name\":\"P1\",\"parent\":\"PS\",\"series\":{\"AvailabilityTimeSeries\":[[\"2024-01-01T00:00:00Z\",1],[\"2024-01-01T10:00:00Z\",0],[\"2024-01-01T12:00:00Z\",1]]}}",
            "{\"type\":\"Pump\",\"name\":\"P2\",\"parent\":\"PS\",\"series\":{\"AvailabilityTimeSeries\":[[\"2024-01-01T00:00:00Z\",1]]}}");

        // Only P2 is available from 10:00 to 12:00: one pump, not more than the threshold of 1.
        Assert.Equal(new[] { "2024-01-01T10:00:00Z 2024-01-01T12:00:00Z PS Pumping station or some devices are unavailable. It is not able to compute every event requiring data from these assets. Critical 1", "1 event(s)" }, await Events(host));
    }

    [Fact]
    public async Task TankVolumeThresholdRaisesOneAlarmAndASettingOnTheTankOverridesTheArea()
    {
        // Shared by both tanks: 600 at 05:00, 700 at 05:30, 100 at 08:00. Above 500 from 05:00
        // until the drop at 08:00.
        const string volume = "\"series\":{\"VolumeTimeSeries\":[[\"2024-01-01T05:00:00Z\",600],[\"2024-01-01T05:30:00Z\",700],[\"2024-01-01T08:00:00Z\",100]]}";
        // Basin under Zone takes the area's enabled setting. The storage tank also sits under
        // Zone, but its own attached setting disables its alarms.
        var host = Start(
            "{\"type\":\"Area\",\"name\":\"Zone\",\"attachedProperties\":{\"SensorEventGlobalSettings\":{\"EnableEventComputation\":true}}}",
            $"{{\"type\":\"RetentionTank\",\"name\":\"Basin\",\"parent\":\"Zone\",{volume}}}",
            $"{{\"type\":\"StorageTank\",\"name\":\"Off\",\"parent\":\"Zone\",\"attachedProperties\":{{\"SensorEventGlobalSettings\":{{\"EnableEventComputation\":false}}}},{volume}}}");
        // The thresholds are added to the live store entities after Start, not through the JSON.
        // dynamic resolves VolumeThresholds at run time on both tank types.
        foreach (var name in new[] { "Basin", "Off" })
        {
            dynamic tank = host.Store.Find(name);
            // The threshold is declared at Alert level, yet the expected line rates the event
            // Critical, with the series maximum of 700 as its value.
            tank.VolumeThresholds.Add(new VolumeThreshold { Level = ThresholdLevel.Alert, GenerateEvent = true, Conditions = { new ConfigurationConditionGreater { Threshold = 500 } } });
        }

        // Above 500 from 05:00 until 08:00, at most 700; the storage tank's own setting disables its alarms.
        Assert.Equal(new[] { "2024-01-01T05:00:00Z 2024-01-01T08:00:00Z Basin Volume threshold Critical 700", "1 event(s)" }, await Events(host));
    }
}

/// <summary>Pump alarms, the pump event settings import, and the series the OnSave composers and compute methods give.</summary>
public class MonitoringPumpTests
{
    /// <summary>
    /// Fixed id, so the import test can name P1 by GUID in its input bytes.
    /// </summary>
    private const string P1 = "11111111-1111-1111-1111-111111111111";

    /// <summary>
    /// The rain area's weather stays dry (0) throughout. P1 runs 00:00–01:30 and 06:00–07:00. Its
    /// settings expect 2 to 6 daily starts and leave NominalFlowRange null, which the import tests
    /// later fill or leave untouched. The last entity is the "Import" connector that
    /// SynchronizeAsync targets.
    /// </summary>
    private static readonly string[] Station =
    {
        "{\"type\":\"RainArea\",\"name\":\"Area\",\"attached\":{\"WetWeather\":[[\"2024-01-01T00:00:00Z\",0]]}}",
        "{\"type\":\"PumpEventGlobalSettings\",\"name\":\"Pumps\",\"properties\":{\"EnableEventComputation\":true}}",
        "{\"type\":\"PumpingStation\",\"name\":\"PS\",\"parent\":\"Area\"}",
        // Day 1: a start at 0, 6, 12 and 18 h (4); day 2: one start (1). Expected: 2 to 6 starts a day.
        $"{{\"type\":\"Pump\",\"name\":\"P1\",\"id\":\"{P1}\",\"parent\":\"PS\",\"series\":{{\"RunTimeSeries\":[[\"2024-01-01T00:00:00Z\",1],[\"2024-01-01T01:30:00Z\",0],[\"2024-01-01T06:00:00Z\",1],[\"2024-01-01T07:00:00Z\",0]]}},"
            + $"\"attached\":{{\"NumberOfStart1h\":{Series(48, i => i is 0 or 6 or 12 or 18 or 30 ? 1 : 0)},\"NumberOfStart24h\":[[\"2024-01-01T00:00:00Z\",4]]}},"
            + "\"attachedProperties\":{\"PumpEventSettings\":{\"EnableEventComputation\":true,\"ExpectedDailyStart.Minimum\":2,\"ExpectedDailyStart.Maximum\":6,\"NominalFlowRange\":null}}}",
        "{\"type\":\"PumpEventDynamicConditionImport\",\"name\":\"Import\"}",
    };

    /// <summary>
    /// Appends any extra entity JSON after the fixed station entities.
    /// </summary>
    private static PlatformHost StartStation(params string[] more) => Start(Station.Concat(more).ToArray());

    [Fact]
    public async Task PumpStartAlarmComparesTheDailyTotalOfStartsWithTheExpectedRange()
    {
        var host = StartStation();

        // The window covers both days, so both daily start totals are compared. The day-2 alarm
        // starts at that day's midnight and is printed as "open", with no end.
        string events = await Run(host, "events", "2024-01-01T00:00:00Z", "2024-01-03T00:00:00Z");

        // Four starts on day 1 are within 2..6; the single start of day 2 is not.
        Assert.Equal("2024-01-02T00:00:00Z open P1 Start in Dry Weather Critical 1\n1 event(s)\n", events.Replace("\r", string.Empty));
    }

    [Fact]
    public async Task NoPumpAlarmOnAWetDay()
    {
        // Same station as the previous test, whose second day raises a start alarm.
        var host = StartStation();
        var area = host.Store.Find("Area");
        // Writes state 1 into the area's WetWeather series at Day plus one day and three hours,
        // which makes day 2 wet. Day 2's single start then raises no alarm.
        area.GetAttachedScalarTimeSeries("WetWeather").Write(new[] { new DataSample<double>(Day.AddDays(1).AddHours(3), 1) });

        Assert.Equal("0 event(s)\n", (await Run(host, "events", "2024-01-01T00:00:00Z", "2024-01-03T00:00:00Z")).Replace("\r", string.Empty));
    }

    /// <summary>
    /// Day 1 (dry): two runs of an hour; day 2 (dry): one run of six hours; day 3 (wet): one run of eight hours. Expected:
    /// 2 to 6 starts and 2 to 4 hours a day, a flow of 80 % to 130 % of the capacity of 100.
    /// </summary>
    private static PlatformHost StartRuns(bool estimatedFlow = true) => Start(
        "{\"type\":\"RainArea\",\"name\":\"Area\",\"attached\":{\"WetWeather\":[[\"2024-01-01T00:00:00Z\",0],[\"2024-01-03T00:00:00Z\",1],[\"2024-01-04T00:00:00Z\",0]]}}",
        "{\"type\":\"PumpEventGlobalSettings\",\"name\":\"Pumps\",\"properties\":{\"EnableEventComputation\":true}}",
        "{\"type\":\"PumpingStation\",\"name\":\"PS\",\"parent\":\"Area\"}",
        "{\"type\":\"Pump\",\"name\":\"P1\",\"parent\":\"PS\",\"properties\":{\"MaxFlowCapacity\":100},\"series\":{\"RunTimeSeries\":[[\"2024-01-01T00:00:00Z\",1],[\"2024-01-01T01:00:00Z\",0],[\"2024-01-01T06:00:00Z\",1],"
            + "[\"2024-01-01T07:00:00Z\",0],[\"2024-01-02T00:00:00Z\",1],[\"2024-01-02T06:00:00Z\",0],[\"2024-01-03T00:00:00Z\",1],[\"2024-01-03T08:00:00Z\",0]]},"
            + (estimatedFlow ? "\"attached\":{\"Estimated Flow\":[[\"2024-01-01T00:00:00Z\",100],[\"2024-01-01T06:00:00Z\",50],[\"2024-01-01T07:00:00Z\",90]]}," : string.Empty)
            + "\"attachedProperties\":{\"PumpEventSettings\":{\"EnableEventComputation\":true,\"ExpectedDailyStart.Minimum\":2,\"ExpectedDailyStart.Maximum\":6,"
            + "\"ExpectedDailyFunctioningTimeInHours.Minimum\":2,\"ExpectedDailyFunctioningTimeInHours.Maximum\":4}}}",
        "{\"type\":\"PumpingFlowEstimationModel\",\"name\":\"Estimation\",\"properties\":{\"Pumps\":[\"P1\"]}}");

    [Fact]
    public async Task PumpAlarmsFlagTheSavedDailyStartsAndHoursOfDryDaysAndTheFlowOutOfItsRange()
    {
        var host = StartRuns();
        // Saving comes before the events are read, so the alarms work on the daily series the save
        // produces.
        await Run(host, "save");

        // The window spans the three days of StartRuns. Day 1 has two one-hour runs: 2 starts and
        // 2 hours, both inside 2..6 and 2..4, so no start or time alarm. Day 3 is wet.
        string events = await Run(host, "events", "2024-01-01T00:00:00Z", "2024-01-04T00:00:00Z");

        // 50 is half the capacity; day 2 has one start and six hours; day 3 is wet.
        Assert.Equal("2024-01-01T06:00:00Z 2024-01-01T07:00:00Z P1 Flow Warning 1\n2024-01-02T00:00:00Z 2024-01-03T00:00:00Z P1 Start in Dry Weather Critical 1\n"
            + "2024-01-02T00:00:00Z 2024-01-03T00:00:00Z P1 Functioning Time in Dry Weather Critical 1\n3 event(s)\n", events.Replace("\r", string.Empty));
    }

    [Fact]
    public async Task NoFlowAlarmForAPumpWithoutAnEstimatedFlow()
    {
        // Same runs and ranges, but no "Estimated Flow" series is attached to P1.
        var host = StartRuns(estimatedFlow: false);
        await Run(host, "save");

        Assert.DoesNotContain("Flow Warning", await Run(host, "events", "2024-01-01T00:00:00Z", "2024-01-04T00:00:00Z"));
    }

    [Fact]
    public async Task PumpAlarmDetailsDrawTheExpectedStartsAsCountsAndTheExpectedHoursInSeconds()
    {
        var host = StartRuns();
        await Run(host, "save");

        // Asks for details of day 2 only, the day with the start and functioning time alarms.
        string details = (await Run(host, "events", "2024-01-02T00:00:00Z", "2024-01-03T00:00:00Z", "details")).Replace("\r", string.Empty);

        // Day 2's one start is drawn against the expected range 2..6 as plain counts.
        Assert.Contains("indicator PumpingNumberStarts of P1: 1\n        range 2..6 #00800040\n2024", details);
        // An expected range of 2 to 4 hours is drawn as 2 × 3600 = 7200 to 4 × 3600 = 14400
        // seconds.
        Assert.Contains("range 7200..14400 with lines P1", details);
    }

    [Fact]
    public async Task ImportCreatesDynamicConditionsForTheRangesAPumpLacks()
    {
        var host = StartStation();

        // One GUID per line: P1's id, a blank line, then a fresh random GUID, with mixed \r\n and
        // \n line ends. The random GUID matches no pump and yields no output line.
        var lines = await Commands.SynchronizeAsync(host, "Import", System.Text.Encoding.UTF8.GetBytes($"{P1}\r\n\r\n{Guid.NewGuid()}\n"));

        // P1 lacked a nominal flow range, so the import adds its minimum and maximum series and
        // then reports P1 as updated.
        Assert.Equal(new[] { "added series \"Nominal Flow range minimum\" of P1 (FlowRate, ModelScalarDataSource)", "added series \"Nominal Flow range maximum\" of P1 (FlowRate, ModelScalarDataSource)", "updated P1" }, lines);
        var settings = host.Store.Find("P1").GetAttachedProperty<PumpEventSettings>();
        // The missing range becomes a dynamic condition, while the expected daily starts that were
        // already set remain a static condition.
        Assert.IsType<PumpEventDynamicConditionBetween>(settings.NominalFlowRange);
        Assert.IsType<PumpEventStaticConditionBetween>(settings.ExpectedDailyStart);
    }

    [Fact]
    public async Task ImportRefusesAMalformedLineBeforeTouchingAnyPump()
    {
        var host = StartStation();

        var lines = await Commands.SynchronizeAsync(host, "Import", System.Text.Encoding.UTF8.GetBytes($"{P1}\n\nnot-a-guid\n"));

        Assert.Equal(new[] { "refused: Unable to parse GUID on line 2: 'not-a-guid'" }, lines);
        // P1's valid line precedes the bad one, yet NominalFlowRange is still null: the whole
        // input is refused before any pump changes.
        Assert.Null(host.Store.Find("P1").GetAttachedProperty<PumpEventSettings>().NominalFlowRange);
    }

    [Fact]
    public async Task RunableEquipmentSaveCreatesStartCountsAndFunctioningTimesComputedFromTheRun()
    {
        var host = StartStation();

        // Station attaches a NumberOfStart24h sample of 4, but the read shows a value computed by
        // SignalCount from RunTimeSeries. Its starts at 00:00 and 06:00 give 2 for day 1.
        string starts = await Run(host, "series", "P1", "NumberOfStart24h", "2024-01-01T00:00:00Z", "2024-01-02T00:00:00Z");
        // Three hourly values, from 00:00 to 03:00.
        string time = await Run(host, "series", "P1", "FunctioningTime1h", "2024-01-01T00:00:00Z", "2024-01-01T03:00:00Z");

        Assert.Contains("computed by SignalCount\n  2024-01-01T00:00:00Z 2", starts.Replace("\r", string.Empty));
        // Running from 0:00 to 1:30: a full first hour, half the second, none of the third.
        Assert.Equal("P1.FunctioningTime1h \"Functioning time  1h UTC\" computed by SignalDuration\n  2024-01-01T00:00:00Z 3600\n  2024-01-01T01:00:00Z 1800\n  2024-01-01T02:00:00Z 0\n", time.Replace("\r", string.Empty));
    }
}

/// <summary>The compute methods: a series whose data source uses them is computed by them when read.</summary>
public class ComputeMethodTests
{
    /// <summary>
    /// A steps 2, 4, 6 at 00:00, 00:30 and 01:00, then 0 at 02:00. B has a single 4 at 00:00, and C
    /// a single 3 at 00:30. The three objects are joined with commas for insertion into one JSON
    /// array.
    /// </summary>
    private const string Meters =
        "{\"type\":\"FlowMeter\",\"name\":\"A\",\"series\":{\"FlowTimeSeries\":[[\"2024-01-01T00:00:00Z\",2],[\"2024-01-01T00:30:00Z\",4],[\"2024-01-01T01:00:00Z\",6],[\"2024-01-01T02:00:00Z\",0]]}},"
        + "{\"type\":\"FlowMeter\",\"name\":\"B\",\"series\":{\"FlowTimeSeries\":[[\"2024-01-01T00:00:00Z\",4]]}},"
        + "{\"type\":\"FlowMeter\",\"name\":\"C\",\"series\":{\"FlowTimeSeries\":[[\"2024-01-01T00:30:00Z\",3]]}}";

    /// <summary>
    /// Builds the whole configuration directly, with the entity list and a list of computed
    /// entries. Each entry names its target series as "entity/series", plus a method, properties
    /// and inputs.
    /// </summary>
    private static PlatformHost StartComputed(string computed) => PlatformHost.Start($"{{\"entities\":[{Meters}],\"computed\":[{computed}]}}");

    [Fact]
    public async Task FlowToVolumeSumsEachFlowTimesItsDurationOverEachPeriod()
    {
        // TimeUnit Minutes reads the flows as amounts per minute, and AggregationPeriod sums them
        // into one value per hour.
        var host = StartComputed("{\"series\":\"A/Volume\",\"method\":\"FlowToVolume\",\"properties\":{\"TimeUnit\":\"Minutes\",\"AggregationPeriod\":\"01:00:00\"},\"inputs\":{\"InputTimeSeries\":\"A/FlowTimeSeries\"}}");

        // A two-hour window gives two periods; A's 0 at 02:00 closes the second one.
        string volume = await Run(host, "series", "A", "Volume", "2024-01-01T00:00:00Z", "2024-01-01T02:00:00Z");

        // 2/min for 30 min and 4/min for 30 min in the first hour; 6/min for the second; stamped at each period's start.
        Assert.Equal("A.Volume \"Volume\" computed by FlowToVolume\n  2024-01-01T00:00:00Z 180\n  2024-01-01T01:00:00Z 360\n", volume.Replace("\r", string.Empty));
    }

    [Fact]
    public async Task FlowToVolumeCountsAnHourWithoutAReadingFromItsStart()
    {
        var host = StartComputed("{\"series\":\"B/Volume\",\"method\":\"FlowToVolume\",\"properties\":{\"TimeUnit\":\"Minutes\",\"AggregationPeriod\":\"01:00:00\"},\"inputs\":{\"InputTimeSeries\":\"B/FlowTimeSeries\"}}");

        // The window starts an hour after B's only sample, so the first period has no reading
        // inside it.
        string volume = await Run(host, "series", "B", "Volume", "2024-01-01T01:00:00Z", "2024-01-01T03:00:00Z");

        // B reads 4/min at 00:00 only: the second hour takes it from 01:00, not from 00:00.
        Assert.Equal("B.Volume \"Volume\" computed by FlowToVolume\n  2024-01-01T01:00:00Z 240\n  2024-01-01T02:00:00Z 240\n", volume.Replace("\r", string.Empty));
    }

    [Fact]
    public async Task FlowToVolumeValidationReportsItObsoleteAndTheMissingTimeUnit()
    {
        // Same method without TimeUnit. Validation reports this and also flags the method itself
        // as obsolete.
        var host = StartComputed("{\"series\":\"A/Volume\",\"method\":\"FlowToVolume\",\"properties\":{\"AggregationPeriod\":\"01:00:00\"},\"inputs\":{\"InputTimeSeries\":\"A/FlowTimeSeries\"}}");

        string errors = await Run(host, "validate");

        Assert.Contains("A.Volume (FlowToVolume): Error: Obsolete method 'Flow To Volume'", errors);
        Assert.Contains("A.Volume (FlowToVolume): Error: Please select a time unit", errors);
    }

    [Fact]
    public async Task SteadyFlowIsTheAddedInputsLessTheSubtractedOnesAndMissingWhileOneIsMissing()
    {
        // The subtract input key is spelled exactly as the method expects.
        var host = StartComputed("{\"series\":\"B/Steady\",\"method\":\"SteadyFlowComputeMethod\",\"inputs\":{\"InputTimeSeriesToAdd\":[\"A/FlowTimeSeries\",\"B/FlowTimeSeries\"],\"InputTimeSeriesToSubstract\":[\"C/FlowTimeSeries\"]}}");

        // Output rows appear at 00:00, 00:30 and 01:00, where the inputs have samples; no row
        // appears at 01:30.
        string steady = await Run(host, "series", "B", "Steady", "2024-01-01T00:00:00Z", "2024-01-01T01:30:00Z");

        // C has no value before 00:30; then 4 + 4 - 3 and 6 + 4 - 3.
        Assert.Equal("B.Steady \"Steady\" computed by SteadyFlowComputeMethod\n  2024-01-01T00:00:00Z missing\n  2024-01-01T00:30:00Z 5\n  2024-01-01T01:00:00Z 7\n", steady.Replace("\r", string.Empty));
    }
}

/// <summary>The General client composers MonitoringModule registers.</summary>
public class GeneralComposerTests
{
    [Fact]
    public async Task PumpingStationComposerGivesTooltipStartsFunctioningTimeAndVolumes()
    {
        // PS has measured outgoing and reference daily volumes of 240. P1 runs with an estimated
        // flow of 30 and expects 2 to 6 starts and 1 to 2 hours a day. The estimation model lists
        // P1, and the area's rain is 2 at 03:00.
        var host = Start(
            "{\"type\":\"RainArea\",\"name\":\"Area\",\"series\":{\"RawRainTimeSeries\":[[\"2024-01-01T03:00:00Z\",2]]}}",
            "{\"type\":\"PumpingStation\",\"name\":\"PS\",\"parent\":\"Area\",\"series\":{\"MeasuredOutcomingFlow.FlowTimeSeries\":[[\"2024-01-01T00:00:00Z\",10]],\"ReferenceFlow.DailyVolumeTimeSeries\":[[\"2024-01-01T00:00:00Z\",240]],\"MeasuredOutcomingFlow.DailyVolumeTimeSeries\":[[\"2024-01-01T00:00:00Z\",240]]}}",
            "{\"type\":\"Pump\",\"name\":\"P1\",\"parent\":\"PS\",\"series\":{\"RunTimeSeries\":[[\"2024-01-01T00:00:00Z\",1]]},\"attached\":{\"Estimated Flow\":[[\"2024-01-01T00:00:00Z\",30]]},\"attachedProperties\":{\"PumpEventSettings\":{\"EnableEventComputation\":true,\"ExpectedDailyStart.Minimum\":2,\"ExpectedDailyStart.Maximum\":6,\"ExpectedDailyFunctioningTimeInHours.Minimum\":1,\"ExpectedDailyFunctioningTimeInHours.Maximum\":2}}}",
            "{\"type\":\"PumpingFlowEstimationModel\",\"name\":\"Estimation\",\"properties\":{\"Pumps\":[\"P1\"]}}");

        // Composes the station's view at noon on the first day.
        string client = (await Run(host, "client", "PS", "2024-01-01T12:00:00Z")).Replace("\r", string.Empty);

        // The tooltip shows the 240 of the daily volume series.
        Assert.Contains("tooltip Pumped Volume: 240", client);
        // The flows chart draws each estimated pump's own estimated flow.
        Assert.Contains("group P1 min 0\n        series Estimated Flow [Solid8, StepLeft]: 30 at 2024-01-01T00:00:00Z", client);
        // Expected starts are drawn as counts.
        Assert.Contains("range 2..6 with lines P1", client);
        // Expected hours are drawn in seconds.
        Assert.Contains("range 3600..7200 with lines P1", client);
        // The measured outgoing daily volume is drawn as an Area series, labelled with its
        // abbreviation.
        Assert.Contains("series Measured. D.O.F.V [Area]: 240 at 2024-01-01T00:00:00Z", client);
    }

    [Fact]
    public async Task PumpingStationComposerSkipsExternalFlowsWithoutSeries()
    {
        var host = Start(
            "{\"type\":\"RainArea\",\"name\":\"Area\"}",
            "{\"type\":\"PumpingStation\",\"name\":\"PS\",\"parent\":\"Area\",\"series\":{\"MeasuredOutcomingFlow.FlowTimeSeries\":[[\"2024-01-01T00:00:00Z\",10]],\"MeasuredOutcomingFlow.DailyVolumeTimeSeries\":[[\"2024-01-01T00:00:00Z\",240]]}}");
        // Two external flows are added with only a type and no flow or volume series; composing
        // must still produce the measured volume line.
        var station = (PumpingStation)host.Store.Find("PS");
        station.ExternalFlowAndVolumes.Add(new ExternalFlowAndVolumes { FlowAndVolumesType = FlowAndVolumesType.Incoming });
        station.ExternalFlowAndVolumes.Add(new ExternalFlowAndVolumes { FlowAndVolumesType = FlowAndVolumesType.Outgoing });

        string client = (await Run(host, "client", "PS", "2024-01-01T12:00:00Z")).Replace("\r", string.Empty);

        Assert.Contains("series Measured. D.O.F.V [Area]: 240 at 2024-01-01T00:00:00Z", client);
    }

    /// <summary>
    /// The area's rain is 2 at 03:00 and 1 at 05:00, so 3 over the day. W1 has hourly volumes 30
    /// and 60, a measured daily volume of 90 and a model daily volume of 80. FM has 1000 and 1200
    /// on two days. Outside has no parent and so no rain area.
    /// </summary>
    private static readonly string[] Plants =
    {
        "{\"type\":\"RainArea\",\"name\":\"Area\",\"series\":{\"RawRainTimeSeries\":[[\"2024-01-01T03:00:00Z\",2],[\"2024-01-01T05:00:00Z\",1]]}}",
        "{\"type\":\"WasteWaterTreatmentPlant\",\"name\":\"Plant\",\"parent\":\"Area\"}",
        "{\"type\":\"Weir\",\"name\":\"W1\",\"parent\":\"Area\",\"series\":{\"FlowTimeSeries\":[[\"2024-01-01T02:00:00Z\",30]],\"Flow.HourlyVolumeTimeSeries\":[[\"2024-01-01T02:00:00Z\",30],[\"2024-01-01T03:00:00Z\",60]],"
            + "\"Flow.DailyVolumeTimeSeries\":[[\"2024-01-01T00:00:00Z\",90]],\"ModelFlow.DailyVolumeTimeSeries\":[[\"2024-01-01T00:00:00Z\",80]]}}",
        "{\"type\":\"FlowMeter\",\"name\":\"FM\",\"parent\":\"Area\",\"series\":{\"Flow.DailyVolumeTimeSeries\":[[\"2024-01-01T00:00:00Z\",1000],[\"2024-01-02T00:00:00Z\",1200]]}}",
        "{\"type\":\"Spillover\",\"name\":\"Outside\"}",
    };

    [Fact]
    public async Task PlantComposerShowsTheRainOfItsAreaAndItsRainAccumulationAndNothingOutsideARainArea()
    {
        var host = Start(Plants);

        string plant = (await Run(host, "client", "Plant", "2024-01-01T12:00:00Z")).Replace("\r", string.Empty);

        // The plant shows its area's rain of 3 for the day and its own rain accumulation of 3.
        Assert.Contains("composer FendaVia.Influx.Monitoring.General.RainfallPlantEntityExtensions for PlantEntity\n  section 1 Rainfall\n    chart\n      group Hourly Data (small)\n"
            + "        rain of Area (Hour): 3 over the day\n      group Daily Data\n        indicator RainAccumulation of Plant [Column]: 3\n", plant);
        // A second composer, from the regulatory report namespace, also runs for the same plant.
        Assert.Contains("composer FendaVia.Influx.Monitoring.RegulatoryReport.WasteWaterTreatmentPlantEntityExtensions for WasteWaterTreatmentPlant", plant);
        // No rain area above Outside, so its view has no section.
        Assert.DoesNotContain("section", await Run(host, "client", "Outside", "2024-01-01T12:00:00Z"));
    }

    [Fact]
    public async Task WeirComposerShowsMeasuredVolumesAsRawAndModelVolumesAsReconstitutedUnderTheRain()
    {
        var host = Start(Plants);

        string weir = (await Run(host, "client", "W1", "2024-01-01T12:00:00Z")).Replace("\r", string.Empty);

        // Each series line shows one sample: 60 at 03:00 for the hourly volumes. Measured volumes
        // carry the Raw style and model volumes the Reconstituted style.
        Assert.Contains("  section 1 Volumes\n    chart\n      group Hourly Data (small) (no axis)\n        rain of Area (Hour): 3 over the day\n      group (unnamed)\n"
            + "        series Flow.HourlyVolumeTimeSeries [Raw]: 60 at 2024-01-01T03:00:00Z\n      group Daily Data (small) (no axis)\n        rain of Area (Day): 3 over the day\n"
            + "      group (unnamed)\n        series Flow.DailyVolumeTimeSeries [Raw]: 90 at 2024-01-01T00:00:00Z\n        series ModelFlow.DailyVolumeTimeSeries [Reconstituted]: 80 at 2024-01-01T00:00:00Z\n", weir);
    }

    [Fact]
    public async Task PublicationGivesTheDailyVolumesOfWeirsAndFlowMeters()
    {
        var host = Start(Plants);

        // A two-day window: W1 has one daily volume, FM one per day.
        string published = (await Run(host, "publication", "2024-01-01T00:00:00Z", "2024-01-03T00:00:00Z")).Replace("\r", string.Empty);

        // The weir's daily volume is published under volumeSpill24h, and the flow meter's under
        // volume24h.
        Assert.Contains("Weirs\n  W1.volumeSpill24h\n  2024-01-01T00:00:00Z 90\n", published);
        Assert.Contains("Flowmeters\n  FM.volume24h\n  2024-01-01T00:00:00Z 1000\n  2024-01-02T00:00:00Z 1200\n", published);
    }
}

/// <summary>MonitoringModule's configurator registrations, the series its OnSave composers create and validation.</summary>
public class MonitoringModuleTests
{
    /// <summary>
    /// Runs "series" from the first day's midnight to the given end, drops the header line and
    /// keeps the second token of each row, the value. The values are joined with spaces, so four
    /// hourly rows read like "1800 900 0 1800".
    /// </summary>
    private static async Task<string> Series(PlatformHost host, string entity, string name, string to = "2024-01-01T04:00:00Z")
        => string.Join(" ", (await Run(host, "series", entity, name, "2024-01-01T00:00:00Z", to)).Replace("\r", string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(l => l.Trim().Split(' ')[1]));

    [Fact]
    public async Task ConfiguratorHasTheAlarmObjectsSettingsFormsAndTheImportNode()
    {
        // Started with no entities; the registrations come from the module alone.
        string configurator = (await Run(Start(), "configurator")).Replace("\r", string.Empty);

        Assert.Contains("  object VolumeThreshold\n", configurator);
        // The station settings are registered on both station types, in this order.
        Assert.Contains("  attached property PumpEventSettings on Pump\n  attached property PumpingStationEventSettings on PumpingStationOld\n  attached property PumpingStationEventSettings on PumpingStation\n", configurator);
        Assert.Contains("  global setting FloodingEventSettings (Flooding event settings)\n", configurator);
        Assert.Contains("attached setting SensorEventGlobalSettings on IArea (Sensor event global settings)\nattached setting SensorEventGlobalSettings on Sensor (Sensor event global settings)\n", configurator);
        // The shared settings form lists Name as read-only, followed by the enable flag and both
        // durations.
        Assert.Contains("form EventGlobalSettingsBase (Required): Name (read-only), EnableEventComputation, MinimalDetectionDuration, AutoCloseDuration\n", configurator);
        Assert.Contains("  Connectors\n    Dynamic condition import [PumpEventDynamicConditionImport]\n", configurator);
    }

    [Fact]
    public async Task OverflowSaveCreatesHourlyAndDailyDurationsAndCountsOfTheOverflowAndItsSandreEventSeries()
    {
        // The SandreOverflowProperties attached to W1 carry a code, which leads the save to give
        // it an event series.
        var host = Start(
            "{\"type\":\"Weir\",\"name\":\"W1\",\"series\":{\"OverflowTimeSeries\":[[\"2024-01-01T00:30:00Z\",1],[\"2024-01-01T01:15:00Z\",0],[\"2024-01-01T03:00:00Z\",1],[\"2024-01-01T03:30:00Z\",0]]},"
                + "\"attachedProperties\":{\"SandreOverflowProperties\":{\"Code\":\"X\"}}}");

        // Spilling from 00:30 to 01:15 and from 03:00 to 03:30.
        Assert.Equal("1800 900 0 1800", await Series(host, "W1", "Duration1h"));
        // Hour 0 and hour 3 each contain an overflow start; hours 1 and 2 contain none.
        Assert.Equal("1 0 0 1", await Series(host, "W1", "Count1h"));
        // 1800 + 900 + 1800 = 4500 seconds of spill over the day.
        Assert.Equal("4500", await Series(host, "W1", "Duration24hTag", "2024-01-02T00:00:00Z"));
        Assert.Equal("2", await Series(host, "W1", "Count24h", "2024-01-02T00:00:00Z"));
        // The event series is backed by a manual data source, not a computed one.
        Assert.IsType<ManualScalarDataSource>(host.Store.Find("W1").GetAttachedProperty<FendaVia.Influx.Monitoring.Sandre.SandreOverflowProperties>().EventTimeSeries.Source);
    }

    [Fact]
    public async Task PumpAndRetentionTankSavesCreateTheirPumpedVolumesFromTheChangeOfTheirFlow()
    {
        // P1's flow rises from 100 to 160 to 200 on the hour. T1's flow rises from 10 to 15 at
        // 01:00, then to 30 at 12:00 and 70 at the next midnight.
        var host = Start(
            "{\"type\":\"Pump\",\"name\":\"P1\",\"series\":{\"FlowTimeSeries\":[[\"2024-01-01T00:00:00Z\",100],[\"2024-01-01T01:00:00Z\",160],[\"2024-01-01T02:00:00Z\",200]]}}",
            "{\"type\":\"RetentionTank\",\"name\":\"T1\",\"series\":{\"FlowTimeSeries\":[[\"2024-01-01T00:00:00Z\",10],[\"2024-01-01T01:00:00Z\",15],[\"2024-01-01T12:00:00Z\",30],[\"2024-01-02T00:00:00Z\",70]]}}");

        // Each hour takes the change of flow across it: 160 − 100 = 60 and 200 − 160 = 40, then 0
        // with no further samples.
        Assert.Equal("60 40 0 0", await Series(host, "P1", "PumpedVolume1h"));
        // 15 − 10 = 5 in the first hour. T1's next sample is at 12:00, beyond this four-hour
        // window, so the other hours read 0.
        Assert.Equal("5 0 0 0", await Series(host, "T1", "PumpedVolume1h"));
        // Over the whole day: 70 − 10 = 60.
        Assert.Equal("60", await Series(host, "T1", "PumpedVolume24h", "2024-01-02T00:00:00Z"));
    }

    [Fact]
    public async Task CatchmentSaveCreatesTheDrainFlowAndItsHourlyVolumeAndACollectionsDrainFlowIsDisabled()
    {
        // C1's drain flow is 5 at 00:00 and 8 at 01:00. CC is a catchment collection with no
        // series.
        var host = Start(
            "{\"type\":\"Catchment\",\"name\":\"C1\",\"attached\":{\"DrainFlow\":[[\"2024-01-01T00:00:00Z\",5],[\"2024-01-01T01:00:00Z\",8]]}}",
            "{\"type\":\"CatchmentCollection\",\"name\":\"CC\"}");

        // The save output lists each series created per entity, with its unit and its compute
        // method or disabled state.
        string saved = await Run(host, "save");

        Assert.Contains("C1: DrainVolume1h \"Drain Volume (1h)\" Volume computed by PeriodicAggregation", saved);
        // The collection's DrainFlow is created disabled, yet its hourly drain volume is still
        // computed.
        Assert.Contains("CC: DrainFlow \"Drain Flow\" MassFlowRate (disabled)", saved);
        Assert.Contains("CC: DrainVolume1h \"Drain Volume (1h)\" Volume computed by PeriodicAggregation", saved);
        // The flow integrated over the hour: (5 + 8) / 2.
        Assert.Equal("6.5 0", await Series(host, "C1", "DrainVolume1h", "2024-01-01T02:00:00Z"));
    }

    [Fact]
    public async Task ValidationRefusesAnExpectedRangeWhoseMaximumIsBelowItsMinimumAndAcceptsEqualBounds()
    {
        // Starts expect minimum 6 and maximum 2, which is refused. Hours expect 3 to 3, and equal
        // bounds are accepted.
        var host = Start(
            "{\"type\":\"Pump\",\"name\":\"P1\",\"attachedProperties\":{\"PumpEventSettings\":{\"ExpectedDailyStart.Minimum\":6,\"ExpectedDailyStart.Maximum\":2,"
                + "\"ExpectedDailyFunctioningTimeInHours.Minimum\":3,\"ExpectedDailyFunctioningTimeInHours.Maximum\":3}}}");

        string errors = await Run(host, "validate");

        Assert.Contains("P1 PumpEventSettings.ExpectedDailyStart: Error: The minimum should be lower than the maximum", errors);
        Assert.DoesNotContain("ExpectedDailyFunctioningTimeInHours", errors);
    }
}
