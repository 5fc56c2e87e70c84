using System;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.WasteWaterTreatmentPlant.Indicators.ComputationMethods
{    /// <summary>
     /// Helps compute the Volume indicator for a Waste water treatment plant.
     /// </summary>
    internal class WasteWaterTreatmentPlantIndicatorComputeVolume : ISamplesComputer
    {
        /// <summary>
        /// Kept to read the aggregation period, which sets the unit for integration.
        /// </summary>
        private readonly IIndicatorComputeContext computeContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="WasteWaterTreatmentPlantIndicatorComputeVolume"/> class.
        /// </summary>
        /// <param name="computeContext">The compute context.</param>
        /// <exception cref="ArgumentNullException"><paramref name="computeContext"/> is <see langword="null"/>.</exception>
        public WasteWaterTreatmentPlantIndicatorComputeVolume(IIndicatorComputeContext computeContext)
        {
            ValidationHelper.IsNotNull(computeContext, "computeContext");
            this.computeContext = computeContext;
        }

        /// <inheritdoc />
        public double? ComputeSamples(IIndicatorComputationContext context)
        {
            // Only period contexts carry start, end and samples; any other context yields no
            // value.
            if (context is IIndicatorPeriodComputationContext ctx)
            {
                // Integrates the samples from start to end, scaled by the aggregation period,
                // turning a flow into a volume.
                return ctx.StartTime.Integral(ctx.EndTime, ctx.Samples, computeContext.AggregationPeriod);
            }
            return null;
        }
    }
}
