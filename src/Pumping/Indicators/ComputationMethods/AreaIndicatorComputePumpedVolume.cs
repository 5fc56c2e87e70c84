/*
 * Computes the volume pumped over a period by integrating that period's samples with the trapezoid
 * rule between its start and end times. The aggregation period is taken from the compute context
 * given to the constructor. If the computation context carries no period, the result is null.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.Pumping.Indicators.ComputationMethods
{
    internal class AreaIndicatorComputePumpedVolume : ISamplesComputer
    {
        /// <summary>
        /// Source of the AggregationPeriod passed to the integral; checked for null when the object
        /// is constructed.
        /// </summary>
        private readonly IIndicatorComputeContext computeContext;

        public AreaIndicatorComputePumpedVolume(IIndicatorComputeContext computeContext)
        {
            ValidationHelper.IsNotNull(computeContext, nameof(computeContext));
            this.computeContext = computeContext;
        }

        public double? ComputeSamples(IIndicatorComputationContext context)
        {
            // Only a period context supplies start time, end time and samples, so any other
            // context type goes to the null result.
            if (context is IIndicatorPeriodComputationContext indicatorPeriodComputationContext)
            {
                // With trapeze order, two adjacent samples of 2 and 4 add (2 + 4) / 2 times the
                // length of their interval.
                var integralVolume = ScalarMathMethods.Integral(indicatorPeriodComputationContext.StartTime, indicatorPeriodComputationContext.EndTime, 
                    indicatorPeriodComputationContext.Samples, 
                    this.computeContext.AggregationPeriod, IntegralOrder.Trapeze, true);
                return integralVolume;
            }

            // A null result means no volume for this context, which is different from a volume of
            // zero.
            return null;
        }
    }
}
