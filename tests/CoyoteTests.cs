/*
 * Each test starts its own host from JSON entity descriptions (type, name, parent, timestamped
 * series, properties, and attached series and properties), then checks the values CoyoteModule's
 * indicators compute over a range or the text the pumping station composer renders for a date.
 * Most tests share the Station fixture, so a change to it moves several expected values at once.
 */
using static Monitoring.Tests.TestPlatform;

namespace Monitoring.Tests;

/// <summary>CoyoteModule's indicator factories for pumps and pumping stations and its pumping station composer.</summary>
public class CoyoteTests
{
    /// <summary>
    /// A rain area holding one pumping station with two pumps: P1 has a capacity and event settings
    /// with a nominal range, while P2 has a single run value at noon and a single flow value, with
    /// no settings.
    /// </summary>
    private static readonly string[] Station =
    {
        "{\"type\":\"RainArea\",\"name\":\"Area\",\"series\":{\"RawRainTimeSeries\":[[\"2024-01-01T03:00:00Z\",2],[\"2024-01-01T04:00:00Z\",1]]}}",
        "{\"type\":\"PumpingStation\",\"name\":\"PS\",\"parent\":\"Area\",\"series\":{\"EstimatedFlow.DailyVolumeTimeSeries\":[[\"2024-01-01T00:00:00Z\",100],[\"2024-01-01T12:00:00Z\",20],[\"2024-01-02T00:00:00Z\",50]]}}",
        "{\"type\":\"Pump\",\"name\":\"P1\",\"parent\":\"PS\",\"properties\":{\"MaxFlowCapacity\":100},\"series\":{\"RunTimeSeries\":[[\"2024-01-01T00:00:00Z\",1],[\"2024-01-01T06:00:00Z\",0],[\"2024-01-02T00:00:00Z\",2]]},"
            + "\"attached\":{\"Estimated Flow\":[[\"2024-01-01T00:00:00Z\",10],[\"2024-01-02T00:00:00Z\",20]]},"
            + "\"attachedProperties\":{\"PumpEventSettings\":{\"EnableEventComputation\":true,\"NominalFlowRange.Minimum\":0.5,\"NominalFlowRange.Maximum\":0.9}}}",
        "{\"type\":\"Pump\",\"name\":\"P2\",\"parent\":\"PS\",\"series\":{\"RunTimeSeries\":[[\"2024-01-01T12:00:00Z\",3]]},\"attached\":{\"Estimated Flow\":[[\"2024-01-01T00:00:00Z\",4]]}}",
    };

    [Fact]
    public async Task PumpEstimatedFlowIsEachRunTimesTheFlowOfItsDay()
    {
        var host = Start(Station);

        // 1 × 10 and 0 × 10 on the first day, 2 × 20 on the second.
        Assert.Equal(new[] { 10d, 0, 40 }, await Values(host, "P1", "EstimatedFlow", Day, Day.AddDays(2)));
    }

    [Fact]
    public async Task StationEstimatedFlowSumsThePumpsOnTheUnionOfTheirTimes()
    {
        // At midnight and 06:00 of the first day P2 has no value yet, so the sums are P1's 10 and
        // 0 alone.
        var host = Start(Station);

        // P2 gives 3 × 4 = 12 from noon on; each pump holds its last value at the others' times.
        Assert.Equal(new[] { 10d, 0, 12, 52 }, await Values(host, "PS", "EstimatedFlow", Day, Day.AddDays(2)));
    }

    [Fact]
    public async Task StationEstimatedPumpedVolumeIsTheDailySumOfItsEstimatedVolumes()
    {
        var host = Start(Station);

        // The first day's volumes are 100 + 20 = 120, and the second day has only the single value
        // 50.
        Assert.Equal(new[] { 120d, 50 }, await Values(host, "PS", "EstimatedPumpedVolume24H", Day, Day.AddDays(2)));
    }

    [Fact]
    public async Task StationWithoutEstimatedVolumesHasNoPumpedVolumeAndAPumpWithoutFlowNoEstimatedFlow()
    {
        var host = Start(
            "{\"type\":\"PumpingStation\",\"name\":\"Bare\"}",
            "{\"type\":\"Pump\",\"name\":\"P\",\"parent\":\"Bare\",\"series\":{\"RunTimeSeries\":[[\"2024-01-01T00:00:00Z\",1]]}}");

        // Bare has no daily volume series, and P has run values but no attached Estimated Flow;
        // without that flow, the station made of P has no flow either.
        Assert.Empty(await Values(host, "Bare", "EstimatedPumpedVolume24H"));
        Assert.Null(await Compute(host, "P", "EstimatedFlow"));
        Assert.Null(await Compute(host, "Bare", "EstimatedFlow"));
    }

    [Fact]
    public async Task ComposerDrawsEachPumpEstimatedFlowWithItsNominalRangeAndCapacity()
    {
        var host = Start(Station);

        string client = await Run(host, "client", "PS", "2024-01-02T00:00:00Z");

        Assert.Contains("section 40 Estimated Flow", client);
        // The area's two rain values, 2 at 03:00 and 1 at 04:00 on the first day, sum to 3.
        Assert.Contains("rain of Area (H1): 3 over the day", client);
        // P1's static range 0.5..0.9 of its capacity 100, and its capacity line.
        Assert.Contains("group P1 min 0\n        series Estimated Flow [DataBlocks, Column]: 20 at 2024-01-02T00:00:00Z\n        range 50..90 with lines P1 #00800040\n        line 100 #00800040", client.Replace("\r", string.Empty));
        // P2 has no event settings: its flow only.
        Assert.Contains("group P2\n        series Estimated Flow [DataBlocks, Column]: 4 at 2024-01-01T00:00:00Z\n", client.Replace("\r", string.Empty));
    }

    [Fact]
    public async Task ComposerDrawsNothingWhenAPumpHasNoEstimatedFlow()
    {
        // P3 has no series at all, so the section is missing even though P1 still has its flow.
        var host = Start(Station[0], Station[1], Station[2], "{\"type\":\"Pump\",\"name\":\"P3\",\"parent\":\"PS\"}");

        Assert.DoesNotContain("section 40", await Run(host, "client", "PS", "2024-01-02T00:00:00Z"));
    }
}
