using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring;

/// <summary>
/// Sums samples of several series: samples at one time step, or series sampled at different
/// times, each carried forward from its last valid sample.
/// </summary>
internal class DataSamplesSumAggregator
{
    /// <summary>
    /// The step sample times are rounded down to before samples are summed; zero keeps them as
    /// they are.
    /// </summary>
    private readonly TimeSpan aggregationTimeSpan;

    public DataSamplesSumAggregator()
        : this(TimeSpan.Zero)
    {
    }

    public DataSamplesSumAggregator(TimeSpan aggregationTimeSpan)
    {
        this.aggregationTimeSpan = aggregationTimeSpan;
    }

    /// <summary>
    /// One sample per time step, in time order: the sum of the valid samples of that step, with
    /// the lowest status among them; missing when the step has none.
    /// </summary>
    public Task<IEnumerable<DataSample<double>>> SumSamplesAsync(IEnumerable<DataSample<double>> samples, CancellationToken cancellationToken = default)
    {
        var sums = samples
            .GroupBy(sample => this.aggregationTimeSpan > TimeSpan.Zero ? sample.Time.RoundDate(this.aggregationTimeSpan) : sample.Time)
            .OrderBy(step => step.Key)
            .Select(step => Sum(step.Key, step.Where(sample => sample.IsValidAndNotMissing()).ToList()))
            .ToList();
        return Task.FromResult<IEnumerable<DataSample<double>>>(sums);
    }

    /// <summary>
    /// The sum of the series at each time at or after the initial time when one of them has a
    /// sample, in time order. Each series counts with its last valid sample at or before that
    /// time (so a sample before the initial time is a starting value); a series without one yet
    /// is left out.
    /// </summary>
    public Task<IEnumerable<DataSample<double>>> AggregateSamplesAsync(IEnumerable<TimeSeriesDataSamples<double>> series, DateTime initialTime, CancellationToken cancellationToken = default)
    {
        var valid = series.Select(s => s.DataSamples.Where(sample => sample.IsValidAndNotMissing()).OrderBy(sample => sample.Time).ToList()).ToList();
        var times = valid.SelectMany(s => s).Select(sample => sample.Time).Where(time => time >= initialTime).Distinct().OrderBy(time => time);
        var sums = new List<DataSample<double>>();
        foreach (var time in times)
        {
            cancellationToken.ThrowIfCancellationRequested();
            sums.Add(Sum(time, valid.Select(s => s.LastOrDefault(sample => sample.Time <= time)).Where(sample => sample is not null).ToList()));
        }

        return Task.FromResult<IEnumerable<DataSample<double>>>(sums);
    }

    private static DataSample<double> Sum(DateTime time, IReadOnlyCollection<DataSample<double>> samples)
        => samples.Count == 0
            ? DataSampleHelper.CreateMissing<double>(time)
            : new DataSample<double>(time, samples.Sum(sample => sample.Value), samples.Select(sample => sample.Status).MinBy(status => status.Priority));
}
