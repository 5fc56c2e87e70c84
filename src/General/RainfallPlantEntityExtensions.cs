using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.StandardIndicators;

namespace FendaVia.Influx.Monitoring.General;

/// <summary>
/// Adds a rainfall section to the details of a plant: the rain of its nearest rain area, hourly, and
/// the plant's daily rain accumulation indicator. A plant outside any rain area gets no section.
/// </summary>
internal class RainfallPlantEntityExtensions : IClientEntityComposer, IClientEntityDetailsContent
{
    public void PopulateClientEntityDetails(ClientCompositionContext context, EntityDetails details)
    {
        var rainArea = context.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(context.Entity);
        if (rainArea == null)
        {
            return;
        }

        var chart = details.CreateNewSection(GeneralResources.Rainfall).CreateChart();

        var hourlyGroup = chart.CreateGroup(GeneralResources.HourlyData).SetSmallHeight();
        chart.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Hour, hourlyGroup);

        chart.CreateGroup(GeneralResources.DailyData)
            .AddIndicator(PlantEntityIndicators.RainAccumulationIndicator, context.Entity, ChartSerieType.Column);
    }
}
