/*
 * Registers the pumping indicators of CollectionSewageSystem with the indicator manager. It
 * registers four scalar indicators, one instant indicator and one table indicator. Each indicator
 * pairs a name constant and a computation method from AreaIndicatorsComputation with a localized
 * description and, where given, a native quantity. Scalar indicators also receive a default
 * aggregation period.
 */
using FendaVia.Influx.Monitoring.Pumping;
using FendaVia.Em2s;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Sewerage.Entities;
using System;

namespace FendaVia.Influx.Monitoring.Pumping
{
    /// <summary>
    /// <see cref="IIndicatorFactory"/> for <see cref="CollectionSewageSystem"/> class.
    /// </summary>
    public class CollectionSewageSystemIndicators : IIndicatorFactory
    {
        /// <summary>
        /// Builds and registers the indicators defined for the instances of <see cref="CollectionSewageSystem"/>.
        /// </summary>
        /// <param name="indicatorManager">The indicator manager.</param>
        /// <param name="serviceProvider">A service provider.</param>
        public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
        {
            ValidationHelper.IsNotNull(indicatorManager, null);
            ValidationHelper.IsNotNull(serviceProvider, null);

            var triPumpingFunctioningTime = ScalarIndicator.Create<CollectionSewageSystem>(
                name: AreaIndicatorsComputation.PumpingFunctioningTimeName,
                description: LocalizableString.FromResource(() => IndicatorsResources.PumpingFunctioningTime),
                nativeStandardQuantities: StandardQuantities.Duration,
                computationMethod: AreaIndicatorsComputation.ComputePumpFunctioningTime);
            // The daily default matches the one-day buckets that ComputePumpFunctioningTime
            // aggregates into.
            triPumpingFunctioningTime.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(triPumpingFunctioningTime);

            // No native quantity is given because the value is a plain start count. The daily
            // default period matches its one-day aggregation.
            var triPumpingStarts = ScalarIndicator.Create<CollectionSewageSystem>(
                name: AreaIndicatorsComputation.PumpingNumberStartsName,
                description: LocalizableString.FromResource(() => IndicatorsResources.PumpingNumberStarts),
                computationMethod: AreaIndicatorsComputation.ComputeNumberOfStarts);
            triPumpingStarts.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(triPumpingStarts);

            // Shares the PumpedVolume description with the other volume indicators, so only the
            // registered name tells them apart.
            var triPumped24Volume = ScalarIndicator.Create<CollectionSewageSystem>(
                name: AreaIndicatorsComputation.PumpedVolume24HName,
                description: LocalizableString.FromResource(() => IndicatorsResources.PumpedVolume),
                nativeStandardQuantities: StandardQuantities.Volume,
                computationMethod: AreaIndicatorsComputation.ComputePumpedVolume24H);
            triPumped24Volume.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(triPumped24Volume);

            // Computed through the scalar builder pipeline over station flow series rather than
            // daily volume series.
            var pumpedVolume = ScalarIndicator.Create<CollectionSewageSystem>(
                name: AreaIndicatorsComputation.AreaPumpedVolumeName,
                description: LocalizableString.FromResource(() => IndicatorsResources.PumpedVolume),
                nativeStandardQuantities: StandardQuantities.Volume,
                computationMethod: AreaIndicatorsComputation.ComputePumpedVolume);
            // Hourly default, unlike the daily defaults of the other scalar indicators registered
            // here.
            pumpedVolume.DefaultAggregationPeriod = TimeSpan.FromHours(1);
            indicatorManager.Register(pumpedVolume);

            // Instant indicators get no default aggregation period here. The result is a single
            // named volume value.
            var instantPumpedVolume = InstantIndicator.Create<CollectionSewageSystem>(
                name: AreaIndicatorsComputation.AreaInstantPumpedVolumeName,
                description: LocalizableString.FromResource(() => IndicatorsResources.PumpedVolume),
                nativeStandardQuantities: StandardQuantities.Volume,
                computationMethod: AreaIndicatorsComputation.ComputeInstantPumpedVolume);
            indicatorManager.Register(instantPumpedVolume);

            // The table itself is registered as Void because each row tags its own columns: volume
            // and duration are tagged, and start count is untagged.
            var calendarPumpingTable = TableIndicator.Create<CollectionSewageSystem>(
                name: AreaIndicatorsComputation.CalendarPumpingName,
                description: LocalizableString.FromResource(() => IndicatorsResources.CalendarPumping),
                nativeStandardQuantities: StandardQuantities.Void,
                computationMethod: AreaIndicatorsComputation.ComputeCalendarPumping);
            indicatorManager.Register(calendarPumpingTable);
        }
    }
}
