/*
 * Computes per-area storage indicators for a set of tank volume series over one shared set of
 * hourly intervals. For each series it reads the samples and derives a per-interval dynamic stored
 * volume from increases larger than that series' threshold. It then sums those volumes across all
 * series. Separately, it combines the raw series into one aggregated series and takes each
 * interval's maximum. The aggregator is built once from the base class's aggregation step.
 */
namespace FendaVia.Influx.Monitoring.Storage;

using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;

internal class AreaStorageIndicatorsComputer : AreaStorageIndicatorsComputerBase
{
    /// <summary>
    /// Built in the constructor with the base step and reused by every ComputeAsync call.
    /// </summary>
    private readonly DataSamplesSumAggregator aggregator;
    public AreaStorageIndicatorsComputer()
        : base()
    {
        this.aggregator = new DataSamplesSumAggregator(this.AggregationTimeSpan);
    }
    public async Task<AreaStorageIndicatorsComputeResult> ComputeAsync(AreaStorageIndicatorsComputeQuery query, CancellationToken cancellationToken = default)
    {
        ValidationHelper.IsNotNull(query);

        var startTime = query.Start.RoundDate(this.AggregationTimeSpan);
        // The end is aligned up to the step but capped at the current UTC time, so a query
        // reaching into the future stops at now.
        var endTime = query.End.RoundDateToUpper(this.AggregationTimeSpan).Min(DateTime.UtcNow).TruncateMillisecond();
        var computePeriod = ComputePeriod.Create(startTime, endTime, this.AggregationTimeSpan);

        var seriesWithIntermediateResults = new List<SeriesWithAreaIndicatorsIntermediateResults>();
        foreach (var serieWithThreshold in query.StorageTanksVolumeSeriesWithTreshold)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The fetch also returns the last valid sample before the start, so the first interval
            // can measure an increase from it.
            var serieSamples = await serieWithThreshold.TimeSeries.GetDataSamplesWithPreviousValidAsync(startTime, endTime, cancellationToken).ConfigureAwait(false);
            var dynamicStoredVolumeSamples = this.ComputeSeriesOnComputePeriod(computePeriod, serieSamples, serieWithThreshold.Threshold);

            seriesWithIntermediateResults.Add(new SeriesWithAreaIndicatorsIntermediateResults
            {
                TimeSeriesDataSamples = new TimeSeriesDataSamples<double>(serieWithThreshold.TimeSeries, serieSamples),
                DynamicStoredVolumeSamples = dynamicStoredVolumeSamples,
            });
        }

        // SelectMany flattens every series' per-interval samples into one sequence for the
        // aggregator to sum.
        var allDynamicSamplesAggregated = await this.aggregator.SumSamplesAsync(seriesWithIntermediateResults.SelectMany(s => s.DynamicStoredVolumeSamples), cancellationToken).ConfigureAwait(false);

        var allTimeSeriesDataSamplesAggregated = await this.aggregator
            .AggregateSamplesAsync(seriesWithIntermediateResults.Select(res => res.TimeSeriesDataSamples), startTime, cancellationToken)
            .ConfigureAwait(false);

        // Converted to an array because the maximum walk reads samples by index.
        var areaMaximum = this.ComputeMaximumOnAggregated(computePeriod, allTimeSeriesDataSamplesAggregated.ToArray());

        return new AreaStorageIndicatorsComputeResult(query.Area, query.Type, allDynamicSamplesAggregated, areaMaximum);
    }

    private record SeriesWithAreaIndicatorsIntermediateResults
    {
        public TimeSeriesDataSamples<double> TimeSeriesDataSamples { get; set; }

        public IEnumerable<DataSample<double>> DynamicStoredVolumeSamples { get; set; }
    }
}
