/*
 * Registers the overflow, spilled-volume and discharged-volume indicators for
 * CollectionSewageSystem entities with an indicator manager. Build checks both arguments with
 * ValidationHelper. It then creates each indicator through the TableIndicator, ScalarIndicator or
 * InstantIndicator factory, passing a name constant, a label from IndicatorsResources, an optional
 * StandardQuantities value and a lambda. Each lambda forwards the entity instance and the
 * computation context to a static method of AreaIndicatorsComputation or
 * ScalarSewerOverflowSpilledVolumeComputation. Scalar indicators get a one-hour
 * DefaultAggregationPeriod before they are registered. The last step hands the manager to a shared
 * generic helper for the discharged-volume indicators.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring.SewageDischarge.Indicators;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using IServiceProvider = FendaVia.Em2s.IServiceProvider;

namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    /// <summary>
    /// Collection sewage system array indicator
    /// </summary>
    public class CollectionSewageSystemIndicators : IIndicatorFactory
    {
        /// <summary>
        /// Builds all the indicators related to the collection sewer system.
        /// </summary>
        /// <param name="indicatorManager">Indicator manager</param>
        /// <param name="serviceProvider">Service provider used to access services</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Use ValidationHelper")]
        [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "It is a linking class regrouping all storage system indicators")]
        [ExcludeFromCodeCoverage]
        public void Build(IIndicatorManager indicatorManager, IServiceProvider serviceProvider)
        {
            ValidationHelper.IsNotNull(indicatorManager, null);
            ValidationHelper.IsNotNull(serviceProvider, null);
            // Calendar table indicators. The count variant passes no quantity, while the volume
            // variant below tags its values with StandardQuantities.Volume.
            indicatorManager.Register(TableIndicator.Create<CollectionSewageSystem>(AreaIndicatorsComputation.CalendarOverflowCountName
                    , LocalizableString.FromResource(() => IndicatorsResources.OverflowCount)
                    , (instance, context) => AreaIndicatorsComputation.ComputeCalendarOverflowCount(instance, context)));

            indicatorManager.Register(TableIndicator.Create<CollectionSewageSystem>(AreaIndicatorsComputation.CalendarOverflowVolumeName
                    , LocalizableString.FromResource(() => IndicatorsResources.OverflowVolume)
                    , StandardQuantities.Volume
                    , (instance, context) => AreaIndicatorsComputation.ComputeCalendarOverflowVolume(instance, context)));

            // The scalar indicator is held in a local instead of being registered inline, so its
            // DefaultAggregationPeriod can be set before Register receives it.
            var overflowCountIndicator = ScalarIndicator.Create<CollectionSewageSystem>(
                AreaIndicatorsComputation.OverflowCountName
                , LocalizableString.FromResource(() => IndicatorsResources.OverflowCount)
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowCount(instance, context));
            // The one-hour default is assigned before registration, so the registered object
            // already carries it. The duration and spilled-volume scalars below use the same
            // value.
            overflowCountIndicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
            indicatorManager.Register(overflowCountIndicator);
            // Duration values are tagged with StandardQuantities.Duration, whereas the count
            // indicator above is created without a quantity.
            var overflowDurationIndicator = ScalarIndicator.Create<CollectionSewageSystem>(
                AreaIndicatorsComputation.OverflowDurationName
                , LocalizableString.FromResource(() => IndicatorsResources.OverflowDuration)
                , StandardQuantities.Duration
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowDuration(instance, context));
            overflowDurationIndicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
            indicatorManager.Register(overflowDurationIndicator);

            //Indicator for each days
            indicatorManager.Register(InstantIndicator.Create<CollectionSewageSystem>(
                AreaIndicatorsComputation.OverflowYesterdayName
                , LocalizableString.FromResource(() => IndicatorsResources.OverflowYesterday)
                , StandardQuantities.Volume
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowYesterday(instance, context)));
            // The week, 30-day and today indicators use the factory overload without a quantity
            // argument. The yesterday indicator above passes StandardQuantities.Volume.
            indicatorManager.Register(InstantIndicator.Create<CollectionSewageSystem>(
                AreaIndicatorsComputation.OverflowWeekName
                , LocalizableString.FromResource(() => IndicatorsResources.OverflowWeek)
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowWeek(instance, context)));
            indicatorManager.Register(InstantIndicator.Create<CollectionSewageSystem>(
                AreaIndicatorsComputation.Overflow30daysName
                , LocalizableString.FromResource(() => IndicatorsResources.Overflow30days)
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowThirtyDays(instance, context)));
            indicatorManager.Register(InstantIndicator.Create<CollectionSewageSystem>(
                AreaIndicatorsComputation.OverflowTodayName
                , LocalizableString.FromResource(() => IndicatorsResources.OverflowToday)
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowOneDay(instance, context)));

            // Spilled volume indicators
            indicatorManager.Register(InstantIndicator.Create<CollectionSewageSystem>(
                ScalarSewerOverflowSpilledVolumeComputation.OverflowVolumeName
                , LocalizableString.FromResource(() => IndicatorsResources.VolumeOfWeirSpilledFlow)
                , StandardQuantities.Volume
                , (instance, context) => ScalarSewerOverflowSpilledVolumeComputation.ComputeInstantSewerOverflowSpilledVolumeAsync(instance, context)));

            // This registration matches the previous one in name, label, quantity and computation
            // method, but it is bound to CatchmentCollectionArea, so that entity type also exposes
            // the instant spilled volume.
            indicatorManager.Register(InstantIndicator.Create<CatchmentCollectionArea>(
                ScalarSewerOverflowSpilledVolumeComputation.OverflowVolumeName
                , LocalizableString.FromResource(() => IndicatorsResources.VolumeOfWeirSpilledFlow)
                , StandardQuantities.Volume
                , (instance, context) => ScalarSewerOverflowSpilledVolumeComputation.ComputeInstantSewerOverflowSpilledVolumeAsync(instance, context)));

            // It shares its name constant with the instant spilled-volume indicators, but it is a
            // scalar indicator and calls the scalar computation method instead of the instant one.
            var spilledVolumeIndicator = ScalarIndicator.Create<CollectionSewageSystem>(
                ScalarSewerOverflowSpilledVolumeComputation.OverflowVolumeName
                , LocalizableString.FromResource(() => IndicatorsResources.VolumeOfWeirSpilledFlow)
                , StandardQuantities.Volume
                , (instance, context) => ScalarSewerOverflowSpilledVolumeComputation.ComputeScalarSewerOverflowSpilledVolumeAsync(instance, context));
            spilledVolumeIndicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
            indicatorManager.Register(spilledVolumeIndicator);

            // Area discharged volume: the flows of the overflows below the area, integrated.
            AreaIndicatorsComputation.RegisterAreaDischargedVolumeIndicators<CollectionSewageSystem>(indicatorManager);



        }
    }
}
