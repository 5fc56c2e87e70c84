/*
 * Registers six indicators computed on CollectionSystem instances: pump functioning time, number
 * of starts, daily pumped volume, hourly pumped volume, instant pumped volume and a pumping
 * calendar table. Each indicator takes a name constant and a computation method from
 * AreaIndicatorsComputation, and its lambda passes instance and context straight through to that
 * method. The scalar indicators get a default aggregation period after creation and before
 * registration. The instant and table indicators are registered without one.
 */
using System;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring.Pumping;
using FendaVia.Influx.TimeSeries;
using IServiceProvider = FendaVia.Em2s.IServiceProvider;

namespace FendaVia.Influx.Monitoring.Pumping
{
    /// <summary>
    /// Public factory whose Build adds every pumping indicator for collection systems to the given
    /// manager.
    /// </summary>
    public class CollectionSystemIndicators : IIndicatorFactory
    {
        public void Build(IIndicatorManager indicatorManager, IServiceProvider serviceProvider)
        {
            // Both arguments are checked before the first indicator is created; the service
            // provider is never used after this check.
            ValidationHelper.IsNotNull(indicatorManager);
            ValidationHelper.IsNotNull(serviceProvider);

            // Measured as a time quantity and aggregated per day by default.
            var pumpingFunctioningTimeIndicator = ScalarIndicator.Create<CollectionSystem>(
                   AreaIndicatorsComputation.PumpingFunctioningTimeName,
                   LocalizableString.FromResource(() => IndicatorsResources.PumpingFunctioningTime),
                   StandardQuantities.Time,
                   (instance, context) =>
                   {
                       return AreaIndicatorsComputation.ComputePumpFunctioningTime(instance, context);
                   });
            // Set before Register so that the manager receives the indicator with its one-day
            // period already in place; the other scalar indicators keep the same order.
            pumpingFunctioningTimeIndicator.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(pumpingFunctioningTimeIndicator);
          
            // Unlike the time and volume indicators, this one is created without a
            // StandardQuantities argument.
            var numberOfPumpingsIndicator = ScalarIndicator.Create<CollectionSystem>(
                    AreaIndicatorsComputation.PumpingNumberStartsName,
                    LocalizableString.FromResource(() => IndicatorsResources.PumpingNumberStarts),
                    (instance, context) =>
                    {
                        return AreaIndicatorsComputation.ComputeNumberOfStarts(instance, context);
                    });
            // Start counts are grouped per day, the same period used for functioning time.
            numberOfPumpingsIndicator.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(numberOfPumpingsIndicator);

            // The daily volume has its own computation, ComputePumpedVolume24H, rather than a
            // one-day period on the hourly volume indicator below.
            var pumpedVolume24HIndicator = ScalarIndicator.Create<CollectionSystem>(
                    AreaIndicatorsComputation.PumpedVolume24HName,
                    LocalizableString.FromResource(()=>IndicatorsResources.DailyPumpedVolume),
                    StandardQuantities.Volume,
                    (instance, context) =>
                    {
                        return AreaIndicatorsComputation.ComputePumpedVolume24H(instance, context);
                    });
            pumpedVolume24HIndicator.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(pumpedVolume24HIndicator);

            // Uses ComputePumpedVolume with the same volume quantity as the daily indicator, and
            // differs from it in computation method and default period.
            var hourlyPumpedVolumeIndicator = ScalarIndicator.Create<CollectionSystem>(
                   AreaIndicatorsComputation.AreaPumpedVolumeName,
                   LocalizableString.FromResource(() => IndicatorsResources.HourlyPumpedVolume),
                   StandardQuantities.Volume,
                   (instance, context) =>
                   {
                       return AreaIndicatorsComputation.ComputePumpedVolume(instance, context);
                   });
            // One-hour default period, compared with one day for the other three scalar
            // indicators.
            hourlyPumpedVolumeIndicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
            indicatorManager.Register(hourlyPumpedVolumeIndicator);

            // An InstantIndicator gets no default aggregation period here.
            var instantPumpedVolumeIndicator = InstantIndicator.Create<CollectionSystem>(
                   AreaIndicatorsComputation.AreaInstantPumpedVolumeName,
                   LocalizableString.FromResource(() => IndicatorsResources.PumpedVolume),
                   StandardQuantities.Volume,
                   (instance, context) =>
                   {
                       return AreaIndicatorsComputation.ComputeInstantPumpedVolume(instance, context);
                   });
            indicatorManager.Register(instantPumpedVolumeIndicator);

            // The calendar table is dimensionless and is registered in the same call that creates
            // it, so no period is set on it.
            indicatorManager.Register(TableIndicator.Create<CollectionSystem>(
                    AreaIndicatorsComputation.CalendarPumpingName,
                    LocalizableString.FromResource(() => IndicatorsResources.CalendarPumping),
                    StandardQuantities.Dimensionless,
                    (instance, context) =>
                    {
                        return AreaIndicatorsComputation.ComputeCalendarPumping(instance, context);
                    }));
        }
    }
}
