/*
 * Checks the steady-flow indicators of a collection system that adds two modelled inlets and
 * subtracts one outlet, using a shared week of generated series. Each test starts its own host
 * from JSON entities through TestPlatform.Start. It then reads indicators with Values, Named or
 * Compute, or runs the publication, autoconfigure or modules command and matches the text output.
 * Every expected number is derived from the Model parameters in Week, so changing one of them
 * changes the totals traced below.
 */
using FendaVia.Em2s.Configuration;
using static Monitoring.Tests.TestPlatform;

namespace Monitoring.Tests;

/// <summary>ECPModule: the steady-flow (ECP) indicators of collection systems, their publication and the colour scales.</summary>
public class EcpTests
{
    /// <summary>
    /// The second day of the week, the only one on which Model puts rain (hour index divided by 24
    /// equals 1); Rainy to Rainy plus one day is the period the daily assertions read.
    /// </summary>
    private static readonly DateTime Rainy = Day.AddDays(1);

    /// <summary>A week: nightly flow, steady and rain volumes hourly (rain 10:00-14:00 on the second day), the rest daily.</summary>
    private static string Model(string name, double night, double day, double steady, double rain, double wasteWater, string extra = "")
        => $"{{\"type\":\"SteadyFlowDiagModel\",\"name\":\"{name}\",\"series\":{{"
            + $"\"NightlyFlowTimeSeries\":{Series(168, i => i % 24 < 6 ? night : day)},"
            + $"\"SteadyVolumeTimeSeries\":{Series(168, _ => steady)},"
            + $"\"RainVolumeTimeSeries\":{Series(168, i => i / 24 == 1 && i % 24 is >= 10 and < 14 ? rain : 0)},"
            + $"\"WasteWaterVolumeTimeSeries\":{Series(7, _ => wasteWater, 24)},"
            + $"\"TotalVolumeTimeSeries\":{Series(7, d => (steady * 24) + wasteWater + (d == 1 ? 4 * rain : 0), 24)}{extra}}}}}";

    /// <summary>
    /// The attached SteadyFlowAreaProperties add Inlet A and Inlet B and subtract Outlet C. The
    /// default NetworkLength of 12 and rejection of 0.15 a head feed the infiltration factor and
    /// the population equivalent; an empty properties string drops both.
    /// </summary>
    private static string System(string type, string name, string properties = "\"NetworkLength\":12,\"TheoreticalRejectionPerCapita\":0.15")
        => $"{{\"type\":\"{type}\",\"name\":\"{name}\",\"properties\":{{{properties}}},\"attachedProperties\":{{\"SteadyFlowAreaProperties\":"
            + "{\"SteadyFlowDiagModelAdd\":[\"Inlet A\",\"Inlet B\"],\"SteadyFlowDiagModelSub\":[\"Outlet C\"]}}}";

    /// <summary>
    /// The Replace moves the four rain-over samples from 2024-01-01T00 to T03 onto 2024-01-02T10 to
    /// T13, the rain hours. On a dry day the totals are steady times 24 plus wastewater: 192, 132
    /// and 96. The rainy day adds 4 times rain, giving 212, 144 and 104.
    /// </summary>
    private static readonly string[] Week =
    {
        Model("Inlet A", 12, 30, 2, 5, 144, $",\"HourlyRainOverVolumeTimeSeries\":{Series(4, _ => 1)}".Replace("2024-01-01T0", "2024-01-02T1")),
        Model("Inlet B", 8, 20, 1.5, 3, 96, $",\"HourlyRainOverVolumeTimeSeries\":{Series(4, _ => 0.5)}".Replace("2024-01-01T0", "2024-01-02T1")),
        Model("Outlet C", 5, 15, 1, 2, 72),
        System("CollectionSystem", "ECP system"),
    };

    /// <summary>
    /// Daily reads a value series and Instant a named value for the same rainy day, so both query
    /// forms are checked. The produced volume 252 is also 60 + 168 + 24, the ECP, wastewater and
    /// ECPM volumes together.
    /// </summary>
    [Fact]
    public async Task IndicatorsBalanceTheAddedElementsAgainstTheSubtractedOneForADay()
    {
        var host = Start(Week);
        async Task<double> Daily(string indicator) => (await Values(host, "ECP system", indicator, Rainy, Rainy.AddDays(1))).Single();
        async Task<double?> Instant(string indicator) => (await Named(host, "ECP system", indicator, Rainy, Rainy.AddDays(1))).Values.Single();

        // Minimum flows 12 + 8 - 5; steady 24 x (2 + 1.5 - 1); wastewater 144 + 96 - 72; rain 4 x (5 + 3 - 2).
        Assert.Equal(15, await Daily("AreaMinimumFlow"));
        Assert.Equal(60, await Daily("AreaECPVolume"));
        Assert.Equal(168, await Daily("AreaWasteWaterVolume"));
        Assert.Equal(24, await Daily("AreaECPMVolume"));
        // Produced 212 + 144 - 104; total counts the added elements only; rain-over 4 x (1 + 0.5), C has none.
        Assert.Equal(252, await Daily("AreaProducedVolume"));
        Assert.Equal(356, await Daily("AreaTotalVolume"));
        Assert.Equal(6, await Daily("CollectionSewageSystemHourlyRainOverVolume"));
        // Here the status is 1: no subtracted volume exceeds the added ones, and every series has
        // a value on this day.
        Assert.Equal(1, await Daily("AreaECPVolumesValidationStatus"));
        Assert.Equal(252, await Instant("AreaInstantProducedVolume"));
        Assert.Equal(1, await Instant("AreaInstantECPVolumesValidationStatus"));

        // Ratios are fractions of the produced volume: 60 / 252, 168 / 252, 24 / 252.
        Assert.Equal(0.238095, await Instant("ParasiticClearWaterVolumeRatio"));
        Assert.Equal(0.666667, await Instant("WasteWaterVolumeRatio"));
        Assert.Equal(0.095238, await Instant("MeteoricClearWaterVolumeRatio"));
        // 60 a day over 12 of network; 168 a day over 0.15 a head.
        Assert.Equal(5, await Instant("CollectionSystemLinearInfiltrationFactor"));
        Assert.Equal(1120, await Instant("TheoreticalPopulationEquivalent"));
        // Here the ratio is 1 because no sample of the day carries an invalid flag.
        Assert.Equal(1, await Instant("ValidTotalVolumeRatio"));
    }

    /// <summary>
    /// A dry day produces 192 + 132 - 96 = 228, so the week totals 6 x 228 + 252 = 1620. The
    /// parasitic volume is 7 x 60 = 420, and the meteoric volume falls on the rainy day only.
    /// </summary>
    [Fact]
    public async Task RatiosOverSeveralDaysDivideTheirVolumesOrAverageTheDailyRatios()
    {
        var host = Start(Week);

        // Over the week as one period: six dry days of 228 and the rainy one of 252 give 420 / 1620 and 24 / 1620.
        Assert.Equal(420d / 1620, (await Named(host, "ECP system", "ParasiticClearWaterVolumeRatio", Day, Day.AddDays(7))).Values.Single()!.Value, 6);
        Assert.Equal(24d / 1620, (await Named(host, "ECP system", "MeteoricClearWaterVolumeRatio", Day, Day.AddDays(7))).Values.Single()!.Value, 6);
        // By day over three days: the mean of 60 / 228, 60 / 252 and 60 / 228, a fraction again.
        var byDay = (IEnumerable<DoubleNamedValue>)await Compute(host, "ECP system", "ParasiticClearWaterVolumeRatio", Day, Day.AddDays(3), TimeSpan.FromDays(1));
        Assert.Equal(((2 * 60d / 228) + (60d / 252)) / 3, byDay.Single().Value!.Value, 6);
    }

    /// <summary>
    /// A sewage system with the same attached properties gives each of the three publication groups
    /// an entity; ECP system appears under both DrainagesAreas and CollectionSystems.
    /// </summary>
    [Fact]
    public async Task PublicationGivesTheEcpVolumesOfTheThreeTypes()
    {
        var host = Start(Week.Append(System("CollectionSewageSystem", "Sewage system")).ToArray());

        string published = await Run(host, "publication", "2024-01-02T00:00:00Z", "2024-01-03T00:00:00Z");

        string nl = Environment.NewLine;
        // Within DrainagesAreas the volumes come in the order ECP, ECPM, wastewater, each with one
        // sample at the start of 2 January.
        Assert.Contains($"DrainagesAreas{nl}  ECP system.AreaECPVolume{nl}  2024-01-02T00:00:00Z 60{nl}  ECP system.AreaECPMVolume{nl}  2024-01-02T00:00:00Z 24{nl}  ECP system.AreaWasteWaterVolume{nl}  2024-01-02T00:00:00Z 168", published);
        Assert.Contains($"CollectionSystems{nl}  ECP system.AreaECPVolume{nl}  2024-01-02T00:00:00Z 60", published);
        Assert.Contains($"CollectionSewageSystems{nl}  Sewage system.AreaECPVolume{nl}  2024-01-02T00:00:00Z 60", published);
    }

    /// <summary>
    /// The host holds only a bare collection system, so the first of two runs adds both scales and
    /// the second finds them present.
    /// </summary>
    [Fact]
    public async Task AutoConfigurationCreatesTheColourScalesOnce()
    {
        var host = Start("{\"type\":\"CollectionSystem\",\"name\":\"Network\"}");

        string runs = await Run(host, "autoconfigure", "2");

        Assert.Contains("run 1" + Environment.NewLine + "  ECPModule EcpColorScaleAutoConfigurator: added 2", runs);
        Assert.Contains("run 2" + Environment.NewLine + "  ECPModule EcpColorScaleAutoConfigurator: nothing added" + Environment.NewLine, runs);
        var scales = host.Store.GetEntities<ColorScale>().ToList();
        // ValidDaysEcp is stored first, so scales[1] is the Ecp scale.
        Assert.Equal(new[] { "ValidDaysEcp", "Ecp" }, scales.Select(s => s.ColorIdentifier));
        // Five stops from 0 to 0.8 in steps of 0.2.
        Assert.Equal("DefaultEcp (Ecp): 0:#FF28A745 0.2:#FF90EE90 0.4:#FFFFFF00 0.6:#FFFFA500 0.8:#FFFF0000", scales[1].ToString());
    }

    /// <summary>
    /// A user scale with the identifier ECP in upper case counts as the Ecp scale. Only
    /// ValidDaysEcp is added, and the user's scale stays first.
    /// </summary>
    [Fact]
    public async Task AScaleOfTheSameIdentifierInAnyCaseIsKept()
    {
        var host = Start("{\"type\":\"ColorScale\",\"name\":\"Mine\",\"properties\":{\"ColorIdentifier\":\"ECP\"}}");

        await Run(host, "autoconfigure");

        Assert.Equal(new[] { "Mine", "ValidDaysEcp" }, host.Store.GetEntities<ColorScale>().Select(s => s.Name));
    }

    [Fact]
    public async Task TheModuleRegistersItsClientModuleName()
    {
        var host = Start("{\"type\":\"CollectionSystem\",\"name\":\"Network\"}");

        string modules = await Run(host, "modules");

        Assert.Contains("  publication EcpPublicationWebServiceConfigurator" + Environment.NewLine + "  client module ECPModule", modules);
    }

    /// <summary>
    /// Both faults are made by Replace on Model's output, and string.Replace returns the text
    /// unchanged when it finds no match. B keeps two daily wastewater samples, so the third day has
    /// none and fails. The second day passes.
    /// </summary>
    [Fact]
    public async Task StatusFailsWhenTheSubtractedVolumeExceedsTheAddedOneOrASeriesHasNoValue()
    {
        var host = Start(
            Model("Inlet A", 12, 30, 2, 5, 144),
            Model("Inlet B", 8, 20, 1.5, 3, 96).Replace($",\"WasteWaterVolumeTimeSeries\":{Series(7, _ => 96, 24)}", $",\"WasteWaterVolumeTimeSeries\":{Series(2, _ => 96, 24)}"),
            Model("Outlet C", 5, 15, 1, 2, 72).Replace($"\"SteadyVolumeTimeSeries\":{Series(168, _ => 1)}", $"\"SteadyVolumeTimeSeries\":{Series(168, i => i < 24 ? 4 : 1)}"),
            System("CollectionSystem", "ECP system"));

        // On the first day C's steady volume (96) exceeds A's and B's (84); B's wastewater stops after the second day.
        Assert.Equal(new[] { 0d, 1, 0 }, await Values(host, "ECP system", "AreaECPVolumesValidationStatus", Day, Day.AddDays(3), TimeSpan.FromDays(1)));
        // Negative net steady volume is not clipped here: only the samples are made positive.
        Assert.Equal(new[] { -12d }, await Values(host, "ECP system", "AreaECPVolume", Day, Day.AddDays(1)));
    }

    /// <summary>
    /// C's wastewater holds two samples, the second with a false third element. The period of the 3
    /// January sample gives 1 and that of the 4 January sample gives 0.
    /// </summary>
    [Fact]
    public async Task ValidTotalVolumeRatioCountsOnlyPeriodsWithoutInvalidSamples()
    {
        var invalid = "[[\"2024-01-03T00:00:00Z\",72],[\"2024-01-04T00:00:00Z\",72,false]]";
        var host = Start(Week[0], Week[1], Week[2].Replace($"\"WasteWaterVolumeTimeSeries\":{Series(7, _ => 72, 24)}", $"\"WasteWaterVolumeTimeSeries\":{invalid}"), Week[3]);

        Assert.Equal(1, (await Named(host, "ECP system", "ValidTotalVolumeRatio", Day.AddDays(2), Day.AddDays(3))).Values.Single());
        Assert.Equal(0, (await Named(host, "ECP system", "ValidTotalVolumeRatio", Day.AddDays(3), Day.AddDays(4))).Values.Single());
    }

    /// <summary>
    /// Bare has no attached properties and throws. Base is a CollectionSystemBase, which the
    /// population equivalent rejects. No length lacks NetworkLength, so only the infiltration
    /// factor is null, while 0.15 a head still gives 1120.
    /// </summary>
    [Fact]
    public async Task ComputationsNeedTheSteadyFlowPropertiesAndASupportedArea()
    {
        var host = Start(
            Week[0], Week[1], Week[2],
            "{\"type\":\"CollectionSystem\",\"name\":\"Bare\"}",
            System("CollectionSystemBase", "Base", string.Empty),
            System("CollectionSewageSystem", "No length", "\"TheoreticalRejectionPerCapita\":0.15"));

        var missing = await Assert.ThrowsAsync<InvalidOperationException>(() => Values(host, "Bare", "AreaECPVolume"));
        Assert.StartsWith("No SteadyFlow property attached", missing.Message);
        var unsupported = await Assert.ThrowsAsync<InvalidOperationException>(() => Named(host, "Base", "TheoreticalPopulationEquivalent"));
        Assert.StartsWith("Not supported Area type", unsupported.Message);
        Assert.Null((await Named(host, "No length", "CollectionSystemLinearInfiltrationFactor")).Values.Single());
        Assert.Equal(1120, (await Named(host, "No length", "TheoreticalPopulationEquivalent")).Values.Single());
    }
}
