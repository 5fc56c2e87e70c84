/*
 * Builds the client view of a pumping station: a tooltip and a detail page of charts.
 * GetClientTooltip reads the reference flow's daily volume at the query time.
 * PopulateClientEntityDetails looks up the first RainArea ancestor once and passes it to each
 * section builder. It then fills the run group, the number-of-starts, functioning-time, flows and
 * volumes charts in that order. The flow and volume groups are built as lists of SeriesWithTitle
 * and handed to AddSeriesToGroup, which drops null series and marks the reference one. Per-pump
 * groups are ordered by pump name and take annotations from the pump's PumpEventSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Entities.Models;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.Events;
using FendaVia.Influx.Monitoring.StandardIndicators;

namespace FendaVia.Influx.Monitoring.General;

/// <summary>
/// Holds no fields; every call works only from the context, entity and details it is given.
/// </summary>
internal class PumpingStationExtensions : IClientEntityDetailsContent, IClientEntityComposer, IClientEntityTooltip
{
    /// <summary>
    /// Returns no rows when the entity is not a PumpingStation or has no reference flow daily
    /// volume. Otherwise it returns exactly one PumpedVolume row.
    /// </summary>
    public IEnumerable<TooltipData> GetClientTooltip(ClientCompositionContext context)
    {
        // Reference flow daily volume represents outcoming flow
        // used in the indicator computation of pumping station
        var referenceTimeSeries = (context.Entity as PumpingStation)?.ReferenceFlow?.DailyVolumeTimeSeries;

        if (referenceTimeSeries == null)
            return Array.Empty<TooltipData>();

        var lastDataSample = referenceTimeSeries.GetDataSample(context.TimeContext.QueryTime);

        // With no sample at the query time, the row is still returned with an empty value, so the
        // label stays visible.
        if (lastDataSample == null)
            return new[] { new TooltipData(GeneralResources.PumpedVolume, ClientInstantValue.CreateEmpty()) };

        var formattedData = context.FormattedDataSampleConverter.GetFormattedDataSample(
            referenceTimeSeries, lastDataSample);

        return new[] { new TooltipData(GeneralResources.PumpedVolume, new ClientInstantValue(formattedData)) };
    }


    /// <summary>
    /// The cast throws InvalidCastException if the entity does not implement IPumpingStation. The
    /// run group must come first because it inserts into a chart that already exists, while the
    /// later calls each create a new section.
    /// </summary>
    public void PopulateClientEntityDetails(ClientCompositionContext context, EntityDetails details)
    {
        var entity = (IPumpingStation)context.Entity;

        var rainArea = context.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(entity);
        PopulateClientEntityRunChart(entity, details);
        PopulateClientEntityNumberOfStartsChart(entity, details, rainArea);
        PopulateClientEntityRunningDurationChartChart(entity, details, rainArea);

        // Because && binds tighter than ||, the external-flow test is its own alternative: any
        // external entry with a flow series is enough. If no flow series exists anywhere, the
        // flows section is omitted, but the volumes section is always created.
        if (entity.TheoricalFlow?.FlowTimeSeries != null ||
            entity.MeasuredOutcomingFlow?.FlowTimeSeries != null ||
            entity.MeasuredIncommingFlow?.FlowTimeSeries != null ||
            entity.EstimatedFlow?.FlowTimeSeries != null ||
            entity.ExternalFlowAndVolumes is { } outerFlows && outerFlows.Any(f => f.FlowTimeSeries != null))
        {
            PopulateClientEntityFlowsChart(context, rainArea, entity, details);
        }

        PopulateClientEntityVolumesChart(entity, rainArea, details);
    }

    /// <summary>
    /// Entries whose TimeSeries is null are skipped, so callers can list optional series freely.
    /// The entry equal (==) to referenceTimeSeries gets the Reference resource appended in
    /// parentheses, for example Title plus " (" + Reference + ")".
    /// </summary>
    private static void AddSeriesToGroup(ScalarTimeSeries referenceTimeSeries,
        ChartGroup group, List<SeriesWithTitle> seriesWithTitle,
        ChartSerieType chartSerieType)
    {
        foreach (var serieWithTitle in seriesWithTitle.Where(series => series.TimeSeries != null))
        {
            var chartSerie = group.CreateScalarTimeSeries(serieWithTitle.TimeSeries)
                .SetRepresentationType(chartSerieType);

            var serieTitle = serieWithTitle.Title;
            // The null check keeps a missing reference from tagging anything.
            if (referenceTimeSeries != null && serieWithTitle.TimeSeries == referenceTimeSeries)
            {
                serieTitle += " (" + GeneralResources.Reference + ")";
            }

            chartSerie.SetTitle(serieTitle);
        }
    }

    /// <summary>
    /// Incoming flow group: the measured incoming flow first, then every external flow typed
    /// Incoming, all drawn as lines. The ReferenceFlow series is tagged if present.
    /// </summary>
    private static void BuildIncomingFlowGroup(IPumpingStation entity, Chart flowChart)
    {
        var incomingFlowsGroup = flowChart.CreateGroup(GeneralResources.IncomingFlows);
        var incomingFlows = new List<SeriesWithTitle>()
        {
            new(entity.MeasuredIncommingFlow?.FlowTimeSeries, GeneralResources.IncomingFlow)
        };

        // An external flow whose FlowTimeSeries is null gets a null title and is skipped later. The
        // pipeline is lazy and runs during AddRange.
        var externalFlows = entity.ExternalFlowAndVolumes?
            .Where(f => f.FlowAndVolumesType == FlowAndVolumesType.Incoming)
            .Select(f => new SeriesWithTitle(f.FlowTimeSeries, f.FlowTimeSeries?.Name));

        // ExternalFlowAndVolumes being null makes the whole ?. chain null, so this guard avoids an
        // ArgumentNullException from AddRange.
        if (externalFlows != null)
            incomingFlows.AddRange(externalFlows);
        AddSeriesToGroup(entity.ReferenceFlow?.FlowTimeSeries, incomingFlowsGroup, incomingFlows,
            ChartSerieType.Line);
    }


    /// <summary>
    /// Outgoing flow group, in order: measured outgoing, theoretical, estimated, then Outgoing
    /// external flows. The group is created even when every series is null, which leaves it empty.
    /// </summary>
    private static void BuildOutcomingFlowGroup(IPumpingStation entity, Chart flowChart)
    {
        var outcomingFlowsGroup = flowChart.CreateGroup(GeneralResources.OutcomingFlows);

        var outcomingFlows = new List<SeriesWithTitle>()
        {
            new(entity.MeasuredOutcomingFlow?.FlowTimeSeries, GeneralResources.MeasuredOutcomingFlow),
            new(entity.TheoricalFlow?.FlowTimeSeries, GeneralResources.TheoricalFlow),
            new(entity.EstimatedFlow?.FlowTimeSeries, GeneralResources.EstimatedFlow)
        };

        var externalFlows = entity.ExternalFlowAndVolumes?
            .Where(f => f.FlowAndVolumesType == FlowAndVolumesType.Outgoing)
            .Select(f => new SeriesWithTitle(f.FlowTimeSeries, f.FlowTimeSeries?.Name));

        if (externalFlows != null)
            outcomingFlows.AddRange(externalFlows);
        AddSeriesToGroup(entity.ReferenceFlow?.FlowTimeSeries, outcomingFlowsGroup, outcomingFlows,
            ChartSerieType.Line);
    }

    /// <summary>
    /// Daily-volume counterpart of the incoming flow group. It uses DailyVolumeTimeSeries, draws
    /// areas instead of lines, and tags the ReferenceFlow daily volume.
    /// </summary>
    private static void BuildIncomingDailyVolumeGroup(IPumpingStation entity, Chart volumesChart)
    {
        var incomingVolumesGroup = volumesChart.CreateGroup(GeneralResources.DailyIncomingVolumes);
        var incomingVolumes = new List<SeriesWithTitle>()
        {
            new(entity.MeasuredIncommingFlow?.DailyVolumeTimeSeries, GeneralResources.MeasuredDailyIncomingVolume),
        };

        var externalVolumes = entity.ExternalFlowAndVolumes?.Where(f => f.FlowAndVolumesType == FlowAndVolumesType.Incoming)
            .Select(f => new SeriesWithTitle(f.DailyVolumeTimeSeries, f.DailyVolumeTimeSeries?.Name));

        if (externalVolumes != null)
            incomingVolumes.AddRange(externalVolumes);
        AddSeriesToGroup(entity.ReferenceFlow?.DailyVolumeTimeSeries, incomingVolumesGroup, incomingVolumes,
            ChartSerieType.Area);
    }

    /// <summary>
    /// Daily-volume counterpart of the outgoing flow group, with the same three built-in series in
    /// the same order, drawn as areas.
    /// </summary>
    private static void BuildOutcomingDailyVolumeGroup(IPumpingStation entity, Chart volumesChart)
    {
        var outcomingVolumesGroup = volumesChart.CreateGroup(GeneralResources.DailyOutcomingVolumes);
        var outcomingVolumes = new List<SeriesWithTitle>()
        {
            new(entity.MeasuredOutcomingFlow?.DailyVolumeTimeSeries, GeneralResources.MeasuredDailyOutcomingFlowVolume),
            new(entity.TheoricalFlow?.DailyVolumeTimeSeries, GeneralResources.DailyTheoricalVolume),
            new(entity.EstimatedFlow?.DailyVolumeTimeSeries, GeneralResources.DailyEstimatedVolume)
        };

        var externalVolumes = entity.ExternalFlowAndVolumes?.Where(f => f.FlowAndVolumesType == FlowAndVolumesType.Outgoing)
            .Select(f => new SeriesWithTitle(f.DailyVolumeTimeSeries, f.DailyVolumeTimeSeries?.Name));

        if (externalVolumes != null)
            outcomingVolumes.AddRange(externalVolumes);
        AddSeriesToGroup(entity.ReferenceFlow?.DailyVolumeTimeSeries, outcomingVolumesGroup, outcomingVolumes,
            ChartSerieType.Area);
    }


    /// <summary>
    /// Group order in the flows chart is: rain (yearly period), outgoing flows, incoming flows, the
    /// weir's discharged flow when it has a series, then the pump groups.
    /// </summary>
    void PopulateClientEntityFlowsChart(ClientCompositionContext context, RainArea rainArea, IPumpingStation entity,
        EntityDetails details)
    {
        var flowChart = details.CreateNewSection(30, GeneralResources.EntityFlows).CreateChart();
        CreateRainChart(flowChart, rainArea, RainIndicatorPeriod.Year);

        BuildOutcomingFlowGroup(entity, flowChart);
        BuildIncomingFlowGroup(entity, flowChart);

        //dischargedFlow
        if (entity.Weir?.FlowTimeSeries != null)
        {
            var dischargedFlow = flowChart.CreateGroup(GeneralResources.DischargedFlow);
            dischargedFlow.AddTimeSeries(entity.Weir.FlowTimeSeries, null, ChartSerieType.Area, "", null,
                GeneralResources.DischargedFlow);
        }

        PopulateClientEntityCoyotePumpsChart(context, flowChart, entity);
    }

    /// <summary>
    /// The volumes chart uses a daily rain period and lists outgoing before incoming volumes. The
    /// discharged-volume group depends on the weir having a flow series.
    /// </summary>
    void PopulateClientEntityVolumesChart(IPumpingStation entity, RainArea rainArea, EntityDetails details)
    {
        var volumesChart = details.CreateNewSection(50, GeneralResources.Volumes).CreateChart();
        CreateRainChart(volumesChart, rainArea, RainIndicatorPeriod.Day);

        BuildOutcomingDailyVolumeGroup(entity, volumesChart);
        BuildIncomingDailyVolumeGroup(entity, volumesChart);

        if (entity.Weir?.FlowTimeSeries != null)
        {
            var dischargedVolume = entity.Weir.Flow?.DailyVolumeTimeSeries;
            var dischargedVolumeGroup = volumesChart.CreateGroup(GeneralResources.DailyDischargedVolume);
            dischargedVolumeGroup.AddTimeSeries(dischargedVolume, null, null, "", null,
                GeneralResources.DailyDischargedVolume);
        }
    }

    /// <summary>
    /// Chooses how pump flows appear on the flows chart. If the station has no compute method, or
    /// one whose exact type is not PumpingStationFlowMethod, or if every pump has a non-fixed-speed
    /// method, each pump gets its own group. Otherwise, if every pump has an attached "Estimated
    /// Flow" series, the chart gets a 30-day horizon and the estimation model's flow profile. If
    /// neither holds, nothing is added.
    /// </summary>
    void PopulateClientEntityCoyotePumpsChart(ClientCompositionContext context, Chart flowChart, IPumpingStation entity)
    {
        bool noFlowMethodAndUsingDefaultMethod = true;
        if (entity.FlowTimeSeries?.ComputeMethod != null)
        {
            // GetType() compares exact types, so a subclass of PumpingStationFlowMethod counts as
            // a different method here.
            noFlowMethodAndUsingDefaultMethod =
                entity.FlowTimeSeries.ComputeMethod.GetType() != typeof(PumpingStationFlowMethod);
        }

        // Every entry in Pumps is expected to be a Pump: the as cast gives null for anything else,
        // and p.Name would then throw.
        var pumps = entity.Pumps
            .Select(p => p as Pump)
            .OrderBy(p => p.Name)
            .ToArray();

        // All() is true for an empty pump list, so a station without pumps takes the first branch
        // below. That branch then adds no groups.
        bool allPumpsUseMethods = pumps.All(p => p.FlowTimeSeries?.ComputeMethod != null) &&
                                  pumps.All(p =>
                                      p.FlowTimeSeries?.ComputeMethod.GetType() != typeof(FixedSpeedPumpFlowMethod));

        bool allPumpsUsesEstimatedFlowTimeSeries =
            pumps.All(pump => pump.GetAttachedScalarTimeSeries("Estimated Flow") != null);

        var pumpIds = entity.Pumps.Select(p => p.Id).ToList();
        // Finds the estimation model that shares at least one pump id with this station.
        // SingleOrDefault throws InvalidOperationException if two models match.
        var model = context.EntityStore.Entities.OfType<PumpingFlowEstimationModel>().SingleOrDefault(m =>
            m.Pumps.Any(pump => pump != null && pumpIds.Contains(pump.Id)));

        if (noFlowMethodAndUsingDefaultMethod || allPumpsUseMethods)
        {
            CreatePumpGroup(pumps, flowChart, entity, model);
        }
        else if (allPumpsUsesEstimatedFlowTimeSeries)
        {
            flowChart.SetObservedHorizon(TimeSpan.FromDays(30));
            if (model != null)
            {
                flowChart.AddTimeSeries(model.FlowProfileTimeSeries, chartDataStyleType: ChartDataStyleType.Solid8,
                    chartSerieType: ChartSerieType.Line);
            }
        }
    }

    /// <summary>
    /// Recomputes the same two flags on the pumps it receives. Each pump gets a group named after
    /// it, in name order. The group shows the pump's own flow series when all pumps use methods, or
    /// its "Estimated Flow" as steps when the model lists that pump. In every case the annotations
    /// are added.
    /// </summary>
    void CreatePumpGroup(IEnumerable<Pump> pumps, Chart flowChart, IPumpingStation entity,
        PumpingFlowEstimationModel model)
    {
        bool allPumpsUseMethods = pumps.All(p => p.FlowTimeSeries?.ComputeMethod != null) &&
                                  pumps.All(p =>
                                      p.FlowTimeSeries?.ComputeMethod.GetType() != typeof(
                                          FixedSpeedPumpFlowMethod));

        bool allPumpsUsesEstimatedFlowTimeSeries =
            pumps.All(pump => pump.GetAttachedScalarTimeSeries("Estimated Flow") != null);

        foreach (var pump in pumps.OrderBy(p => p.Name))
        {
            var pumpChartGroup = flowChart.CreateGroup(pump.Name);
            if (allPumpsUseMethods)
            {
                pumpChartGroup.AddTimeSeries(pump.FlowTimeSeries);
            }
            else if (allPumpsUsesEstimatedFlowTimeSeries && model?.Pumps?.Any() == true &&
                     model.Pumps.SingleOrDefault(p => p.Id == pump.Id) != null)
            {
                pumpChartGroup.AddTimeSeries(pump.GetAttachedScalarTimeSeries("Estimated Flow"),
                    chartDataStyleType: ChartDataStyleType.Solid8,
                    chartSerieType: ChartSerieType.StepLeft);
            }

            AddAnnotations(pump, pumpChartGroup);
        }
    }

    /// <summary>
    /// Draws annotations only when event computation is enabled and a nominal flow range is set.
    /// The axis is then pinned at zero and a line is drawn at MaxFlowCapacity.
    /// </summary>
    private void AddAnnotations(Pump pump, ChartGroup pumpChartGroup)
    {
        var pumpEventSettings = pump.GetAttachedProperty<PumpEventSettings>();
        if (pumpEventSettings?.EnableEventComputation == true &&
            pumpEventSettings.NominalFlowRange != null)
        {
            pumpChartGroup.MainVerticalAxis.Minimum = 0d;

            if (pumpEventSettings.NominalFlowRange is PumpEventStaticConditionBetween staticFlowCondition)
            {
                // Static bounds are fractions of capacity. For example, min 0.8 and max 1.1 with
                // MaxFlowCapacity 100 give a band from 80 to 110.
                staticFlowCondition.AddRangeAnnotationWithLinesToChartGroup(pumpChartGroup,
                    min => pump.MaxFlowCapacity * min,
                    max => pump.MaxFlowCapacity * max,
                    pump.Name);
            }

            if (pumpEventSettings.NominalFlowRange is PumpEventDynamicConditionBetween dynamicFlowCondition)
            {
                dynamicFlowCondition.AddMinAndMaxTimeSeriesThresholdToChartGroup(pumpChartGroup);
            }

            double maxFlowCapacity = pump.MaxFlowCapacity;
            pumpChartGroup.AddLineAnnotation(maxFlowCapacity);
        }
    }

    /// <summary>
    /// Draws into the main chart by default. When the entity is a concrete PumpingStation and the
    /// first section is a StackPanel with at least two widgets, it draws into the second widget,
    /// whose content must be a Chart or the cast throws. Sections must then hold at least one
    /// entry.
    /// </summary>
    void PopulateClientEntityRunChart(IPumpingStation entity, EntityDetails details)
    {
        var chart = details.MainChart;
        if (entity is PumpingStation && details.Sections[0].Content is StackPanel
            {
                Widgets.Count: > 1
            } stack)
        {
            chart = (Chart)stack.Widgets[1].Content;
        }

        // Number of Run indicator

        bool canComputeEstimatedRunTimeSeriesOnPump = entity.Pumps.Any(p =>
            p is Pump
            {
                RunTimeSeries: not null,
            });
        bool canComputeEstimatedDefaultTimeSeriesOnPump = entity.Pumps.Any(p =>
            p is Pump
            {
                FaultTimeSeries: not null,
            });

        // With neither run nor fault series on any pump, no group is inserted.
        if (!canComputeEstimatedRunTimeSeriesOnPump && !canComputeEstimatedDefaultTimeSeriesOnPump)
            return;

        var chartReferenceGroup = new ChartGroup(chart.Context)
        {
            LocalizableName = LocalizableString.FromResource(typeof(GeneralResources), nameof(GeneralResources.NumberRuns))
        };

        var runChart = chartReferenceGroup;

        if (canComputeEstimatedRunTimeSeriesOnPump)
        {
            runChart.AddIndicator(PumpingStationIndicators.PumpingNumberRunsIndicator, entity,
                chartSerieType: ChartSerieType.Area);
        }

        if (canComputeEstimatedDefaultTimeSeriesOnPump)
        {
            runChart.AddIndicator(PumpingStationIndicators.PumpingNumberDefaultIndicator, entity,
                chartSerieType: ChartSerieType.Area);
        }

        // Inserting at index 0 places the run group above the groups already in the chart.
        chart.Groups.Insert(0, runChart);
    }

    /// <summary>
    /// Station-wide starts come first, then one group per pump in name order, each with its
    /// vertical axis starting at zero. Static expected-start bounds are used as given (min =&gt;
    /// min), with no scaling.
    /// </summary>
    void PopulateClientEntityNumberOfStartsChart(IPumpingStation entity, EntityDetails details, RainArea rainArea)
    {
        var numberStartsChart = details.CreateNewSection(10, GeneralResources.NumberStarts)
            .CreateChart()
            .ShowInvalidDataByDefault();

        CreateRainChart(numberStartsChart, rainArea, RainIndicatorPeriod.Day);
        numberStartsChart.CreateGroup(GeneralResources.NumberStarts).AddIndicator(
            PumpingStationIndicators.PumpingNumberStartsIndicator, entity)
            ;

        foreach (var pump in entity.Pumps.Select(p => p as Pump).OrderBy(p => p.Name))
        {
            var numberStartsPumpChartGroup = numberStartsChart
                .CreateGroup(pump.Name)
                .AddIndicator(PumpIndicators.PumpingNumberStartsIndicator, pump);

            numberStartsPumpChartGroup.MainVerticalAxis.Minimum = 0d;

            var pumpEventSettings = pump.GetAttachedProperty<PumpEventSettings>();
            if (pumpEventSettings?.EnableEventComputation == true &&
                pumpEventSettings.ExpectedDailyStart != null)
            {
                if (pumpEventSettings.ExpectedDailyStart is PumpEventStaticConditionBetween staticFlowCondition)
                {
                    staticFlowCondition.AddRangeAnnotationWithLinesToChartGroup(numberStartsPumpChartGroup,
                        min => min,
                        max => max,
                        pump.Name);
                }

                if (pumpEventSettings.ExpectedDailyStart is PumpEventDynamicConditionBetween dynamicFlowCondition)
                {
                    dynamicFlowCondition.AddMinAndMaxTimeSeriesThresholdToChartGroup(numberStartsPumpChartGroup);
                }
            }
        }
    }

    /// <summary>
    /// Same layout as the starts chart, for functioning time. Expected hours are multiplied by 3600
    /// to get seconds: a 2 to 6 hour range becomes 7200 to 21600.
    /// </summary>
    void PopulateClientEntityRunningDurationChartChart(IPumpingStation entity, EntityDetails details, RainArea rainArea)
    {
        var functioningTimeChart = details.CreateNewSection(20, GeneralResources.FunctioningTime)
            .CreateChart()
            .ShowInvalidDataByDefault();

        CreateRainChart(functioningTimeChart, rainArea, RainIndicatorPeriod.Day);

        functioningTimeChart.CreateGroup(GeneralResources.Time)
            .SetVerticalAxisUnit(StandardQuantities.Time)
            .AddIndicator(PumpingStationIndicators.PumpingFunctioningTimeIndicator, entity);

        foreach (var pump in entity.Pumps.Select(p => p as Pump).OrderBy(p => p.Name))
        {
            var operatingTimeChart = functioningTimeChart
                .CreateGroup(pump.Name)
                .AddIndicator(PumpIndicators.PumpingFunctioningTimeIndicator, pump)
                .SetVerticalAxisUnit(StandardQuantities.Time);

            operatingTimeChart.MainVerticalAxis.Minimum = 0d;

            var pumpEventSettings = pump.GetAttachedProperty<PumpEventSettings>();
            if (pumpEventSettings?.EnableEventComputation == true &&
                pumpEventSettings.ExpectedDailyFunctioningTimeInHours != null)
            {
                if (pumpEventSettings.ExpectedDailyFunctioningTimeInHours is PumpEventStaticConditionBetween
                    staticFlowCondition)
                {
                    staticFlowCondition.AddRangeAnnotationWithLinesToChartGroup(operatingTimeChart,
                        min => min * 3600.0,
                        max => max * 3600.0,
                        pump.Name);
                }

                if (pumpEventSettings.ExpectedDailyFunctioningTimeInHours is PumpEventDynamicConditionBetween
                    dynamicFlowCondition)
                {
                    dynamicFlowCondition.AddMinAndMaxTimeSeriesThresholdToChartGroup(operatingTimeChart);
                }
            }
        }
    }

    /// <summary>
    /// Adds a small group whose own vertical axis is cleared and plots rain for the area on the
    /// chart's secondary axis within that group. This keeps rain visually separate above the data
    /// groups.
    /// </summary>
    private void CreateRainChart(Chart chart, RainArea rainArea, RainIndicatorPeriod rainIndicatorPeriod)
    {
        var referenceGroup = chart.CreateGroup().SetSmallHeight();
        referenceGroup.VerticalAxis.Clear();
        chart.AddRainInSecondaryAxis(rainArea, rainIndicatorPeriod, referenceGroup);
    }

    #region Nested classes

    /// <summary>
    /// Immutable pair of a series and its display title. A null TimeSeries is allowed and means the
    /// entry is skipped. An external flow without a series also has a null title.
    /// </summary>
    private sealed class SeriesWithTitle
    {
        public SeriesWithTitle(ScalarTimeSeries timeseries, string title)
        {
            TimeSeries = timeseries;
            Title = title;
        }

        public ScalarTimeSeries TimeSeries { get; }
        public string Title { get; }
    }

    #endregion
}
