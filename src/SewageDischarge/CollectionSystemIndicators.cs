/*
 * Registers the overflow, spilled-volume and discharged-volume indicators for CollectionSystem
 * entities with an indicator manager. The registrations follow the same pattern and use the same
 * computation methods as CollectionSewageSystemIndicators, but with CollectionSystem as the type
 * argument and without a CatchmentCollectionArea registration. Each lambda forwards the instance
 * and context to a static computation method. Scalar indicators receive an hourly default
 * aggregation period before registration. The discharged-volume indicators come from the shared
 * generic helper at the end.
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
    /// Collection system array indicator
    /// </summary>
    public class CollectionSystemIndicators : IIndicatorFactory
    {
        /// <summary>
        /// <see cref="IIndicatorFactory.Build(IIndicatorManager, IServiceProvider)"/>
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Use ValidationHelper")]
        [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "It is a linking class regrouping all storage system indicators")]
        [ExcludeFromCodeCoverage]
        public void Build(IIndicatorManager indicatorManager, IServiceProvider serviceProvider)
        {
            ValidationHelper.IsNotNull(indicatorManager, null);
            ValidationHelper.IsNotNull(serviceProvider, null);

            // Calendar table indicators. The count uses the overload without a quantity, and the
            // volume is tagged with StandardQuantities.Volume.
            indicatorManager.Register(TableIndicator.Create<CollectionSystem>(AreaIndicatorsComputation.CalendarOverflowCountName
                   , LocalizableString.FromResource(() => IndicatorsResources.OverflowCount)
                   , (instance, context) => AreaIndicatorsComputation.ComputeCalendarOverflowCount(instance, context)));

            indicatorManager.Register(TableIndicator.Create<CollectionSystem>(AreaIndicatorsComputation.CalendarOverflowVolumeName
                    , LocalizableString.FromResource(() => IndicatorsResources.OverflowVolume)
                    , StandardQuantities.Volume
                    , (instance, context) => AreaIndicatorsComputation.ComputeCalendarOverflowVolume(instance, context)));

            // The indicator is kept in a local so its default aggregation period can be set
            // between creation and registration.
            var overflowCountIndicator = ScalarIndicator.Create<CollectionSystem>(
                AreaIndicatorsComputation.OverflowCountName
                , LocalizableString.FromResource(() => IndicatorsResources.OverflowCount)
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowCount(instance, context));
            // One hour is the default assigned to every scalar indicator in this method: count,
            // duration and spilled volume.
            overflowCountIndicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
            indicatorManager.Register(overflowCountIndicator);
            // Overflow duration is tagged with StandardQuantities.Duration and is computed by
            // ComputeOverflowDuration on the same instance and context.
            var overflowDurationIndicator = ScalarIndicator.Create<CollectionSystem>(
                AreaIndicatorsComputation.OverflowDurationName
                , LocalizableString.FromResource(() => IndicatorsResources.OverflowDuration)
                , StandardQuantities.Duration
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowDuration(instance, context));
            overflowDurationIndicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
            indicatorManager.Register(overflowDurationIndicator);
            //Indicator for each days
            indicatorManager.Register(InstantIndicator.Create<CollectionSystem>(
                AreaIndicatorsComputation.OverflowYesterdayName
                , LocalizableString.FromResource(() => IndicatorsResources.OverflowYesterday)
                , StandardQuantities.Volume
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowYesterday(instance, context)));
            // Only the yesterday instant indicator passes StandardQuantities.Volume. Week, 30 days
            // and today are created through the overload without a quantity.
            indicatorManager.Register(InstantIndicator.Create<CollectionSystem>(
                AreaIndicatorsComputation.OverflowWeekName
                , LocalizableString.FromResource(() => IndicatorsResources.OverflowWeek)
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowWeek(instance, context)));
            indicatorManager.Register(InstantIndicator.Create<CollectionSystem>(
                AreaIndicatorsComputation.Overflow30daysName
                , LocalizableString.FromResource(() => IndicatorsResources.Overflow30days)
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowThirtyDays(instance, context)));
            indicatorManager.Register(InstantIndicator.Create<CollectionSystem>(
                AreaIndicatorsComputation.OverflowTodayName
                , LocalizableString.FromResource(() => IndicatorsResources.OverflowToday)
                , (instance, context) => AreaIndicatorsComputation.ComputeOverflowOneDay(instance, context)));

            //  Spilled volume indicators
            indicatorManager.Register(InstantIndicator.Create<CollectionSystem>(
                ScalarSewerOverflowSpilledVolumeComputation.OverflowVolumeName
                , LocalizableString.FromResource(() => IndicatorsResources.VolumeOfWeirSpilledFlow)
                , StandardQuantities.Volume
                , (instance, context) => ScalarSewerOverflowSpilledVolumeComputation.ComputeInstantSewerOverflowSpilledVolumeAsync(instance, context)));

            // This scalar indicator has the same name constant as the instant spilled-volume
            // indicator above, but a different indicator kind and computation method
            // (ComputeScalarSewerOverflowSpilledVolumeAsync).
            var spilledVolumeIndicator = ScalarIndicator.Create<CollectionSystem>(
                ScalarSewerOverflowSpilledVolumeComputation.OverflowVolumeName
                , LocalizableString.FromResource(() => IndicatorsResources.VolumeOfWeirSpilledFlow)
                , StandardQuantities.Volume
                , (instance, context) => ScalarSewerOverflowSpilledVolumeComputation.ComputeScalarSewerOverflowSpilledVolumeAsync(instance, context));
            // As with the overflow scalars, the hourly default is set before Register is called.
            spilledVolumeIndicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
            indicatorManager.Register(spilledVolumeIndicator);

            // Area discharged volume: the flows of the overflows below the area, integrated.
            AreaIndicatorsComputation.RegisterAreaDischargedVolumeIndicators<CollectionSystem>(indicatorManager);
        }
    }
}
