/*
 * Turns time-ordered samples into one value per interval of a compute period, using a single
 * forward pass per series. ComputeSeriesOnComputePeriod calls ComputeIndicatorsOnInterval once per
 * interval. IntervalIntermediateResults carries the last sample and the array index between those
 * calls, so a pair of samples that straddles an interval boundary is still compared.
 * ComputeMaximumOnAggregated walks an already aggregated series the same way but keeps the
 * per-interval maximum. Both need samples sorted by time and intervals in ascending order.
 */
namespace FendaVia.Influx.Monitoring.Storage;

using FendaVia.Em2s.TimeSeries;

internal abstract class AreaStorageIndicatorsComputerBase
{
    /// <summary>
    /// One-hour step used for rounding, intervals and aggregation in derived classes.
    /// </summary>
    private readonly TimeSpan aggregationTimeSpan = TimeSpan.FromHours(1);

    protected TimeSpan AggregationTimeSpan => this.aggregationTimeSpan;

    protected IEnumerable<DataSample<double>> ComputeSeriesOnComputePeriod(
        ComputePeriod computePeriod,
        DataSample<double>[] serieSamples,
        double threshold)
    {
        var samples = new List<DataSample<double>>();
        // Starts with no previous sample and at index 0.
        var intermediateResults = new IntervalIntermediateResults(null, 0);

        // Invalid and missing samples are dropped, so differences are only taken between usable
        // readings.
        serieSamples = serieSamples.Where(sample => sample.IsValidAndNotMissing()).ToArray();

        foreach (var interval in computePeriod.Intervals)
        {
            // Example with threshold 5 and samples 10:10=100, 10:40=110, 11:20=112. For
            // 10:00–11:00, 10:10 only becomes the previous sample; 110−100=10 is above 5, so the
            // volume is 10. For 11:00–12:00, 112−110=2 is not above 5, so the interval has samples
            // but no volume.
            intermediateResults = this.ComputeIndicatorsOnInterval(interval, intermediateResults, serieSamples, threshold);

            if (intermediateResults.DynamicStoredVolume is not null)
            {
                samples.Add(new DataSample<double>(interval.StartTime, intermediateResults.DynamicStoredVolume.Value, intermediateResults.MinStatusForDynamicStoredVolume));
            }
            else if (intermediateResults.HasSampleInInterval)
            {
                // Samples were seen but none rose above the threshold, so the result is 0 rather
                // than missing.
                samples.Add(new DataSample<double>(interval.StartTime, 0, DataSampleStatus.Raw));
            }
            else
            {
                samples.Add(DataSampleHelper.CreateMissing<double>(interval.StartTime));
            }

            intermediateResults.Reset();
        }

        return samples;
    }

    protected IEnumerable<DataSample<double>> ComputeMaximumOnAggregated(ComputePeriod computePeriod, DataSample<double>[] serieSamples)
    {
        var intervalIndex = 0;

        // The maximum starts at 0, so an interval whose samples are all negative reports 0.
        var intervalMaximum = 0d;
        var hasSampleInInterval = false;
        // Starts at User and is lowered to the lowest Priority seen in the interval.
        var minStatus = DataSampleStatus.User;

        var samples = new List<DataSample<double>>();

        foreach (var interval in computePeriod.Intervals)
        {
            // Only the end is checked, so samples earlier than the first interval are counted in
            // it.
            while (intervalIndex < serieSamples.Length && serieSamples[intervalIndex].Time < interval.EndTime)
            {
                var sample = serieSamples[intervalIndex];

                if (sample.Value > intervalMaximum)
                {
                    intervalMaximum = sample.Value;
                }

                if (sample.Status.Priority < minStatus.Priority)
                {
                    minStatus = sample.Status;
                }

                hasSampleInInterval = true;

                intervalIndex++;
            }

            if (hasSampleInInterval)
            {
                samples.Add(new DataSample<double>(interval.StartTime, intervalMaximum, minStatus));
            }
            else
            {
                samples.Add(DataSampleHelper.CreateMissing<double>(interval.StartTime));
            }

            hasSampleInInterval = false;
            minStatus = DataSampleStatus.User;
            intervalMaximum = 0;
        }

        return samples;
    }

    private IntervalIntermediateResults ComputeIndicatorsOnInterval(
        InfluxPeriodInterval interval,
        IntervalIntermediateResults previousResult,
        DataSample<double>[] serieSamples,
        double threshold)
    {
        var result = new IntervalIntermediateResults(previousResult.PreviousSample, previousResult.CurrentIndex);

        // The index carries over from the previous interval, so each sample is consumed exactly
        // once across the period.
        while (result.CurrentIndex < serieSamples.Length && serieSamples[result.CurrentIndex].Time < interval.EndTime)
        {
            // The first usable sample has no predecessor and only seeds the comparison. It marks
            // the interval only if it is not before the interval start, which excludes a pre-start
            // sample.
            if (result.PreviousSample is null)
            {
                if (serieSamples[result.CurrentIndex].Time >= interval.StartTime)
                {
                    result.HasSampleInInterval = true;
                }

                result.PreviousSample = serieSamples[result.CurrentIndex];
                result.CurrentIndex++;
            }
            else
            {
                // A difference belongs to the interval holding the later sample, even when the
                // previous sample lies in an earlier interval.
                result.HasSampleInInterval = true;

                var difference = serieSamples[result.CurrentIndex].Value - result.PreviousSample.Value;

                if (difference > threshold)
                {
                    result.AddDynamicStoredVolumeEntry(difference, result.PreviousSample.Status, serieSamples[result.CurrentIndex].Status);
                }

                result.PreviousSample = serieSamples[result.CurrentIndex];
                result.CurrentIndex++;
            }
        }

        return result;
    }

    private class IntervalIntermediateResults
    {
        public IntervalIntermediateResults(DataSample<double> previousSample, int currentIndex)
        {
            this.PreviousSample = previousSample;
            this.CurrentIndex = currentIndex;
        }

        public DataSample<double> PreviousSample { get; set; }

        public int CurrentIndex { get; set; }

        public double? DynamicStoredVolume { get; set; }

        public DataSampleStatus MinStatusForDynamicStoredVolume { get; set; } = DataSampleStatus.User;

        public bool HasSampleInInterval { get; set; } = false;

        /// <summary>
        /// Adds up qualifying increases within one interval and keeps the lowest-priority status of
        /// both samples of each pair.
        /// </summary>
        public void AddDynamicStoredVolumeEntry(double volumeDifference, DataSampleStatus previousSampleStatus, DataSampleStatus currentSampleStatus)
        {
            if (this.DynamicStoredVolume is null)
            {
                this.DynamicStoredVolume = volumeDifference;
            }
            else
            {
                this.DynamicStoredVolume = this.DynamicStoredVolume + volumeDifference;
            }

            this.UpdateStatusIfLower(previousSampleStatus);
            this.UpdateStatusIfLower(currentSampleStatus);
        }

        /// <summary>
        /// Clears only the per-interval values; the previous sample and index are left as they are.
        /// </summary>
        public void Reset()
        {
            this.DynamicStoredVolume = null;
            this.MinStatusForDynamicStoredVolume = DataSampleStatus.User;
            this.HasSampleInInterval = false;
        }

        private void UpdateStatusIfLower(DataSampleStatus status)
        {
            if (status.Priority < this.MinStatusForDynamicStoredVolume.Priority)
            {
                this.MinStatusForDynamicStoredVolume = status;
            }
        }
    }
}
