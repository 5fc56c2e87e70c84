/*
 * Checks the pipe blockage computation on a level sensor under a rain area. Area, Sensor and Model
 * build the JSON entities: five days of hourly levels, a daily weather series marking 2 January
 * rainy, and an ObstructionModel of diameter 0.5 reading the sensor. Each test starts a host and
 * runs the task over a period with the tasks command. It then reads the four output series back
 * with Written, or queries indicators, events and the client, configurator and validation
 * listings. The blocked stretch in Level covers hours 10 to 15 inclusive, six hours, so the events
 * end at 16:00.
 */
using FendaVia.Influx.Monitoring.Obstruction;
using static Monitoring.Tests.TestPlatform;

namespace Monitoring.Tests;

/// <summary>ObstructionModule: the blockage task, its indicators, auto-configurator, validator, entities and forms.</summary>
public class ObstructionTests
{
    /// <summary>
    /// Tests index this array: 0 is the dry-weather level, 1 the mean level, 2 the blockage state
    /// and 3 the overload state.
    /// </summary>
    private static readonly string[] Outputs = { "HourlyDryWeatherLevelTimeSeries", "HourlyMeanLevelTimeSeries", "HourlyObstructionStateTimeSeries", "HourlyOverloadStateTimeSeries" };

    /// <summary>
    /// Five days of hourly levels from 2024-01-01: 0.2 at night (before 6:00), 0.3 by day; it rains on 2 January
    /// (0.35 at night, 0.6 by day); the pipe is blocked on 4 January from 10:00 to 15:00 (0.6).
    /// </summary>
    private static double Level(int hour) => (hour / 24, hour % 24) switch
    {
        (1, < 6) => 0.35,
        (1, _) => 0.6,
        (3, >= 10 and <= 15) => 0.6,
        (_, < 6) => 0.2,
        _ => 0.3,
    };

    /// <summary>
    /// The weather series has six daily values, 1 on the second day only. An empty string leaves
    /// the area without weather, and then nothing is computed.
    /// </summary>
    private static string Area(string weather = ",\"series\":{\"WeatherTimeSeries\":WEATHER}")
        => "{\"type\":\"RainArea\",\"name\":\"East\"" + weather.Replace("WEATHER", Series(6, d => d == 1 ? 1 : 0, 24)) + "}";

    /// <summary>
    /// The 121 hourly levels cover five full days plus the first hour of 6 January. With outputs,
    /// the four result series are attached with a ModelScalarDataSource; without them, the save
    /// command creates them.
    /// </summary>
    private static string Sensor(string name = "Level L1", string levels = null, bool outputs = true)
        => $"{{\"type\":\"SensorWithLevel\",\"name\":\"{name}\",\"parent\":\"East\",\"series\":{{\"HeightTimeSeries\":{levels ?? Series(121, Level)}}}"
            + (outputs ? ",\"attached\":{" + string.Join(",", Outputs.Select(o => $"\"{o}\":{{\"source\":\"ModelScalarDataSource\"}}")) + "}" : string.Empty) + "}";

    /// <summary>A pipe of 0.5: blocked at 1.8 times the dry-weather level (2.2 in wet weather), overloaded from 0.45.</summary>
    private static string Model(string name = "Blockage L1", string sensor = "Level L1", string extra = "", string attached = "")
        => $"{{\"type\":\"ObstructionModel\",\"name\":\"{name}\",\"properties\":{{\"LevelMeter\":\"{sensor}\",\"PipeDiameter\":0.5,\"HistoricComputeDepthDays\":7,\"Occurences\":{{\"Minimum\":1,\"Maximum\":2}}{extra}}}{attached}}}";

    /// <summary>The blockage and overload alarms, enabled.</summary>
    private static readonly string[] Alarms =
    {
        "{\"type\":\"ObstructionEventGlobalSettings\",\"name\":\"Blockage events\",\"properties\":{\"EnableEventComputation\":true}}",
        "{\"type\":\"PipeOverloadEventGlobalSettings\",\"name\":\"Overload events\",\"properties\":{\"EnableEventComputation\":true}}",
    };

    /// <summary>
    /// Days count from 1: day 4 reads from Day plus 3 days to Day plus 4 days, that is 4 January.
    /// Missing samples become NaN, and values are rounded to six decimals so averages such as 0.45
    /// compare exactly.
    /// </summary>
    private static double[] Written(FendaVia.Influx.Execution.EntityStore store, string output, int day, string sensor = "Level L1")
        => store.Find(sensor).GetAttachedScalarTimeSeries(output).GetDataSamples(Day.AddDays(day - 1), Day.AddDays(day)).Select(s => s.IsMissing ? double.NaN : Math.Round(s.Value, 6)).ToArray();

    /// <summary>
    /// Builds 24 expected hourly values. Stretches are inclusive and the first match wins, so
    /// Hours(0.3, (0, 5, 0.2)) gives 0.2 for hours 0 to 5 and 0.3 for 6 to 23.
    /// </summary>
    private static double[] Hours(double value, params (int From, int To, double Value)[] stretches)
        => Enumerable.Range(0, 24).Select(h => stretches.Where(s => h >= s.From && h <= s.To).Select(s => s.Value).DefaultIfEmpty(value).First()).ToArray();

    [Fact]
    public async Task AUserRunWritesTheFourHourlySeriesWithTheBlockedHoursMarked()
    {
        var host = Start(Area(), Sensor(), Model());

        string run = await Run(host, "tasks", "Blockage model", "--start", "2024-01-04T00:00:00Z", "--end", "2024-01-05T00:00:00Z");

        // The run also does the day before the start: 3 and 4 January.
        Assert.Contains("Level L1.HourlyObstructionStateTimeSeries", run);
        // 24 samples for 3 January and 24 for 4 January.
        Assert.Equal(48, host.Store.Find("Level L1").GetAttachedScalarTimeSeries(Outputs[2]).AllSamples.Count);
        // The profile of 4 January averages 1 and 3 January (2 January is rainy): 0.2 at night, 0.3 by day.
        Assert.Equal(Hours(0.3, (0, 5, 0.2)), Written(host.Store, Outputs[0], 4));
        Assert.Equal(Hours(0.3, (0, 5, 0.2), (10, 15, 0.6)), Written(host.Store, Outputs[1], 4));
        // 0.6 is at least 1.8 x 0.3 and at least 0.9 x 0.5.
        Assert.Equal(Hours(0, (10, 15, 1)), Written(host.Store, Outputs[2], 4));
        Assert.Equal(Hours(0, (10, 15, 1)), Written(host.Store, Outputs[3], 4));
        // 3 January keeps its ordinary levels, so no hour is marked.
        Assert.Equal(Hours(0), Written(host.Store, Outputs[2], 3));
    }

    /// <summary>
    /// The first run, before any arrival, writes nothing for the sensor. The arrive command records
    /// data from 4 January for the task, and the following run consumes it once.
    /// </summary>
    [Fact]
    public async Task TheTaskRunsOnTheDataThatArrivedAndThenOnNothingMore()
    {
        var host = Start(Area(), Sensor(), Model());

        Assert.DoesNotContain("Level L1", await Run(host, "tasks", "Blockage model"));
        string arrived = await Run(host, "arrive", "2024-01-04T00:00:00Z", "Blockage model", "then", "tasks", "Blockage model");

        // Levels from 4 January to 6 January 00:00 arrived: the days ending on 4, 5 and 6 January are computed once.
        Assert.Contains("Level L1.HourlyObstructionStateTimeSeries: 72 samples written", arrived);
        // Only the text after the last task header, from the second run, is checked: it names no
        // series, so nothing was recomputed.
        Assert.DoesNotContain("Level L1", arrived.Split("task Blockage model")[^1]);
        Assert.Equal(Hours(0, (10, 15, 1)), Written(host.Store, Outputs[2], 4));
        Assert.Equal(Hours(0), Written(host.Store, Outputs[2], 5));
    }

    /// <summary>
    /// The task covers 2 to 4 January, and the indicators read the same days. There are six blocked
    /// hours, 10 to 15 on 4 January. 2 January has eighteen overloaded hours, 6:00 to 23:00, while
    /// its night level of 0.35 stays below 0.45.
    /// </summary>
    [Fact]
    public async Task IndicatorsGiveTheBlockedAndOverloadedHoursPerDayAndTheThresholds()
    {
        var host = Start(Area(), Sensor(), Model());
        await Run(host, "tasks", "Blockage model", "--start", "2024-01-02T00:00:00Z", "--end", "2024-01-05T00:00:00Z");

        Assert.Equal(new[] { 0d, 0, 6 }, await Values(host, "Level L1", "ObstructionHoursPerDay", Day.AddDays(1), Day.AddDays(4)));
        // The rainy day is overloaded from 6:00 (0.6), but not blocked: 0.6 is below 2.2 x 0.3.
        Assert.Equal(new[] { 18d, 0, 6 }, await Values(host, "Level L1", "OverloadHoursPerDay", Day.AddDays(1), Day.AddDays(4)));
        // At 4 January 10:00 the profile is 0.3, so 1.8 x 0.3 = 0.54 and 2.2 x 0.3 = 0.66.
        Assert.Equal(new[] { 0.54 }, await Values(host, "Level L1", "DryWeatherThreshold", Day.AddDays(3).AddHours(10), Day.AddDays(3).AddHours(11)));
        Assert.Equal(new[] { 0.66 }, await Values(host, "Level L1", "WetWeatherThreshold", Day.AddDays(3).AddHours(10), Day.AddDays(3).AddHours(11)));
    }

    /// <summary>
    /// With a one-day step the threshold is one value per day, taken from the day's highest profile
    /// level; the night level of 0.2 would give 0.36.
    /// </summary>
    [Fact]
    public async Task ADailyThresholdIsTheHighestDryWeatherLevelOfTheDayTimesTheRatio()
    {
        var host = Start(Area(), Sensor(), Model());
        await Run(host, "tasks", "Blockage model", "--start", "2024-01-04T00:00:00Z", "--end", "2024-01-05T00:00:00Z");

        // 4 January's profile: 0.2 at night, 0.3 by day; one value for the day, 1.8 x 0.3.
        Assert.Equal(new[] { 0.54 }, await Values(host, "Level L1", "DryWeatherThreshold", Day.AddDays(3), Day.AddDays(4), TimeSpan.FromDays(1)));
    }

    [Fact]
    public async Task TheProfileLeavesOutRainyDaysAndTakesTheMedianOfAnHourOutsideTheLevelLimits()
    {
        // The L2 pair repeats L1 with level limits 0 to 0.5, so any difference between the two
        // sensors comes from the limits.
        var host = Start(Area(), Sensor(), Model(), Sensor("Level L2"), Model("Blockage L2", "Level L2", ",\"LevelLimits\":{\"Minimum\":0,\"Maximum\":0.5}"));

        await Run(host, "tasks", "Blockage model", "--start", "2024-01-03T00:00:00Z", "--end", "2024-01-06T00:00:00Z");

        // 3 January: only 1 January is a reference day, the rainy 2 January is left out.
        Assert.Equal(Hours(0.3, (0, 5, 0.2)), Written(host.Store, Outputs[0], 3));
        // 5 January: 3 and 4 January are the reference days; the blocked hours average 0.3 and 0.6.
        Assert.Equal(Hours(0.3, (0, 5, 0.2), (10, 15, 0.45)), Written(host.Store, Outputs[0], 5));
        // Above the limit of 0.5 the blocked hours of 4 January are not valid: the median of 3 January's alone.
        Assert.Equal(Hours(0.3, (0, 5, 0.2)), Written(host.Store, Outputs[0], 5, "Level L2"));
    }

    /// <summary>
    /// The -1 marker is turned into null in the JSON text, so hour indexes 56 and 57, 3 January
    /// 8:00 and 9:00, have no level. The extra Occurences entry asks for two reference days.
    /// </summary>
    [Fact]
    public async Task ADayWithAGapIsNeitherComputedNorAReferenceAndTooFewReferencesLeaveTheProfileMissing()
    {
        // No level from 3 January 8:00 to 10:00: a gap of three hours.
        string levels = Series(121, i => i is >= 56 and <= 57 ? -1 : Level(i)).Replace(",-1]", ",null]");
        var host = Start(Area(), Sensor(levels: levels), Model(extra: ",\"Occurences\":{\"Minimum\":2,\"Maximum\":2}"));

        await Run(host, "tasks", "--start", "2024-01-03T00:00:00Z", "--end", "2024-01-05T00:00:00Z");

        // 3 January itself holds the gap, so it gets no mean level.
        Assert.Empty(Written(host.Store, Outputs[1], 3));
        // 4 January has one reference day (1 January) where two are needed: levels are written, states are not.
        Assert.All(Written(host.Store, Outputs[0], 4), v => Assert.True(double.IsNaN(v)));
        Assert.All(Written(host.Store, Outputs[2], 4), v => Assert.True(double.IsNaN(v)));
        Assert.Equal(Hours(0.3, (0, 5, 0.2), (10, 15, 0.6)), Written(host.Store, Outputs[1], 4));
    }

    /// <summary>
    /// Blockage L3 is disabled. --models names L2 and L3, so L1 is skipped for not being named and
    /// L3 for being disabled. The second host's area has no weather series, so not even the mean
    /// level is written.
    /// </summary>
    [Fact]
    public async Task AUserRunComputesTheNamedEnabledModelsOnlyAndNothingWithoutWeather()
    {
        var host = Start(Area(), Sensor(), Model(), Sensor("Level L2"), Model("Blockage L2", "Level L2"), Sensor("Level L3"), Model("Blockage L3", "Level L3", ",\"Enable\":false"));

        await Run(host, "tasks", "--start", "2024-01-04T00:00:00Z", "--end", "2024-01-05T00:00:00Z", "--models", "Blockage L2,Blockage L3");

        Assert.Empty(Written(host.Store, Outputs[2], 4));
        Assert.Equal(Hours(0, (10, 15, 1)), Written(host.Store, Outputs[2], 4, "Level L2"));
        Assert.Empty(Written(host.Store, Outputs[2], 4, "Level L3"));

        var dry = Start(Area(string.Empty), Sensor(), Model());
        await Run(dry, "tasks", "--start", "2024-01-04T00:00:00Z", "--end", "2024-01-05T00:00:00Z");
        Assert.Empty(Written(dry.Store, Outputs[1], 4));
    }

    /// <summary>
    /// Both alarm settings are enabled. The task runs over 2 to 4 January, and then the events of 1
    /// to 5 January are listed with details.
    /// </summary>
    [Fact]
    public async Task AlarmsAreRaisedForTheBlockedAndOverloadedHoursOnly()
    {
        var host = Start(new[] { Area(), Sensor(), Model() }.Concat(Alarms).ToArray());
        await Run(host, "tasks", "Blockage model", "--start", "2024-01-02T00:00:00Z", "--end", "2024-01-05T00:00:00Z");

        string events = await Run(host, "events", "2024-01-01T00:00:00Z", "2024-01-06T00:00:00Z", "details");

        // Values are levels over the diameter: 0.6 / 0.5. Rain makes the overload of 2 January a wet-weather one.
        var raised = events.Split(Environment.NewLine).Where(l => l.StartsWith("2024", StringComparison.Ordinal)).ToArray();
        // The overload of 2 January, from 6:00 to midnight, is a warning. The blocked hours of 4
        // January give one blockage event and one overload event, both critical.
        Assert.Equal(
            new[] { "2024-01-02T06:00:00Z 2024-01-03T00:00:00Z Level L1 Is pipe considered overloaded during wet weather Warning 1.2", "2024-01-04T10:00:00Z 2024-01-04T16:00:00Z Level L1 Is pipe considered blocked during dry weather Critical 1.2", "2024-01-04T10:00:00Z 2024-01-04T16:00:00Z Level L1 Is pipe considered overloaded during dry weather Critical 1.2" },
            raised);
        Assert.Contains("      group Duration" + Environment.NewLine + "        indicator ObstructionHoursPerDay of Level L1: 6", events);
    }

    /// <summary>
    /// Hour indexes 100 and 101 are 5 January 4:00 and 5:00, set to 0.5, above the overload level
    /// of 0.45. The model's attached ObstructionEventGlobalSettings turns blockage events off while
    /// the global setting stays on.
    /// </summary>
    [Fact]
    public async Task AlarmsFollowTheSettingOfTheModelAndLastAtLeastTheMinimalDuration()
    {
        // Blockage alarms off on the model; a two-hour overload on 5 January is shorter than the three hours needed.
        string levels = Series(121, i => i is >= 100 and <= 101 ? 0.5 : Level(i));
        var host = Start(new[] { Area(), Sensor(levels: levels), Model(attached: ",\"attachedProperties\":{\"ObstructionEventGlobalSettings\":{\"EnableEventComputation\":false}}") }.Concat(Alarms).ToArray());
        await Run(host, "tasks", "Blockage model", "--start", "2024-01-04T00:00:00Z", "--end", "2024-01-06T00:00:00Z");

        string events = await Run(host, "events", "2024-01-03T00:00:00Z", "2024-01-06T00:00:00Z");

        Assert.Equal("2024-01-04T10:00:00Z 2024-01-04T16:00:00Z Level L1 Is pipe considered overloaded during dry weather Critical 1.2" + Environment.NewLine + "1 event(s)" + Environment.NewLine, events);
        // The overload state still marks hours 4 and 5 of 5 January; only the event is withheld.
        Assert.Equal(Hours(0, (4, 5, 1)), Written(host.Store, Outputs[3], 5));
    }

    /// <summary>
    /// client lists the composers and charts for the sensor at 5 January. The threshold line holds
    /// seven daily values, the last being 0.54 for 4 January. The line at 0.45 matches the overload
    /// level, 0.9 x 0.5.
    /// </summary>
    [Fact]
    public async Task TheSensorDetailsShowTheBlockageOverloadAndDurationCharts()
    {
        var host = Start(Area(), Sensor(), Model());
        await Run(host, "tasks", "Blockage model", "--start", "2024-01-04T00:00:00Z", "--end", "2024-01-05T00:00:00Z");

        string details = await Run(host, "client", "Level L1", "2024-01-05T00:00:00Z");

        Assert.Contains("composer FendaVia.Influx.Monitoring.Obstruction.SensorWithLevelEntityExtensions for SensorWithLevel" + Environment.NewLine + "  section 1 Blockage" + Environment.NewLine + "    chart horizon 7d", details);
        Assert.Contains("        indicator DryWeatherThreshold of Level L1 [Line]: 0.36 0.36 0.36 0.36 0.36 0.36 0.54", details);
        Assert.Contains("        line 0.45 ", details);
        Assert.Contains("        indicator ObstructionHoursPerDay of Level L1 [Column]: 6", details);
        Assert.Contains("        indicator OverloadHoursPerDay of Level L1 [Column]: 6", details);
        // This module adds no composer to the rain area.
        Assert.DoesNotContain("composer FendaVia.Influx.Monitoring.Obstruction", await Run(host, "client", "East"));
    }

    /// <summary>
    /// A disabled model leaves the module without a registered task.
    /// </summary>
    [Fact]
    public async Task TheTaskIsRegisteredOnlyWithAnEnabledModel()
    {
        var host = Start(Area(), Sensor(), Model(extra: ",\"Enable\":false"));

        Assert.DoesNotContain("task Blockage model", await Run(host, "modules"));
    }

    /// <summary>
    /// Of two autoconfigure runs, the first adds both event types and the second adds nothing. The
    /// mean level output gets the WaterColumnHeight quantity, and the blockage state gets none.
    /// </summary>
    [Fact]
    public async Task AutoConfigurationCreatesTheEventTypesOnceAndGivesTheLevelSeriesTheirQuantity()
    {
        var host = Start(Area(), Sensor(), Model());

        string runs = await Run(host, "autoconfigure", "2");

        Assert.Contains("ObstructionAutoConfigurator: added 2" + Environment.NewLine + "    added StandardEventType Probable pipe diameter blockage" + Environment.NewLine + "    added StandardEventType Probable pipe overloading", runs);
        Assert.Contains("ObstructionAutoConfigurator: nothing added", runs.Split("run 2")[1]);
        var sensor = host.Store.Find("Level L1");
        Assert.Equal("WaterColumnHeight", sensor.GetAttachedScalarTimeSeries(Outputs[1]).Quantity.Type);
        Assert.Null(sensor.GetAttachedScalarTimeSeries(Outputs[2]).Quantity);
    }

    /// <summary>
    /// The event types exist right after Start, so validation is clean at first. The delete
    /// command's output also carries the validation lines it triggers, and exactly one of them
    /// reports the missing type.
    /// </summary>
    [Fact]
    public async Task AMissingEventTypeIsReported()
    {
        var host = Start(Area(), Sensor(), Model());

        Assert.DoesNotContain("missing event type", await Run(host, "validate"));
        string deleted = await Run(host, "delete", "Probable pipe overloading");

        Assert.StartsWith("deleted StandardEventType Probable pipe overloading" + Environment.NewLine, deleted);
        Assert.Equal(new[] { "configuration: Error: Blockage model is missing event type Probable pipe overloading" }, deleted.Split(Environment.NewLine).Where(l => l.Contains("missing event type")));
    }

    /// <summary>
    /// The sensor starts without output series, and saving the model creates the four with their
    /// titles and quantities. Deleting the model removes the dry-weather, mean and blockage series.
    /// </summary>
    [Fact]
    public async Task SavingTheModelCreatesTheSensorSeriesAndDeletingItRemovesThreeOfThem()
    {
        var host = Start(Area(), Sensor(outputs: false), Model());

        string saved = await Run(host, "save", "Blockage L1");

        Assert.Equal(
            new[] { "Level L1: HourlyDryWeatherLevelTimeSeries \"Level meter dry weather level trend\" LiquidOrDischargeLevel", "Level L1: HourlyMeanLevelTimeSeries \"Level meter mean level trend\" LiquidOrDischargeLevel", "Level L1: HourlyObstructionStateTimeSeries \"Pipe blockage probability\" Score10", "Level L1: HourlyOverloadStateTimeSeries \"Pipe overloading\" Score10" },
            saved.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        string deleted = await Run(host, "delete", "Blockage L1");
        Assert.StartsWith("deleted Level L1.HourlyDryWeatherLevelTimeSeries", deleted);
        Assert.Contains("deleted ObstructionModel Blockage L1", deleted);
        // The overload state series is left on the sensor.
        Assert.Equal(new[] { Outputs[3] }, host.Store.Find("Level L1").AttachedSeries.Keys);
    }

    /// <summary>
    /// The model is disabled, yet validation still reports its sensor's missing height series.
    /// Saving the settings fills PerformanceTimeSeries, named after the settings; clearing
    /// ExecutionFaultTimeSeries then makes validation report the settings.
    /// </summary>
    [Fact]
    public async Task ValidationReportsASensorWithoutHeightSeriesAndSettingsWithoutFaultSeries()
    {
        var host = Start(Area(), "{\"type\":\"SensorWithLevel\",\"name\":\"Level L1\",\"parent\":\"East\"}", Model(extra: ",\"Enable\":false"), "{\"type\":\"ObstructionComputationSettings\",\"name\":\"Blockage settings\"}");
        var settings = host.Store.GetSingleton<ObstructionComputationSettings>();

        await Run(host, "save", "Blockage settings");
        Assert.Equal("Blockage settings", settings.PerformanceTimeSeries.Name);
        settings.ExecutionFaultTimeSeries = null;
        string errors = await Run(host, "validate");

        Assert.Contains("Blockage L1: Error: Height time series not present on level meter : Level L1", errors);
        Assert.Contains("Blockage settings: Error: ", errors);
    }

    /// <summary>
    /// Start creates exactly one settings entity, though none is declared. The overload alarm
    /// setting appears both globally and attached on IArea.
    /// </summary>
    [Fact]
    public async Task TheConfiguratorHasTheModelFormUnderLevelSensorsTheSettingsSingletonAndTheAlarmSettings()
    {
        var host = Start(Area(), Sensor(), Model());

        string configurator = await Run(host, "configurator");

        Assert.Contains("singleton ObstructionComputationSettings" + Environment.NewLine + "  global setting ObstructionEventGlobalSettings (Pipe blockage event global settings)" + Environment.NewLine + "  global setting PipeOverloadEventGlobalSettings (Pipe overloading event global settings)" + Environment.NewLine, configurator);
        Assert.Contains("attached setting PipeOverloadEventGlobalSettings on IArea (Pipe overloading event global settings)", configurator);
        Assert.Contains("form ObstructionModel (Hide): Enable, Inputs/LevelMeter, Inputs/PipeDiameter, Inputs/DryWeatherMaxLevelRatio, Inputs/WetWeatherMaxLevelRatio, Inputs/LoadingMaxRatio, Blockage dry weather profile parameters/HistoricComputeDepthDays", configurator);
        Assert.Contains("hierarchy SensorWithLevel > ObstructionModel", configurator);
        Assert.Single(host.Store.GetEntities<ObstructionComputationSettings>());
    }
}

/// <summary>
/// Parallelization is disabled for this collection because EventDefinition.RegisteredDefinitions is
/// process-wide and Close empties part of it.
/// </summary>
[CollectionDefinition("Event definitions", DisableParallelization = true)]
public class EventDefinitionsCollection
{
}

/// <summary>ObstructionModule's Closing, alone: the event definitions are registered for the whole process.</summary>
[Collection("Event definitions")]
public class ObstructionClosingTests
{
    /// <summary>
    /// Starting a host with only a rain area registers four definitions across the two event types,
    /// and closing it removes all of them.
    /// </summary>
    [Fact]
    public void ClosingClearsTheFourBlockageAndOverloadDefinitions()
    {
        var types = new[] { "Probable pipe diameter blockage", "Probable pipe overloading" };
        var host = Start("{\"type\":\"RainArea\",\"name\":\"East\"}");
        Assert.Equal(4, FendaVia.Influx.Events.EventDefinition.RegisteredDefinitions.Count(d => types.Contains(d.Type?.Name)));

        host.Close();

        Assert.DoesNotContain(FendaVia.Influx.Events.EventDefinition.RegisteredDefinitions, d => types.Contains(d.Type?.Name));
    }
}
