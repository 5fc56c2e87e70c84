using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring;

/// <summary>
/// Sums samples: the samples of several series whose times differ, or samples falling in the same time step.
/// </summary>
internal sealed class DataSamplesSumAggregator
{
    /// <summary>
    /// The step samples are grouped by when they are summed; null groups them by their exact time.
    /// </summary>
    private readonly TimeSpan? aggregationTimeSpan;

    public DataSamplesSumAggregator()
    {
    }

    public DataSamplesSumAggregator(TimeSpan aggregationTimeSpan)
    {
        this.aggregationTimeSpan = aggregationTimeSpan;
    }

    /// <summary>
    /// Sums several series at every time one of them has a sample, from <paramref name="initialTime"/> on. At each
    /// time every series counts with its last valid sample at or before it, so a series needs a sample at or before
    /// the initial time to count from the start; a series with none yet adds nothing. A time where no series has a
    /// value gives a missing sample. The samples come out in no particular order.
    /// </summary>
    public Task<IEnumerable<DataSample<double>>> AggregateSamplesAsync(IEnumerable<TimeSeriesDataSamples<double>> series, DateTime initialTime, CancellationToken cancellationToken)
    {
        var validBySeries = series.Select(s => s.DataSamples.Where(sample => sample.IsValidAndNotMissing()).OrderBy(sample => sample.Time).ToList()).ToList();
        var times = series.SelectMany(s => s.DataSamples).Select(sample => sample.Time).Where(time => time >= initialTime).Distinct();

        var sums = new List<DataSample<double>>();
        foreach (var time in times)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var values = validBySeries.Select(samples => samples.LastOrDefault(sample => sample.Time <= time)).Where(sample => sample is not null).ToList();
            sums.Add(values.Count == 0 ? InfluxDataSampleHelper.CreateMissing(time) : InfluxDataSampleHelper.CreateRaw(time, values.Sum(sample => sample.Value)));
        }

        return Task.FromResult<IEnumerable<DataSample<double>>>(sums);
    }

    /// <summary>
    /// Sums the valid samples of each time step (the sample time rounded down to the aggregation time span, or the
    /// exact time without one), stamped at the step; a step with only missing or invalid samples gives a missing
    /// sample.
    /// </summary>
    public Task<IEnumerable<DataSample<double>>> SumSamplesAsync(IEnumerable<DataSample<double>> samples, CancellationToken cancellationToken)
    {
        var sums = samples
            .GroupBy(sample => this.aggregationTimeSpan is TimeSpan step ? sample.Time.RoundDate(step) : sample.Time)
            .OrderBy(group => group.Key)
            .Select(group => group.Any(sample => sample.IsValidAndNotMissing())
                ? InfluxDataSampleHelper.CreateRaw(group.Key, group.Where(sample => sample.IsValidAndNotMissing()).Sum(sample => sample.Value))
                : InfluxDataSampleHelper.CreateMissing(group.Key))
            .ToList();

        return Task.FromResult<IEnumerable<DataSample<double>>>(sums);
    }
}
