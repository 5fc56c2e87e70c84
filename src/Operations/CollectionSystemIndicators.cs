/*
 * Registers the indicators computed for CollectionSystem entities with an indicator manager. Build
 * checks both arguments, then repeats one pattern for each indicator: create it with a name
 * constant and a localized label, bind a lambda that passes the CollectionSystem instance and
 * compute context to a static AreaIndicatorsComputation method, and hand the result to Register.
 * Three kinds are used: instant indicators, scalar indicators that each get a one-day default
 * aggregation period before registration, and table indicators. The class keeps no state, so Build
 * does all the wiring and the lambdas run later, whenever the manager evaluates an indicator.
 */
using Monitoring.Influx;
using FendaVia.Em2s;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Operation;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Lordetro.Aquadvanced.Pumping.Server;
using DataSample = FendaVia.Em2s.TimeSeries.DataSample<double>;

namespace FendaVia.Influx.Monitoring.Operations
{
    /// <summary>
    /// Provides values for indicators that belong to the AreaQuantities for a CollectionSystem.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Multiple values should be done.")]
    public class CollectionSystemIndicators : IIndicatorFactory
    {
        /// <summary>
        /// Registers the indicators
        /// </summary>
        /// <param name="indicatorManager">The indicator manager.</param>
        /// <param name="serviceProvider">The EM2S service provider.</param>
        public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
        {
            // Both checks run before any indicator is created, so a null argument stops Build
            // before anything is registered with the manager.
            ValidationHelper.IsNotNull(indicatorManager);
            ValidationHelper.IsNotNull(serviceProvider);

            // The lambda's typed parameter binds this calculation to CollectionSystem instances;
            // the value itself comes entirely from the AreaIndicatorsComputation method it calls.
            // The label is passed as an expression over the resource property, so
            // LocalizableString resolves the text rather than a fixed string being stored here.
            var lengthOperationsDoneThisYearCalculus = InstantIndicator.Create(
                AreaIndicatorsComputation.LengthOfOperationsDoneThisYearName,
                LocalizableString.FromResource(() => IndicatorsResources.LengthOfOperationsDoneThisYear),
                (CollectionSystem instance, IIndicatorComputeContext context) =>
                {
                    return AreaIndicatorsComputation.ComputeLengthDoneForThisYearOperations(instance, context);
                }
            );
            // Indicators are told apart only by the name constants passed to Create, so any
            // indicator added to this method needs its own constant from
            // AreaIndicatorsComputation.
            indicatorManager.Register(lengthOperationsDoneThisYearCalculus);           
            // Network length statistics follow the same instant-indicator pattern, with no
            // aggregation period set.
            var lengthTotalCalculus = InstantIndicator.Create(
                AreaIndicatorsComputation.NetworkLengthStatsName,
                LocalizableString.FromResource(() => IndicatorsResources.NetworkLength),
                (CollectionSystem instance, IIndicatorComputeContext context) =>
                {
                    return AreaIndicatorsComputation.ComputeNetworkLengthStats(instance, context);
                });

            indicatorManager.Register(lengthTotalCalculus);

            // Scalar indicators receive their computation through the named argument calculation;
            // this one and the following scalar indicators differ only in name constant, label and
            // the counting method called.
            var correctiveOperationsCalculus = ScalarIndicator.Create(
            AreaIndicatorsComputation.NumberOfActuatorCorrectiveOperationsThisYearName,
            LocalizableString.FromResource(() => IndicatorsResources.ActuatorsCorrectiveOperations),
            calculation: (CollectionSystem instance, IIndicatorComputeContext context) =>
            {
                return AreaIndicatorsComputation.ComputeNumberOfCorrectiveActuatorOperationsThisYear(instance, context);
            });
            // The one-day default aggregation period is assigned before Register, so the indicator
            // already carries it when the manager receives it; every scalar indicator below gets
            // the same assignment in the same order.
            correctiveOperationsCalculus.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(correctiveOperationsCalculus);

            // Actuator operations are split into corrective, other and preventive counts, each
            // registered as its own scalar indicator.
            var otherOperationsCalculus = ScalarIndicator.Create(
            AreaIndicatorsComputation.NumberOfActuatorOtherOperationsThisYearName,
            LocalizableString.FromResource(() => IndicatorsResources.ActuatorsOtherOperations),
            calculation: (CollectionSystem instance, IIndicatorComputeContext context) =>
            {
                return AreaIndicatorsComputation.ComputeNumberOfOtherActuatorOperationsThisYear(instance, context);
            });
            otherOperationsCalculus.DefaultAggregationPeriod = TimeSpan.FromDays(1);

            indicatorManager.Register(otherOperationsCalculus);

            var preventiveOperationsCalculus = ScalarIndicator.Create(
            AreaIndicatorsComputation.NumberOfActuatorPreventiveOperationsThisYearName,
            LocalizableString.FromResource(() => IndicatorsResources.ActuatorsPreventiveOperations),
            calculation: (CollectionSystem instance, IIndicatorComputeContext context) =>
            {
                return AreaIndicatorsComputation.ComputeNumberOfPreventiveActuatorOperationsThisYear(instance, context);
            });
            preventiveOperationsCalculus.DefaultAggregationPeriod = TimeSpan.FromDays(1);

            indicatorManager.Register(preventiveOperationsCalculus);

            // Cleaning and inspection counts use the same scalar pattern and the same one-day
            // period as the actuator counts.
            var cleaningOperationsCalculus = ScalarIndicator.Create(
            AreaIndicatorsComputation.NumberOfCleaningOperationsThisYearName,
            LocalizableString.FromResource(() => IndicatorsResources.CleaningCampaignsOperations),
            calculation: (CollectionSystem instance, IIndicatorComputeContext context) =>
            {
                return AreaIndicatorsComputation.ComputeNumberOfCleaningOperationsThisYear(instance, context);
            });
            cleaningOperationsCalculus.DefaultAggregationPeriod = TimeSpan.FromDays(1);

            indicatorManager.Register(cleaningOperationsCalculus);

            var inspectionOperationsCalculus = ScalarIndicator.Create(
             AreaIndicatorsComputation.NumberOfInspectionOperationsThisYearName,
             LocalizableString.FromResource(() => IndicatorsResources.InspectionsOperations),
             calculation: (CollectionSystem instance, IIndicatorComputeContext context) =>
             {
                 return AreaIndicatorsComputation.ComputeNumberOfInspectionOperationsThisYear(instance, context);
             });
            inspectionOperationsCalculus.DefaultAggregationPeriod = TimeSpan.FromDays(1);

            indicatorManager.Register(inspectionOperationsCalculus);

            // Network operations repeat the corrective, other and preventive split already built
            // for actuators, again as scalar indicators with a one-day period.
            var correctiveOperationsNetworkCalculus = ScalarIndicator.Create(
             AreaIndicatorsComputation.NumberOfNetworkCorrectiveOperationsThisYearName,
             LocalizableString.FromResource(() => IndicatorsResources.NetworkCorrectiveOperations),
             calculation: (CollectionSystem instance, IIndicatorComputeContext context) =>
             {
                 return AreaIndicatorsComputation.ComputeNumberOfCorrectiveNetworkOperationsThisYear(instance, context);
             });
            correctiveOperationsNetworkCalculus.DefaultAggregationPeriod = TimeSpan.FromDays(1);

            indicatorManager.Register(correctiveOperationsNetworkCalculus);

            var otherOperationsNetworkCalculus = ScalarIndicator.Create(
             AreaIndicatorsComputation.NumberOfNetworkOtherOperationsThisYearName,
             LocalizableString.FromResource(() => IndicatorsResources.NetworkOtherOperations),
             calculation: (CollectionSystem instance, IIndicatorComputeContext context) =>
             {
                 return AreaIndicatorsComputation.ComputeNumberOfOtherNetworkOperationsThisYear(instance, context);
             });
            otherOperationsNetworkCalculus.DefaultAggregationPeriod = TimeSpan.FromDays(1);

            indicatorManager.Register(otherOperationsNetworkCalculus);

            var preventiveOperationsNetworkCalculus = ScalarIndicator.Create(
             AreaIndicatorsComputation.NumberOfNetworkPreventiveOperationsThisYearName,
             LocalizableString.FromResource(() => IndicatorsResources.NetworkPreventiveOperations),
             calculation: (CollectionSystem instance, IIndicatorComputeContext context) =>
             {
                 return AreaIndicatorsComputation.ComputeNumberOfPreventiveNetworkOperationsThisYear(instance, context);
             });
            preventiveOperationsNetworkCalculus.DefaultAggregationPeriod = TimeSpan.FromDays(1);

            indicatorManager.Register(preventiveOperationsNetworkCalculus);

            // Unlike the per-category counts, the total of done operations is an instant indicator
            // and gets no aggregation period.
            var doneOperationsCalculus = InstantIndicator.Create(
                AreaIndicatorsComputation.NumberOfOperationsDoneThisYearName,
                LocalizableString.FromResource(() => IndicatorsResources.NumberOfOperationsDoneThisYear),
                (CollectionSystem instance, IIndicatorComputeContext context) =>
                {
                    return AreaIndicatorsComputation.ComputeDoneThisYearOperations(instance, context);
                });

            indicatorManager.Register(doneOperationsCalculus);


            // This scalar count of other operations also gets the one-day default period before it
            // is registered.
            var otherDoneOperationsCalculus = ScalarIndicator.Create(
                    AreaIndicatorsComputation.NumberOfOtherOperationsThisYearName,
                    LocalizableString.FromResource(() => IndicatorsResources.OtherOperations),
                    calculation: (CollectionSystem instance, IIndicatorComputeContext context) =>
                    {
                        return AreaIndicatorsComputation.ComputeNumberOfOtherOperationsThisYear(instance, context);
                    });
            otherDoneOperationsCalculus.DefaultAggregationPeriod = TimeSpan.FromDays(1);

            indicatorManager.Register(otherDoneOperationsCalculus);

            // Of the four table indicators, only this one passes StandardQuantities.Length, tying
            // its values to the length quantity; the other three are created without a quantity
            // argument.
            var details = TableIndicator.Create(
                AreaIndicatorsComputation.OperationLengthBySubareasName,
                LocalizableString.FromResource(() => IndicatorsResources.OperationLengthBySubareas),
                StandardQuantities.Length,
                (CollectionSystem instance, IIndicatorComputeContext context) =>
                {
                    return AreaIndicatorsComputation.ComputeOperationsBySubareasIndicator(instance, context);
                });

            indicatorManager.Register(details);

            // The remaining tables hold per-area sums of operations, of operation lengths and of
            // interventions, each produced by its own AreaIndicatorsComputation method.
            var detailsOthers = TableIndicator.Create(
                AreaIndicatorsComputation.OthersName,
                LocalizableString.FromResource(() => IndicatorsResources.Others),
                (CollectionSystem instance, IIndicatorComputeContext context) =>
                {
                    return AreaIndicatorsComputation.ComputeSumAggregationOperationsByArea(instance, context);
                });

            indicatorManager.Register(detailsOthers);

            var detailsOthersLength = TableIndicator.Create(
                AreaIndicatorsComputation.OthersLengthName,
                LocalizableString.FromResource(() => IndicatorsResources.OthersLength),
                (CollectionSystem instance, IIndicatorComputeContext context) =>
                {
                    return AreaIndicatorsComputation.ComputeSumAggregationOperationsLengthByArea(instance, context);
                });
            indicatorManager.Register(detailsOthersLength);

            var detailsInterventionOthers = TableIndicator.Create(
                AreaIndicatorsComputation.InterventionOtherName,
                LocalizableString.FromResource(() => IndicatorsResources.InterventionOther),
                (CollectionSystem instance, IIndicatorComputeContext context) =>
                {
                    return AreaIndicatorsComputation.ComputeSumAggregationInterventionsByArea(instance, context);
                });

            indicatorManager.Register(detailsInterventionOthers);

            // The cleaned-inlet ratio is the number of cleaning operations on inlets over the
            // number of inlets, 0 when there are no inlets.
            var cleanedInletsRatio = InstantIndicator.Create(
                AreaIndicatorsComputation.CleanedInletsStatsName,
                LocalizableString.FromResource(() => IndicatorsResources.CleanedInletsRatio),    
                (CollectionSystem instance, IIndicatorComputeContext context) =>
                {
                    return AreaIndicatorsComputation.ComputeCleanedInletsRatio(instance, context);
                });

            indicatorManager.Register(cleanedInletsRatio);

            // The actuators indicator is the last one built; it follows the instant pattern with
            // no aggregation period.
            var actuatorsForThisYearOperations = InstantIndicator.Create(
                AreaIndicatorsComputation.ActuatorsName,
                LocalizableString.FromResource(() => IndicatorsResources.Actuators),
                (CollectionSystem instance, IIndicatorComputeContext context) =>
                {
                    return AreaIndicatorsComputation.ComputeActuatorsForThisYearOperations(instance, context);
                });

            // Build returns nothing, so these indicators are reachable only through the manager
            // they were registered with.
            indicatorManager.Register(actuatorsForThisYearOperations);
        }
    }
}
