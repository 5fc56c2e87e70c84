/*
 * Drives the storage module end to end. Each test starts a host from JSON entities (a GUI setting,
 * the Reservoirs area and tanks under it) and runs a console command. It then reads the area's
 * attached series or the command's printed output. The area series are read only after a tasks
 * run, because the tests expect that run to have filled them. Observed reads hourly samples and
 * turns missing ones into NaN. Forecast reads one forecast run, found by the hour it was issued.
 */
using FendaVia.Influx.Monitoring.Storage;
using Monitoring.Host;
using static Monitoring.Tests.TestPlatform;

namespace Monitoring.Tests;

/// <summary>StorageModule: the area storage indicators task, its auto-configurator, form, settings and singleton.</summary>
public class StorageTests
{
    /// <summary>
    /// The three-hour default forecast horizon is the window the forecast tests read: a run issued
    /// at 03:00 gives three hourly values, at 03:00, 04:00 and 05:00.
    /// </summary>
    private const string Gui = "{\"type\":\"GuiSettings\",\"name\":\"Gui\",\"properties\":{\"DefaultForecast\":\"03:00:00\"}}";

    // Tank A is measured every half hour (threshold 5: the 00:30-01:00 rise of exactly 5 does not count); tank B has
    // only a model series (no threshold). Both have a forecast run made at 03:00.
    private static readonly string TankA = "{\"type\":\"StorageTank\",\"name\":\"A\",\"parent\":\"Reservoirs\","
        + "\"attachedProperties\":{\"StorageTankCoreIndicatorProperties\":{\"Threshold\":5}},"
        + $"\"series\":{{\"VolumeTimeSeries\":{Series(12, i => new[] { 100, 110, 115, 130, 125, 140, 150, 150, 140, 120, 100, 90 }[i], 0.5)}}},"
        + "\"forecasts\":{\"ModelVolumeTimeSeries\":{\"2024-01-01T03:00:00Z\":[[\"2024-01-01T03:00:00Z\",150],[\"2024-01-01T04:00:00Z\",160],[\"2024-01-01T05:00:00Z\",175]]}}}";

    /// <summary>
    /// Tank B has no threshold, so every rise counts. In its 03:00 run, 70→72→80 adds rises of 2
    /// and 8 to the area.
    /// </summary>
    private static readonly string TankB = "{\"type\":\"StorageTank\",\"name\":\"B\",\"parent\":\"Reservoirs\","
        + $"\"series\":{{\"ModelVolumeTimeSeries\":{Series(6, i => new[] { 50, 58, 60, 70, 65, 65 }[i])}}},"
        + "\"forecasts\":{\"ModelVolumeTimeSeries\":{\"2024-01-01T03:00:00Z\":[[\"2024-01-01T03:00:00Z\",70],[\"2024-01-01T04:00:00Z\",72],[\"2024-01-01T05:00:00Z\",80]]}}}";

    /// <summary>
    /// Passing null leaves out the attached virtual setting, so the area has no override of its
    /// own. "true" and "false" go in as raw JSON booleans.
    /// </summary>
    private static string Area(string attached = null)
        => "{\"type\":\"CollectionSystem\",\"name\":\"Reservoirs\"" + (attached is null ? string.Empty : $",\"attachedProperties\":{{\"StorageIndicatorsVirtualSettings\":{{\"UseVirtualStorageTankForAreaIndicators\":{attached}}}}}") + "}";

    /// <summary>
    /// Reads hours samples from Day and maps missing samples to NaN, so a gap can be asserted. The
    /// default of 6 covers hours 0–5; the first test asks for 7 to reach the empty hour 6.
    /// </summary>
    private static double[] Observed(PlatformHost host, string tag, int hours = 6)
        => host.Store.Find("Reservoirs").GetAttachedScalarTimeSeries(tag).GetDataSamples(Day, Day.AddHours(hours)).Select(s => s.IsMissing ? double.NaN : s.Value).ToArray();

    /// <summary>
    /// Selects the run issued at Day plus hour from the area series' forecasts.
    /// </summary>
    private static double[] Forecast(PlatformHost host, string tag, int hour)
        => host.Store.Find("Reservoirs").GetAttachedScalarTimeSeries(tag).Forecasts[Day.AddHours(hour)].Select(s => s.Value).ToArray();

    [Fact]
    public async Task TaskWritesTheAreaHourlyDynamicAndMaximumStoredVolumesFromItsMeasuredTanks()
    {
        var host = Start(Gui, Area(), TankA, TankB);

        await Run(host, "tasks");

        // Rises above 5 in each hour (counted in the hour of the later sample); 0 when the tank has samples but no
        // rise; missing when it has none. The unmeasured tank B is left out of the observed values.
        Assert.Equal(new[] { 10, 15, 15, 10, 0, 0, double.NaN }, Observed(host, "AreaDynamicStoredVolume", 7));
        // Each hour's maximum stored volume: hour 0 holds A's 100 and 110, so it gives 110; hour 3
        // holds 150 twice, so it gives 150.
        Assert.Equal(new[] { 110d, 130, 140, 150, 140, 100 }, Observed(host, "AreaMaxStoredVolume"));
    }

    [Fact]
    public async Task TaskComputesEachForecastRunOverTheDefaultForecastHorizonFromTheModelSeries()
    {
        // Both tanks hold a 03:00 run, so both feed that run's area values.
        var host = Start(Gui, Area(), TankA, TankB);

        await Run(host, "tasks");

        // 03:00 to 06:00: A rises 10 then 15 (above 5), B rises 2 then 8; the summed volumes are 220, 232, 255.
        Assert.Equal(new[] { 0d, 12, 23 }, Forecast(host, "AreaDynamicStoredVolume", 3));
        Assert.Equal(new[] { 220d, 232, 255 }, Forecast(host, "AreaMaxStoredVolume", 3));
    }

    [Fact]
    public async Task TaskComputesTheForecastRunsOfAModelSeriesThatHoldsNoOtherSamples()
    {
        var host = Start(Gui, Area(), TankA);

        await Run(host, "tasks");

        // The tracker records the runs A's model series already holds: A rises 10 then 15 (above 5).
        Assert.Equal(new[] { 0d, 10, 15 }, Forecast(host, "AreaDynamicStoredVolume", 3));
        // With B absent, the maximum series is A's run unchanged.
        Assert.Equal(new[] { 150d, 160, 175 }, Forecast(host, "AreaMaxStoredVolume", 3));
    }

    [Fact]
    public async Task TaskRunsAgainOnlyOnWhatTheTrackerRecordedSinceTheLastRun()
    {
        var host = Start(Gui, Area(), TankA, TankB);
        await Run(host, "tasks");

        // Running the named task alone prints one line naming it, which shows the task is
        // registered under that name.
        Assert.Equal("task Area indicators task", (await Run(host, "tasks", "Area indicators task")).Trim());

        ((StorageTank)host.Store.Find("B")).ModelVolumeTimeSeries.WriteForecast(Day.AddHours(4), new[] { new DataSample<double>(Day.AddHours(4), 70), new DataSample<double>(Day.AddHours(5), 90), new DataSample<double>(Day.AddHours(6), 85) });
        await Run(host, "tasks");

        // Only B holds a 04:00 run, so A is left out. The rise 70→90 gives 20 with no threshold,
        // the fall 90→85 gives 0, and the maximum series equals B's run.
        Assert.Equal(new[] { 0d, 20, 0 }, Forecast(host, "AreaDynamicStoredVolume", 4));
        Assert.Equal(new[] { 70d, 90, 85 }, Forecast(host, "AreaMaxStoredVolume", 4));
    }

    [Fact]
    public async Task VirtualSettingOnTheAreaFeedsTheModelSeriesOfUnmeasuredTanksIntoObservedValues()
    {
        var host = Start(Gui, Area("true"), TankA, TankB);

        await Run(host, "tasks");

        // Hour 1 is A's 15 plus B's rise from 50 to 58 (8), giving 23. In hour 0 B has only its
        // first sample, so it adds no rise and the value stays 10.
        Assert.Equal(new[] { 10d, 23, 17, 20, 0, 0 }, Observed(host, "AreaDynamicStoredVolume"));
        // Each hour adds B's model value to A's hourly maximum: 110+50=160, 130+58=188, and so on.
        Assert.Equal(new[] { 160d, 188, 200, 220, 205, 165 }, Observed(host, "AreaMaxStoredVolume"));
    }

    [Fact]
    public async Task GlobalVirtualSettingAppliesBelowAreasWhoseOwnSettingDoesNotOverrideIt()
    {
        const string global = "{\"type\":\"StorageIndicatorsVirtualSettings\",\"name\":\"Global\",\"properties\":{\"UseVirtualStorageTankForAreaIndicators\":true}}";
        var on = Start(Gui, global, Area(), TankA, TankB);
        var off = Start(Gui, global, Area("false"), TankA, TankB);

        await Run(on, "tasks");
        await Run(off, "tasks");

        // The area has no setting of its own, so the global flag brings B in: 110+50 gives 160. In
        // off, the area's own false keeps A's 110 alone.
        Assert.Equal(160, Observed(on, "AreaMaxStoredVolume")[0]);
        Assert.Equal(110, Observed(off, "AreaMaxStoredVolume")[0]);
    }

    [Fact]
    public async Task AutoConfiguratorCreatesTheAreaSeriesItDoesNotFindAndKeepsTheOthers()
    {
        // Network already carries an AreaMaxStoredVolume series, while Reservoirs carries neither
        // area series.
        var host = Start(Area(), $"{{\"type\":\"CollectionSewageSystem\",\"name\":\"Network\",\"attached\":{{\"AreaMaxStoredVolume\":{Series(1, _ => 1)}}}}}");

        string applied = await Run(host, "autoconfigure");

        Assert.Contains("added ScalarTimeSeries Reservoirs.AreaDynamicStoredVolume", applied);
        Assert.Contains("added ScalarTimeSeries Reservoirs.AreaMaxStoredVolume", applied);
        Assert.Contains("Network.AreaDynamicStoredVolume", applied);
        Assert.DoesNotContain("Network.AreaMaxStoredVolume", applied);
        // The existing series is kept as it was and still reports the Volume quantity.
        Assert.Equal("Volume", host.Store.Find("Network").GetAttachedScalarTimeSeries("AreaMaxStoredVolume").Quantity.ToString());
    }

    [Fact]
    public async Task FormBuilderShowsTheSchedulerAndTheVirtualFlagRegisteredAsGlobalAndAttachedSetting()
    {
        // The configurator command prints the registered forms and settings as text lines.
        string configurator = await Run(Start(Area()), "configurator");

        Assert.Contains("form AreaStorageIndicatorsSetting (Read, Write): InfluxScheduler", configurator);
        Assert.Contains("form StorageIndicatorsVirtualSettings (Read, Write): UseVirtualStorageTankForAreaIndicators", configurator);
        Assert.Contains("global setting StorageIndicatorsVirtualSettings (General settings)", configurator);
        Assert.Contains("attached setting StorageIndicatorsVirtualSettings on CollectionSystemBase (General settings)", configurator);
    }

    [Fact]
    public void SettingSingletonIsCreatedHourlyWhenMissingAndADisabledSchedulerRegistersNoTask()
    {
        var created = Start(Area());
        var disabled = Start(Area(), "{\"type\":\"AreaStorageIndicatorsSetting\",\"name\":\"Off\",\"properties\":{\"InfluxScheduler\":{\"Enable\":false}}}");

        // With no setting entity, the host creates exactly one, scheduled hourly, and registers
        // one task for it.
        var setting = Assert.Single(created.Store.GetEntities<AreaStorageIndicatorsSetting>());
        Assert.Equal(TimeSpan.FromHours(1), setting.InfluxScheduler.Period);
        Assert.Equal("Area indicators task", Assert.Single(created.TaskRegistrations.Tasks).Name);
        // An existing setting is kept rather than replaced, and its disabled scheduler leaves no
        // task registered.
        Assert.Equal("Off", Assert.Single(disabled.Store.GetEntities<AreaStorageIndicatorsSetting>()).Name);
        Assert.Empty(disabled.TaskRegistrations.Tasks);
    }
}
