/*
 * Adds an estimated-flow chart section to a pumping station's details view, but only when every
 * pump of the station has an "Estimated Flow" series attached. PopulateClientEntityDetails finds
 * the first rain-area ancestor and builds a chart whose first group carries hourly rain on a
 * secondary axis. It then adds one group per pump, in name order. Each pump group shows its
 * estimated flow as columns and, when the pump's event settings give a nominal flow range, adds
 * the range and a line at the pump's maximum flow capacity.
 */
using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Water.Entities;
using FendaVia.Em2s;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.Events;

namespace FendaVia.Influx.Monitoring.Coyote;

internal class PumpingStationExtensions : IClientEntityDetailsContent, IClientEntityComposer
{
    public const string EstimatedPumpedVolume1hTag = "EstimatedPumpedVolume1h";

    public void PopulateClientEntityDetails(ClientCompositionContext context, EntityDetails details)
    {
        ValidationHelper.IsNotNull(context.Entity, nameof(context.Entity));
        IPumpingStation? pumpingStation = (IPumpingStation)context.Entity;

        // The Select is deferred, so this sequence is evaluated twice: once by the All check and
        // again by the ordered loop.
        IEnumerable<Pump> allPumps = pumpingStation.Pumps.Select(p => p as Pump);

        // A single pump without the series drops the whole section. A station with no pumps
        // passes, because All is true on an empty sequence.
        if (!allPumps.All(p => p.GetAttachedScalarTimeSeries("Estimated Flow") is not null))
        {
            return;
        }

        RainArea rainArea = context.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(pumpingStation);

        Chart? chart = details.CreateNewSection(40, General.GeneralResources.EstimatedFlow, type: 0).CreateChart();

        ChartGroup estimatedFlowGroup = chart.CreateGroup().SetSmallHeight();
        estimatedFlowGroup.VerticalAxis.Clear();
        estimatedFlowGroup.AddRainInSecondaryAxis(rainArea, Client.RainIndicatorPeriod.H1);

        // Ordering by name keeps the pump groups in a stable order from one render to the next.
        foreach (Pump pump in allPumps.OrderBy(p => p.Name))
        {
            AddPumpChartGroup(chart, estimatedFlowGroup, pump);
        }
    }

    private static void AddPumpChartGroup(Chart chart, ChartGroup group, Pump pump)
    {
        Em2s.TimeSeries.ScalarTimeSeries? estimatedFlowTimeSeries = pump.GetAttachedScalarTimeSeries("Estimated Flow");
        if (estimatedFlowTimeSeries is null)
        {
            return;
        }

        ChartGroup pumpChartGroup = chart.CreateGroup(pump.Name).AddTimeSeries(estimatedFlowTimeSeries, ChartDataStyleType.DataBlocks, serieType: ChartSerieType.Column);

        PumpEventSettings? pumpEventSettings = pump.GetAttachedProperty<PumpEventSettings>();
        // Missing settings, disabled event computation or no range leaves only the flow columns,
        // with no axis minimum and no annotations.
        if (pumpEventSettings?.EnableEventComputation == false || pumpEventSettings?.NominalFlowRange is null)
        {
            return;
        }

        // The axis is pinned at zero only for pumps that get annotations.
        pumpChartGroup.MainVerticalAxis.Minimum = 0;

        // Add nominal flow range
        AddNominalFlowRangeAnnotation(group, pump, pumpChartGroup, pumpEventSettings);

        // Add max flow capacity line
        double maxFlow = pump.MaxFlowCapacity;
        // The capacity line has an empty label and uses the green colour constant.
        pumpChartGroup.AddLineAnnotation(maxFlow, string.Empty, Consts.GreenHexCode);
    }

    private static void AddNominalFlowRangeAnnotation(ChartGroup group, Pump pump, ChartGroup pumpChartGroup, PumpEventSettings pumpEventSettings)
    {
        if (pumpEventSettings.NominalFlowRange is PumpEventStaticConditionBetween staticThreshold)
        {
            // Static bounds are fractions of capacity. For example, bounds of 0.2 and 0.9 on a
            // pump of capacity 150 draw a range from 30 to 135.
            staticThreshold.AddRangeAnnotationWithLinesToChartGroup(pumpChartGroup, min => pump.MaxFlowCapacity * min, max => pump.MaxFlowCapacity * max, pump.Name);
        }

        // The two type checks are independent, and a range of any other type adds nothing.
        if (pumpEventSettings.NominalFlowRange is PumpEventDynamicConditionBetween dynamicThreshold)
        {
            dynamicThreshold.AddMinAndMaxTimeSeriesThresholdToChartGroup(pumpChartGroup);
        }
    }
}
