/*
 * Builds the blockage section of a level sensor's client detail page. When one obstruction model
 * references the entity, it adds a seven-day chart with the same groups as the event details
 * chart: blockage, overload and, if a state series exists, duration, each with rain on a secondary
 * axis at daily, hourly or weekly period. Here the duration indicators are drawn as
 * semi-transparent columns, and overload height comes from the model's LevelMeter.
 */
using System;
using System.Linq;
using Influx.Monitoring.Obstruction;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.General;

namespace FendaVia.Influx.Monitoring.Obstruction
{
    class SensorWithLevelEntityExtensions : IClientEntityDetailsContent
    {
        const double OpacityValue = 0.7;
       

        public void PopulateClientEntityDetails(ClientCompositionContext context, EntityDetails details)
        {
            // SingleOrDefault throws if more than one model references this entity; with none, no
            // section is added.
            var obstructionModel = context.EntityStore.Entities.OfType<ObstructionModel>().SingleOrDefault(m => m.LevelMeter == context.Entity);

            if (obstructionModel is not null)
            {
                // A null rain area is passed on unchanged to each AddRainInSecondaryAxis call.
                var rainArea = context.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(context.Entity);

                var obstructionChart = details.CreateNewSection(GeneralResources.Blockage).CreateChart();
                obstructionChart.ObservedHorizon = TimeSpan.FromDays(7);

                var obstructionChartMainChart = obstructionChart.CreateGroup(GeneralResources.Blockage);
                obstructionChartMainChart.CreateScalarTimeSeries(obstructionModel.GetHourlyMeanLevelTimeSeries(),
                    horizontalLine: ObstructionResourcesUI.HourlyHeight);
                obstructionChartMainChart
                    .AddIndicator<SensorWithLevel>(ObstructionIndicators.DryWeatherThresholdName, context.Entity, ChartSerieType.Line, opacity: OpacityValue)
                    .AddIndicator<SensorWithLevel>(ObstructionIndicators.WetWeatherThresholdName, context.Entity, ChartSerieType.Line, opacity: OpacityValue)
                    .SetVerticalAxisUnit(StandardQuantities.Length);

                obstructionChart.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Daily, obstructionChartMainChart);

                // The red line marks LoadingMaxRatio × PipeDiameter, the overload threshold.
                var pipeLoadingGroup = obstructionChart.CreateGroup(GeneralResources.Overload)
                    .AddTimeSeries(obstructionModel.LevelMeter.HeightTimeSeries)
                    .AddLineAnnotation(obstructionModel.PipeDiameter, ObstructionResourcesUI.PipeDiameter, color: "black")
                    .AddLineAnnotation(obstructionModel.LoadingMaxRatio * obstructionModel.PipeDiameter, ObstructionResourcesUI.PipeMaxLoad, color: "red");

                obstructionChart.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Hourly, pipeLoadingGroup);

                // The duration group is shown only when the model has an hourly obstruction state
                // series.
                if (obstructionModel.GetHourlyObstructionStateTimeSeries() is not null)
                {
                    var obstructionGroup = obstructionChart.CreateGroup(GeneralResources.Duration)
                        .AddIndicator<SensorWithLevel>(ObstructionIndicators.ObstructionHoursPerDayName, context.Entity, ChartSerieType.Column, opacity: OpacityValue)
                        .AddIndicator<SensorWithLevel>(ObstructionIndicators.OverloadHoursPerDayName, context.Entity, ChartSerieType.Column, opacity: OpacityValue);

                    obstructionChart.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Weekly, obstructionGroup);
                }
            }
        }
    }
}
