/*
 * Registers three table indicators for areas with the given indicator manager, and each one hands
 * its computation to a static AreaIndicatorsComputation method.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Client;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Operation;

namespace FendaVia.Influx.Monitoring.Operations;

internal class AggregatedByPeriodsOperationIndicatorFactory : IIndicatorFactory
{
	public virtual void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
	{
		// Both arguments are checked before anything is registered. serviceProvider is not
		// otherwise used here.
		ValidationHelper.IsNotNull(indicatorManager, null);
		ValidationHelper.IsNotNull(serviceProvider, null);
		// Each indicator uses the same string as its key and its label, with Days as its quantity.
		// The lambda runs only when the manager computes the indicator for an area and context.
		indicatorManager.Register(TableIndicator.Create<IArea>("Operation", LocalizableString.FromString("Operation"), StandardQuantities.Days, (IArea instance, IIndicatorComputeContext context) => AreaIndicatorsComputation.ComputeSumAggregationOperationsByArea(instance, context, null)));
		indicatorManager.Register(TableIndicator.Create<IArea>("OperationLength", LocalizableString.FromString("OperationLength"), StandardQuantities.Days, (IArea instance, IIndicatorComputeContext context) => AreaIndicatorsComputation.ComputeSumAggregationOperationsLengthByArea(instance, context, null)));
		// Unlike the two operation indicators, the intervention computation takes no third
		// argument.
		indicatorManager.Register(TableIndicator.Create<IArea>("Intervention", LocalizableString.FromString("Intervention"), StandardQuantities.Days, (IArea instance, IIndicatorComputeContext context) => AreaIndicatorsComputation.ComputeSumAggregationInterventionsByArea(instance, context)));
	}
}
