/*
 * Adds a volumes section with one chart to a weir entity's client details, but only when the weir
 * has a measured or modelled flow series. The hourly and daily builders follow the same pattern.
 * Each first skips when none of the measured, modelled or embedded-model flows has the matching
 * volume series. It then adds a small rain group on a secondary axis when a rain area ancestor is
 * found. Finally it adds a main group with measured volumes drawn as raw and modelled ones as
 * reconstituted. The hourly groups come before the daily ones.
 */
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hierarchies;

namespace FendaVia.Influx.Monitoring.General;

internal class SewerOverflowBaseExtensions : IClientEntityComposer, IClientEntityDetailsContent
{
    public void PopulateClientEntityDetails(ClientCompositionContext context, EntityDetails details)
    {
        // The entity must be a Weir; the direct cast throws InvalidCastException for any other
        // type.
        var sewerOverflowBase = (Weir)context.Entity;
        // This return happens before a section is created, so a weir with neither flow series gets
        // no volumes section.
        if (sewerOverflowBase.FlowTimeSeries == null && sewerOverflowBase.ModelFlowTimeSeries == null)
        {
            return;
        }

        // Uses the default hierarchy; when no RainArea ancestor exists this is null, and the
        // builders leave out the rain group.
        var rainArea = context.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(context.Entity);

        // Both builders add groups to this one chart, in call order.
        var chart = details.CreateNewSection(MonitoringResources.Volumes).CreateChart();

        BuildHourlyVolumesChart(chart, sewerOverflowBase, rainArea);
        BuildDailyVolumesChart(chart, sewerOverflowBase, rainArea);
    }

    private void BuildHourlyVolumesChart(Chart chart, Weir weir, RainArea? rainArea)
    {
        if (weir.Flow?.HourlyVolumeTimeSeries == null && weir.ModelFlow?.HourlyVolumeTimeSeries == null && weir.ModelFlowEmbeddedTimeSeries?.HourlyVolumeTimeSeries == null)
        {
            return;
        }

        if (rainArea != null)
        {
            // The rain group is small, and its vertical axis is cleared before the hourly rain is
            // added on the secondary axis.
            var group = chart.CreateGroup(GeneralResources.HourlyData).SetSmallHeight();
            group.VerticalAxis.Clear();
            chart.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Hour, group);
        }

        var mainGroup = chart.CreateGroup();
        if (weir.Flow?.HourlyVolumeTimeSeries != null)
        {
            // Measured volume is drawn as raw data, and the modelled and embedded-model volumes as
            // reconstituted.
            mainGroup.AddTimeSeries(weir.Flow?.HourlyVolumeTimeSeries, ChartDataStyleType.Raw);
        }

        if (weir.ModelFlow?.HourlyVolumeTimeSeries != null)
        {
            mainGroup.AddTimeSeries(weir.ModelFlow?.HourlyVolumeTimeSeries, ChartDataStyleType.Reconstituted);
        }

        if (weir.ModelFlowEmbeddedTimeSeries?.HourlyVolumeTimeSeries != null)
        {
            mainGroup.AddTimeSeries(weir.ModelFlowEmbeddedTimeSeries?.HourlyVolumeTimeSeries, ChartDataStyleType.Reconstituted);
        }
    }

    private void BuildDailyVolumesChart(Chart chart, Weir weir, RainArea? rainArea)
    {
        if (weir.Flow?.DailyVolumeTimeSeries == null && weir.ModelFlow?.DailyVolumeTimeSeries == null && weir.ModelFlowEmbeddedTimeSeries?.DailyVolumeTimeSeries == null)
        {
            return;
        }

        if (rainArea != null)
        {
            // Same layout as the hourly chart, using the daily rain period and the daily volume
            // series.
            var group = chart.CreateGroup(GeneralResources.DailyData).SetSmallHeight();
            group.VerticalAxis.Clear();
            chart.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Day, group);
        }

        var mainGroup = chart.CreateGroup();
        if (weir.Flow?.DailyVolumeTimeSeries != null)
        {
            mainGroup.AddTimeSeries(weir.Flow?.DailyVolumeTimeSeries, ChartDataStyleType.Raw);
        }

        if (weir.ModelFlow?.DailyVolumeTimeSeries != null)
        {
            mainGroup.AddTimeSeries(weir.ModelFlow?.DailyVolumeTimeSeries, ChartDataStyleType.Reconstituted);
        }

        if (weir.ModelFlowEmbeddedTimeSeries?.DailyVolumeTimeSeries != null)
        {
            mainGroup.AddTimeSeries(weir.ModelFlowEmbeddedTimeSeries?.DailyVolumeTimeSeries, ChartDataStyleType.Reconstituted);
        }
    }
}
