namespace FendaVia.Influx.Monitoring.StandardIndicators
{
    using FendaVia.Em2s;
    using FendaVia.Influx.Indicators;
    using FendaVia.Influx.TimeSeries;

    /// <summary>
    /// Basic sample computer which compute the basic transit volume.
    /// </summary>
    internal sealed class WasteWaterTreatmentPlantComputeVolume : ISamplesComputer
    {
        private readonly IIndicatorComputeContext computeContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="WasteWaterTreatmentPlantComputeVolume"/> class.
        /// </summary>
        /// <param name="computeContext">The <see cref="IIndicatorComputeContext"/> instance.</param>
        public WasteWaterTreatmentPlantComputeVolume(IIndicatorComputeContext computeContext)
        {
            _ = ValidationHelper.IsNotNull(computeContext);

            this.computeContext = computeContext;
        }

        /// <inheritdoc />
        public double? ComputeSamples(IIndicatorComputationContext context) => context is IIndicatorPeriodComputationContext castedContext ? ScalarMathMethods.Integral(castedContext.StartTime, castedContext.EndTime, castedContext.Samples, this.computeContext.AggregationPeriod, IntegralOrder.Linear, truncated: true) : null;
    }
}
