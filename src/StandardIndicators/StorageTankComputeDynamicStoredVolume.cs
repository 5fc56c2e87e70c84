namespace FendaVia.Influx.Monitoring.StandardIndicators
{
    using FendaVia.Influx.Indicators;
    using FendaVia.Influx.TimeSeries;

    /// <summary>
    /// Basic sample computer which compute the dynamic stored volume indicator.
    /// </summary>
    /// <remarks> Construct a new instance of the <see cref="StorageTankComputeDynamicStoredVolume" /> with the specified <paramref name="threshold"/>.</remarks>
    /// <param name="threshold">The retention level threshold below which the discharge is ignored.</param>
    internal sealed class StorageTankComputeDynamicStoredVolume(double threshold) : ISamplesComputer
    {
        /// <summary>
        /// Zero is allowed; a negative threshold is rejected when the instance is created.
        /// </summary>
        private readonly double threshold = threshold is < 0
                ? throw new ArgumentOutOfRangeException(nameof(threshold), $"{nameof(threshold)}: cannot be less than zero.")
                : threshold;

        /// <inheritdoc />
        public double? ComputeSamples(IIndicatorComputationContext context)
        {
            // Only period contexts carry samples; any other context gives null rather than zero.
            if (context is IIndicatorPeriodComputationContext castedContext)
            {
                double storedVolume = 0;
                double? lastSampleValue = null;

                foreach (DataSample<double> sample in castedContext.Samples)
                {
                    // The first sample only sets the baseline and adds nothing.
                    if (!lastSampleValue.HasValue)
                    {
                        lastSampleValue = sample.Value;
                    }
                    else
                    {
                        double diffSampleValue = sample.Value - lastSampleValue.Value;
                        // Only rises larger than the threshold are added, and falls are ignored;
                        // for example levels 10, 15, 12, 20 with threshold 2 give 5 + 8 = 13.
                        if (diffSampleValue > this.threshold)
                        {
                            storedVolume += diffSampleValue;
                        }

                        // The baseline moves on every sample, including skipped ones, so each
                        // difference is between neighbouring samples only.
                        lastSampleValue = sample.Value;
                    }
                }

                return storedVolume;
            }

            return null;
        }
    }
}
