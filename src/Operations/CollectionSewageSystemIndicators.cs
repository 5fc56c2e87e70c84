/*
 * Registers the indicators of a CollectionSewageSystem with the given indicator manager. Each
 * indicator pairs a name constant and a resource-backed display text with a lambda that hands the
 * instance and context to a static method of AreaIndicatorsComputation. Three kinds are
 * registered: instant indicators, scalar indicators with a one-day default aggregation period, and
 * table indicators. The computing lambdas are passed in here and are invoked by the indicator
 * types, not by this class, so Build itself only describes the indicators.
 */
namespace FendaVia.Influx.Monitoring.Operations;

using System;

using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring.Operations;
using FendaVia.Influx.Operation;

/// <summary>
/// Indicators factory for <see cref="CollectionSewageSystem"/>.
/// </summary>
public class CollectionSewageSystemIndicators : IIndicatorFactory
{
    /// <inheritdoc />
    public void Build (IIndicatorManager indicatorManager, Em2s.IServiceProvider serviceProvider)
    {
        // Both arguments are checked before the first Register call, so no indicator is registered
        // before the validation runs.
        ValidationHelper.IsNotNull (indicatorManager);
        ValidationHelper.IsNotNull (serviceProvider);

        // The display text is given as a lambda over the resource property, not as a ready string.
        // That leaves it to LocalizableString to read the resource.
        indicatorManager.Register (InstantIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.LengthOfOperationsDoneThisYearName,
            LocalizableString.FromResource (() => IndicatorsResources.LengthOfOperationsDoneThisYear),
            (instance, context) =>
            {
                // The lambda adds nothing of its own: the result is whatever the computation
                // method returns for this instance and context.
                return AreaIndicatorsComputation.ComputeLengthDoneForThisYearOperations (instance, context);
            }));

        indicatorManager.Register (InstantIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NetworkLengthStatsName,
            LocalizableString.FromResource (() => IndicatorsResources.NetworkLength),
            (instance, context) =>
            {
                return AreaIndicatorsComputation.ComputeNetworkLengthStats (instance, context);
            }));

        // One local variable is reused for every scalar indicator. Each indicator must get its
        // aggregation period and be registered before the variable is reassigned, otherwise the
        // previous indicator would be lost without ever being registered.
        var scalarIndicator = ScalarIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NumberOfActuatorCorrectiveOperationsThisYearName,
                     LocalizableString.FromResource (() => IndicatorsResources.ActuatorsCorrectiveOperations),
                     (instance, context) =>
                     {
                         return AreaIndicatorsComputation.ComputeNumberOfCorrectiveActuatorOperationsThisYear (instance, context);
                     });
        // TimeSpan.FromDays (1d) is a 24-hour period. It is set before Register, so the registered
        // object already carries it.
        scalarIndicator.DefaultAggregationPeriod = TimeSpan.FromDays (1d);

        indicatorManager.Register (scalarIndicator);

        // The scalar counts for actuator operations are registered in turn: other operations here,
        // after corrective ones and before preventive ones.
        scalarIndicator = ScalarIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NumberOfActuatorOtherOperationsThisYearName,
                    LocalizableString.FromResource (() => IndicatorsResources.ActuatorsOtherOperations),
                    (instance, context) =>
                    {
                        return AreaIndicatorsComputation.ComputeNumberOfOtherActuatorOperationsThisYear (instance, context);
                    });
        scalarIndicator.DefaultAggregationPeriod = TimeSpan.FromDays (1d);

        indicatorManager.Register (scalarIndicator);

        // This is the last of the three actuator counts. It uses the same one-day period as the
        // other two.
        scalarIndicator = ScalarIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NumberOfActuatorPreventiveOperationsThisYearName,
                    LocalizableString.FromResource (() => IndicatorsResources.ActuatorsPreventiveOperations),
                    (instance, context) =>
                    {
                        return AreaIndicatorsComputation.ComputeNumberOfPreventiveActuatorOperationsThisYear (instance, context);
                    });
        scalarIndicator.DefaultAggregationPeriod = TimeSpan.FromDays (1d);

        indicatorManager.Register (scalarIndicator);

        // The scalar counts for cleaning and inspection operations follow the same pattern: create
        // the indicator, set its period, then register it.
        scalarIndicator = ScalarIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NumberOfCleaningOperationsThisYearName,
                             LocalizableString.FromResource (() => IndicatorsResources.CleaningCampaignsOperations),
                             (instance, context) =>
                             {
                                 return AreaIndicatorsComputation.ComputeNumberOfCleaningOperationsThisYear (instance, context);
                             });
        scalarIndicator.DefaultAggregationPeriod = TimeSpan.FromDays (1d);

        indicatorManager.Register (scalarIndicator);

        // This is the inspection count. Each scalar keeps its own period assignment, and none of
        // them shares a setting with another.
        scalarIndicator = ScalarIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NumberOfInspectionOperationsThisYearName,
                                LocalizableString.FromResource (() => IndicatorsResources.InspectionsOperations),
                                (instance, context) =>
                                {
                                    return AreaIndicatorsComputation.ComputeNumberOfInspectionOperationsThisYear (instance, context);
                                });
        scalarIndicator.DefaultAggregationPeriod = TimeSpan.FromDays (1d);

        indicatorManager.Register (scalarIndicator);

        // The three network operation counts (corrective, other and preventive) mirror the three
        // actuator counts above, each with a one-day period.
        scalarIndicator = ScalarIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NumberOfNetworkCorrectiveOperationsThisYearName,
                      LocalizableString.FromResource (() => IndicatorsResources.NetworkCorrectiveOperations),
                      (instance, context) =>
                      {
                          return AreaIndicatorsComputation.ComputeNumberOfCorrectiveNetworkOperationsThisYear (instance, context);
                      });
        scalarIndicator.DefaultAggregationPeriod = TimeSpan.FromDays (1d);

        indicatorManager.Register (scalarIndicator);

        scalarIndicator = ScalarIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NumberOfNetworkOtherOperationsThisYearName,
            LocalizableString.FromResource (() => IndicatorsResources.NetworkOtherOperations),
            (instance, context) =>
            {
                return AreaIndicatorsComputation.ComputeNumberOfOtherNetworkOperationsThisYear (instance, context);
            });
        scalarIndicator.DefaultAggregationPeriod = TimeSpan.FromDays (1d);

        indicatorManager.Register (scalarIndicator);

        scalarIndicator = ScalarIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NumberOfNetworkPreventiveOperationsThisYearName,
            LocalizableString.FromResource (() => IndicatorsResources.NetworkPreventiveOperations),
            (instance, context) =>
            {
                return AreaIndicatorsComputation.ComputeNumberOfPreventiveNetworkOperationsThisYear (instance, context);
            });
        scalarIndicator.DefaultAggregationPeriod = TimeSpan.FromDays (1d);

        indicatorManager.Register (scalarIndicator);

        // This count of operations done is an instant indicator. Unlike the per-category scalar
        // counts around it, it gets no aggregation period.
        indicatorManager.Register (InstantIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NumberOfOperationsDoneThisYearName,
            LocalizableString.FromResource (() => IndicatorsResources.NumberOfOperationsDoneThisYear),
            (instance, context) =>
            {
                return AreaIndicatorsComputation.ComputeDoneThisYearOperations (instance, context);
            }));

        // This count of other operations is the last scalar indicator registered, and it is also
        // given a one-day period.
        scalarIndicator = ScalarIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.NumberOfOtherOperationsThisYearName,
            LocalizableString.FromResource (() => IndicatorsResources.OtherOperations),
            (instance, context) =>
            {
                return AreaIndicatorsComputation.ComputeNumberOfOtherOperationsThisYear (instance, context);
            });
        scalarIndicator.DefaultAggregationPeriod = TimeSpan.FromDays (1d);
        // The period is set just above, so registering here keeps the same order as the earlier
        // scalar indicators.
        indicatorManager.Register (scalarIndicator);

        // This table is the only one here created with a quantity argument,
        // StandardQuantities.Length.
        indicatorManager.Register (TableIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.OperationLengthBySubareasName,
            LocalizableString.FromResource (() => IndicatorsResources.OperationLengthBySubareas),
            StandardQuantities.Length, (instance, context) =>
            {
                // This computation receives only the instance and context. The Length quantity is
                // given to the table factory, not to the computation.
                return AreaIndicatorsComputation.ComputeOperationsBySubareasIndicator (instance, context);
            }));

        // The count and length tables for other operations both pass null as the third argument of
        // their computation method. Any change to that argument has to be matched in both tables.
        indicatorManager.Register (TableIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.OthersName,
       LocalizableString.FromResource (() => IndicatorsResources.Others),
        (instance, context) =>
        {
            return AreaIndicatorsComputation.ComputeSumAggregationOperationsByArea (instance, context, null);
        }));

        indicatorManager.Register (TableIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.OthersLengthName,
       LocalizableString.FromResource (() => IndicatorsResources.OthersLength),
        (instance, context) =>
        {
            // This is the length counterpart of the table above. It has the same null third
            // argument and a separate method that sums lengths rather than operations.
            return AreaIndicatorsComputation.ComputeSumAggregationOperationsLengthByArea (instance, context, null);
        }));

        indicatorManager.Register (TableIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.InterventionOtherName,
        LocalizableString.FromResource (() => IndicatorsResources.InterventionOther),
        (instance, context) =>
        {
            // The intervention table's method takes only the instance and context, with no third
            // argument like the two operation tables have.
            return AreaIndicatorsComputation.ComputeSumAggregationInterventionsByArea (instance, context);
        }));

        // The indicator registered here is the cleaned-inlets ratio. It is an instant indicator,
        // so it has no aggregation period.
        indicatorManager.Register (InstantIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.CleanedInletsStatsName,
            LocalizableString.FromResource (() => IndicatorsResources.CleanedInletsRatio),
            (instance, context) =>
            {
                return AreaIndicatorsComputation.ComputeCleanedInletsRatio (instance, context);
            }));

        // The actuators indicator is the last one registered. Its result comes from the this-year
        // actuator operations computation.
        indicatorManager.Register (InstantIndicator.Create<CollectionSewageSystem> (AreaIndicatorsComputation.ActuatorsName,
                   LocalizableString.FromResource (() => IndicatorsResources.Actuators),
                   (instance, context) =>
                   {
                       return AreaIndicatorsComputation.ComputeActuatorsForThisYearOperations (instance, context);
                   }));
    }
}
