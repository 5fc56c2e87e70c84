/*
 * Builds the details panel for a wastewater treatment plant from its regulatory data.
 * PopulateClientEntityDetails reads the entity store once and passes that same entity list to
 * every helper, so the regulatory lookups for the plant, each flow and each pollutant all search
 * one snapshot. It adds one section of stacked wet- and dry-weather volume charts, then one
 * section per pollutant that charts the daily mass of each connected flow plus an efficiency
 * series. Section order numbers count up from 10 in that sequence.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.Extensions;
using FendaVia.Influx.Monitoring.RegulatoryReport.Entities;

namespace FendaVia.Influx.Monitoring.RegulatoryReport;
using WasteWaterTreatmentPlant = FendaVia.Influx.Entities.WasteWaterTreatmentPlant;

/// <summary>
/// Extensions for IClientEntityComposer.
/// </summary>
#pragma warning disable CA1812 // Avoid uninstantiated internal classes
internal class WasteWaterTreatmentPlantEntityExtensions : IClientEntityDetailsContent, IClientEntityComposer
#pragma warning restore CA1812 // Avoid uninstantiated internal classes
{
    /// <summary>
    /// Adds nothing when the plant has no regulatory entity in the store, so the volume and
    /// pollutant sections appear together or not at all.
    /// </summary>
    public void PopulateClientEntityDetails(ClientCompositionContext context, EntityDetails details)
    {
        IEnumerable<EntityBase> entities = context.EntityStore.Entities;

        // The cast expects the composed entity to be a WasteWaterTreatmentPlant; any other runtime
        // type throws InvalidCastException.
        WasteWaterTreatmentPlant wwtp = (WasteWaterTreatmentPlant)context.Entity;
        var wwtpRegulatoryProperties = wwtp.GetRegulatoryEntity(entities);
        if (wwtpRegulatoryProperties is not null)
        {
            // The post-increment gives the volume section order 10 and hands 11 on to the
            // pollutants; with three pollutants their sections get 11, 12 and 13.
            int order = 10;
            AddWetDryWeatherVolumeGroup(details, wwtpRegulatoryProperties, wwtp, order++);

            CreateChartPolluantSection(context, details, wwtp, entities, order);
        }
    }

    /// <summary>
    /// Picks the pollutant list in two tiers: the regulatory properties of the collection sewage
    /// system linked to this plant win if their list has any element, otherwise the sewage system
    /// linked to the plant is used, and with neither the result is empty.
    /// </summary>
    private static List<RegulatoryPollutant> GetPollutants(ClientCompositionContext context, WasteWaterTreatmentPlant wwtp)
    {
        // SingleOrDefault throws InvalidOperationException if more than one collection sewage
        // system's properties point at this plant; systems whose attached properties are null are
        // passed over by the e?. check.
        var pollutantFromCollectionAssets = context.EntityStore.Entities
            .OfType<CollectionSewageSystem>()
            ?.Select(css => css.GetAttachedProperty<CollectionSewageSystemRegulatoryProperties>())
            ?.SingleOrDefault(e => e?.WasteWaterTreatmentPlant?.Id == wwtp.Id);

        var pollutants = new List<RegulatoryPollutant>();
        if (pollutantFromCollectionAssets?.Pollutants.Any() == true)
        {
            // Entries with an empty Guid are dropped; if every entry is empty the result is an
            // empty list and the sewage system tier is not consulted.
            pollutants = pollutantFromCollectionAssets.Pollutants.Where(e => e.Id != Guid.Empty).ToList();
        }
        else
        {
            // As above, two sewage systems linked to the same plant make SingleOrDefault throw.
            var pollutantFromWwtp = context.EntityStore.Entities.OfType<SewageSystem>()
                .SingleOrDefault(e => e.WasteWaterTreatmentPlant?.Id == wwtp.Id);

            if (pollutantFromWwtp is not null && pollutantFromWwtp.Pollutants.Count > 0)
            {
                pollutants.AddRange(pollutantFromWwtp.Pollutants.Where(e => e.Id != Guid.Empty));
            }
        }

        return pollutants;
    }

    /// <summary>
    /// The rain area is the plant's first RainArea ancestor in the default hierarchy and is shared
    /// by all pollutant sections; each pollutant takes the next order number after the one passed
    /// in.
    /// </summary>
    private static void CreateChartPolluantSection(ClientCompositionContext context, EntityDetails details, WasteWaterTreatmentPlant wwtp, IEnumerable<EntityBase> entities, int order)
    {
        var rainArea = context.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(wwtp);
        var polluants = GetPollutants(context, wwtp);

        foreach (var polluant in polluants)
        {
            BuildPollutantSection(details, wwtp, rainArea, polluant, entities, order++);
        }
    }

    private static void BuildPollutantSection(EntityDetails details, WasteWaterTreatmentPlant wwtp, RainArea rainArea, RegulatoryPollutant pollutant, IEnumerable<EntityBase> entities, int order)
    {
        // The section is titled with the pollutant name, so each pollutant gets its own section.
        var section = details.CreateNewSection(order, pollutant.Name, 0);

        // Mass and rain share one chart over a seven-day horizon.
        var chartPolluantMass = section.CreateChart().SetObservedHorizon(TimeSpan.FromDays(7));
        var chartPolluantMassGroup = chartPolluantMass.CreateGroup(RegulatoryReportResources.Mass);

        // Hourly rain goes on the secondary axis so its scale does not distort the mass columns.
        chartPolluantMass.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.oneHour, chartPolluantMassGroup);

        // Series are added in the sequence upstream overflows, inflows, outflows, bypasses, which
        // sets their order in the stacked columns; external inflows get no mass series here.
        foreach (var overflow in wwtp.UpStreamOverflows)
        {
            AddDailyMassTimeseriesToChart(pollutant, chartPolluantMassGroup, overflow, FlowType.UpstreamOverflow, entities);
        }

        foreach (var inflow in wwtp.Inflows)
        {
            AddDailyMassTimeseriesToChart(pollutant, chartPolluantMassGroup, inflow, FlowType.Inflow, entities);
        }

        foreach (var outflow in wwtp.Outflows)
        {
            AddDailyMassTimeseriesToChart(pollutant, chartPolluantMassGroup, outflow, FlowType.Outflow, entities);
        }

        foreach (var byPass in wwtp.ByPasses)
        {
            AddDailyMassTimeseriesToChart(pollutant, chartPolluantMassGroup, byPass, FlowType.ByPass, entities);
        }

        StringHelper.FormatCurrentUICulture(RegulatoryReportResources.RegulatoryEfficiency, pollutant);
        var regulatoryEfficiency = wwtp.GetRegulatoryEfficiency(pollutant, entities);

        // The efficiency series goes into its own group on the same chart, and only when both the
        // efficiency entity and its time series exist.
        if (regulatoryEfficiency is not null && regulatoryEfficiency.EfficiencyTimeSeries is not null)
        {
            chartPolluantMass.CreateGroup(RegulatoryReportResources.EfficiencyTimeSeries)
                .AddTimeSeries(regulatoryEfficiency.EfficiencyTimeSeries);
        }
    }

    /// <summary>
    /// Uses two stacking groups, one for wet weather and one for dry, so the two totals stack
    /// separately; each flow kind adds its paired wet and dry series only when the plant has at
    /// least one link of that kind.
    /// </summary>
    private static void AddWetDryWeatherVolumeGroup(EntityDetails details, RegulatoryWasteWaterTreatmentPlant regulatoryWwtp, WasteWaterTreatmentPlant wwtp, int order)
    {
        var section = details.CreateNewSection(order, RegulatoryReportResources.RegulatoryVolumes, 0);
        var chartVolumes = section.CreateChart().SetObservedHorizon(TimeSpan.FromDays(7));
        // The first group receives only wet-weather series and the second only dry-weather series;
        // every branch below adds one series to each.
        var wetWatherGroup = chartVolumes.CreateGroup().EnableStackingChart();
        var dryWeatherGroup = chartVolumes.CreateGroup().EnableStackingChart();

        if (wwtp.Inflows.Any())
        {
            wetWatherGroup.CreateScalarTimeSeries(
                regulatoryWwtp.InflowWetWeatherOverflowVolumeTimeSeries,
                chartDataStyleType: ChartDataStyleType.cumulative,
                chartSerieType: ChartSerieType.stackedColumn).SetColor(FlowType.Inflow.GetColor());

            dryWeatherGroup.CreateScalarTimeSeries(
                regulatoryWwtp.InflowDryWeatherOverflowVolumeTimeSeries,
                chartDataStyleType: ChartDataStyleType.cumulative,
                chartSerieType: ChartSerieType.stackedColumn).SetColor(FlowType.Inflow.GetColor());
        }

        if (wwtp.ExternalInflows.Any())
        {
            // External inflows reuse the bypass colour, so in this chart they cannot be told apart
            // from bypasses by colour alone.
            wetWatherGroup.CreateScalarTimeSeries(
                regulatoryWwtp.ExternalInflowWetWeatherOverflowVolumeTimeSeries,
                chartDataStyleType: ChartDataStyleType.cumulative,
                chartSerieType: ChartSerieType.stackedColumn).SetColor(FlowType.ByPass.GetColor());

            dryWeatherGroup.CreateScalarTimeSeries(
                regulatoryWwtp.ExternalInflowDryWeatherOverflowVolumeTimeSeries,
                chartDataStyleType: ChartDataStyleType.cumulative,
                chartSerieType: ChartSerieType.stackedColumn).SetColor(FlowType.ByPass.GetColor());
        }

        if (wwtp.Outflows.Any())
        {
            wetWatherGroup.CreateScalarTimeSeries(
                regulatoryWwtp.OutflowWetWeatherOverflowVolumeTimeSeries,
                chartDataStyleType: ChartDataStyleType.cumulative,
                chartSerieType: ChartSerieType.stackedColumn).SetColor(FlowType.Outflow.GetColor());

            dryWeatherGroup.CreateScalarTimeSeries(
                regulatoryWwtp.OutflowDryWeatherOverflowVolumeTimeSeries,
                chartDataStyleType: ChartDataStyleType.cumulative,
                chartSerieType: ChartSerieType.stackedColumn).SetColor(FlowType.Outflow.GetColor());
        }

        if (wwtp.UpStreamOverflows.Any())
        {
            wetWatherGroup.CreateScalarTimeSeries(
                regulatoryWwtp.UpstreamWetWeatherOverflowVolumeTimeSeries,
                chartDataStyleType: ChartDataStyleType.cumulative,
                chartSerieType: ChartSerieType.stackedColumn).SetColor(FlowType.UpstreamOverflow.GetColor());

            dryWeatherGroup.CreateScalarTimeSeries(
                regulatoryWwtp.UpstreamDryWeatherOverflowVolumeTimeSeries,
                chartDataStyleType: ChartDataStyleType.cumulative,
                chartSerieType: ChartSerieType.stackedColumn).SetColor(FlowType.UpstreamOverflow.GetColor());
        }

        if (wwtp.ByPasses.Any())
        {
            wetWatherGroup.CreateScalarTimeSeries(
                regulatoryWwtp.ByPassWetWeatherOverflowVolumeTimeSeries,
                chartDataStyleType: ChartDataStyleType.cumulative,
                chartSerieType: ChartSerieType.stackedColumn).SetColor(FlowType.ByPass.GetColor());

            dryWeatherGroup.CreateScalarTimeSeries(
                regulatoryWwtp.ByPassDryWeatherOverflowVolumeTimeSeries,
                chartDataStyleType: ChartDataStyleType.cumulative,
                chartSerieType: ChartSerieType.stackedColumn).SetColor(FlowType.ByPass.GetColor());
        }
    }

    /// <summary>
    /// Chooses the lookup by runtime type: FlowMeter and SewerOverflowBase each resolve their own
    /// per-pollutant regulatory entity, and any other entity type adds no series.
    /// </summary>
    private static void AddDailyMassTimeseriesToChart<TEntity>(RegulatoryPollutant polluant, ChartGroup chartPolluantMassGroup, TEntity entity, FlowType flowType, IEnumerable<EntityBase> entities) where TEntity : InfluxEntity
    {
        // The colour comes from the flow type, so every series of one flow kind looks the same and
        // the translated flow-type label in the title tells them apart.
        var color = flowType.GetColor();
        if (entity is FlowMeter flowmeter)
        {
            var regulatoryPolluantFlowmeter = flowmeter.GetRegulatoryPollutantEntity(polluant, entities);
            // A missing regulatory entity or a missing daily mass series skips this flow silently
            // instead of adding an empty series.
            if (regulatoryPolluantFlowmeter is not null && regulatoryPolluantFlowmeter.DailyMassTimeSeries is not null)
            {
                // Daily masses are drawn as cumulative stacked columns, which matches the style of
                // the volume chart.
                chartPolluantMassGroup.CreateScalarTimeSeries(regulatoryPolluantFlowmeter.DailyMassTimeSeries,
                    chartDataStyleType: ChartDataStyleType.cumulative,
                    chartSerieType: ChartSerieType.stackedColumn
                    ).SetTitle(regulatoryPolluantFlowmeter.DailyMassTimeSeries.Name, flowType.GetTranslation()).SetColor(color);
            }
        }
        else if (entity is SewerOverflowBase overflow)
        {
            var regulatoryPolluantOvrlow = overflow.GetRegulatoryPollutantEntity(polluant, entities);
            if (regulatoryPolluantOvrlow is not null && regulatoryPolluantOvrlow.DailyMassTimeSeries is not null)
            {
                chartPolluantMassGroup.CreateScalarTimeSeries(regulatoryPolluantOvrlow.DailyMassTimeSeries,
                    chartDataStyleType: ChartDataStyleType.cumulative,
                    chartSerieType: ChartSerieType.stackedColumn
                    ).SetTitle(regulatoryPolluantOvrlow.DailyMassTimeSeries.Name, flowType.GetTranslation()).SetColor(color);
            }
        }
    }
}
