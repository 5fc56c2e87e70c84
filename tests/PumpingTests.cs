using static Monitoring.Tests.TestPlatform;

namespace Monitoring.Tests;

/// <summary>PumpingModule's indicator factories for collection sewage systems and collection systems.</summary>
public class PumpingTests
{
    /// <summary>
    /// PS1's two pumps give 0.5 x 24 + 0.25 x 24 = 18 h of functioning and 4 + 2 = 6 starts. PS1
    /// pumps 10 and PS2 pumps 20, so the area pumps 30 an hour. PS3 sits in a CollectionSystem
    /// rather than in Network.
    /// </summary>
    private static readonly string[] Network =
    {
        "{\"type\":\"CollectionSewageSystem\",\"name\":\"Network\"}",
        $"{{\"type\":\"PumpingStation\",\"name\":\"PS1\",\"parent\":\"Network\",\"series\":{{\"FlowTimeSeries\":{Series(25, _ => 10)},\"ReferenceFlow.HourlyVolumeTimeSeries\":{Series(24, _ => 10)},\"ReferenceFlow.DailyVolumeTimeSeries\":{Series(1, _ => 240)}}}}}",
        $"{{\"type\":\"Pump\",\"name\":\"P1\",\"parent\":\"PS1\",\"attached\":{{\"FunctioningTime1h\":{Series(24, _ => 0.5)},\"NumberOfStart1h\":{Series(24, i => i % 6 == 0 ? 1 : 0)}}}}}",
        $"{{\"type\":\"Pump\",\"name\":\"P2\",\"parent\":\"PS1\",\"attached\":{{\"FunctioningTime1h\":{Series(24, _ => 0.25)},\"NumberOfStart1h\":{Series(24, i => i % 12 == 0 ? 1 : 0)}}}}}",
        $"{{\"type\":\"PumpingStation\",\"name\":\"PS2\",\"parent\":\"Network\",\"series\":{{\"FlowTimeSeries\":{Series(25, _ => 20)}}}}}",
        "{\"type\":\"CollectionSystem\",\"name\":\"Upstream\"}",
        $"{{\"type\":\"PumpingStation\",\"name\":\"PS3\",\"parent\":\"Upstream\",\"series\":{{\"FlowTimeSeries\":{Series(25, _ => 5)},\"ReferenceFlow.DailyVolumeTimeSeries\":{Series(1, _ => 120)}}}}}",
    };

    [Fact]
    public async Task CollectionSewageSystemIndicatorsSumThePumpsAndStationsBelowTheArea()
    {
        // Every test builds its own host from the same entries, so no computed state is shared
        // between tests.
        var host = Start(Network);

        Assert.Equal(new[] { 18d }, await Values(host, "Network", "PumpingFunctioningTime"));
        Assert.Equal(new[] { 6d }, await Values(host, "Network", "PumpingNumberStarts"));
        // This comes only from PS1's daily volume series. PS2 has none, so it adds nothing here.
        Assert.Equal(new[] { 240d }, await Values(host, "Network", "PumpedVolume24H"));
        Assert.Equal(Enumerable.Repeat(30d, 24), await Values(host, "Network", "AreaPumpedVolume"));
        // 30 an hour from PS1 and PS2 over 24 hours gives 720.
        Assert.Equal(720, (await Named(host, "Network", "AreaInstantPumpedVolume"))["Pumped volume"]);
    }

    [Fact]
    public async Task CalendarPumpingHasOneRowPerStationAndNoValuesForAStationWithoutPumps()
    {
        var host = Start(Network);

        var table = await Table(host, "Network", "CalendarPumping");

        Assert.Equal(new[] { "Pumped volume", "Pumping number starts", "Pumping functioning time" }, table.Headers);
        Assert.Equal("PS1: 240 | 6 | 18", table.Rows[0].ToString());
        // PS2 has neither pumps nor reference volume series, so each of its cells shows "-"
        // instead of 0.
        Assert.Equal("PS2: - | - | -", table.Rows[1].ToString());
    }

    [Fact]
    public async Task CollectionSystemIndicatorsComputeForCollectionSystems()
    {
        var host = Start(Network);

        Assert.Equal(new[] { 120d }, await Values(host, "Upstream", "PumpedVolume24H"));
        Assert.Equal(Enumerable.Repeat(5d, 24), await Values(host, "Upstream", "AreaPumpedVolume"));
        // The station itself gets no such indicator; only the area above it does.
        Assert.Empty(host.Indicators.For(host.Store.Find("PS3"), "PumpedVolume24H"));
    }
}
