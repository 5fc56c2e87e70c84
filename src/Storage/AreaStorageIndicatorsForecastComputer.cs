/*
 * Builds forecast area storage indicators from the forecasts of the area's storage tank volume
 * series. For every distinct forecast time found on those series within the query range, each
 * tank's forecast is read over a window running from the forecast time to the end of the horizon.
 * The aggregation step of the base class sets both ends of that window. Per-tank dynamic stored
 * volume is derived with the tank's threshold and then summed across tanks. Maximum stored volume
 * is taken from the aggregated tank volumes. Results are ordered by forecast time.
 */
using System.Threading;

using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData;

using FendaVia.Influx.Monitoring.Storage;
using FendaVia.Influx.Monitoring.Storage.Specifications;

using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Shared;

namespace FendaVia.Influx.Monitoring.Storage;

internal class AreaStorageIndicatorsForecastComputer : AreaStorageIndicatorsComputerBase
{
	private readonly TimeSpan forecastHorizon;
	private readonly DataSamplesSumAggregator aggregator;

	public AreaStorageIndicatorsForecastComputer(TimeSpan forecastHorizon)
	{
		this.forecastHorizon = forecastHorizon;
		// AggregationTimeSpan is read from the base class while this constructor runs, so the
		// aggregator uses the same step as the compute period.
		aggregator = new DataSamplesSumAggregator(AggregationTimeSpan);
	}

	public async Task<AreaStorageIndicatorsComputeResultBase> ComputeAsync(
		AreaStorageIndicatorsComputeQuery query, CancellationToken cancellationToken = default)
	{
		ValidationHelper.IsNotNull(query);


		// Distinct makes a forecast time shared by several tanks get computed once. Each
		// computation still reads every tank.
		var allForecastTimes = query.StorageTanksVolumeSeriesWithTreshold.Select(serieWithThreshold => serieWithThreshold.TimeSeries)
			.SelectMany(serie => serie.GetAllForecastTimes(query.Start, query.End))
			.Distinct();


		var allForecasts = new List<ForecastComputationResult>();

		foreach (var forecastTime in allForecastTimes)
		{
			allForecasts.Add(await ComputeForecastAsync(forecastTime, query.StorageTanksVolumeSeriesWithTreshold, cancellationToken)
				.ConfigureAwait(false));
		}

		// With no forecast times in range, both sequences are empty and the saver writes nothing.
		return new AreaStorageIndicatorsComputeForecastResult(
			query.Area,
			query.Type,
			allForecasts.Select(f => f.DynamicStoredVolumeSamples).OrderBy(f => f.Forecast.Time),
			allForecasts.Select(f => f.MaximumStoredVolumeSamples).OrderBy(f => f.Forecast.Time));
	}

	private async Task<ForecastComputationResult> ComputeForecastAsync(
		DateTime forecastTime,
		IEnumerable<ScalarTimeSeriesWithThreshold> seriesWithThreshold,
		CancellationToken cancellationToken)
	{
		var periodStart = forecastTime.RoundDateToUpper(AggregationTimeSpan);
		// The end is the forecast time plus the horizon, rounded on the same step as the start, so
		// both ends fall on step boundaries.
		var endTimeQuery = forecastTime.Add(forecastHorizon).RoundDateToUpper(AggregationTimeSpan);

		var computePeriod = ComputePeriod.Create(periodStart, endTimeQuery, AggregationTimeSpan);

		var seriesWithIntermediateResults = new List<SeriesWithAreaIndicatorsIntermediateResults>();
		foreach (var serieWithThreshold in seriesWithThreshold)
		{
			cancellationToken.ThrowIfCancellationRequested();

			// Each tank is read for the same forecast time and the same rounded window, so their
			// samples line up for summing.
			var forecastQuery = new TimeSeriesForecastDataIntervalQuery(forecastTime, new IntervalTimeSeriesQuery(periodStart, endTimeQuery));
			var forecast = (await serieWithThreshold.TimeSeries.GetForecastDataSamplesAsync(forecastQuery, cancellationToken)
				.ConfigureAwait(false)).DataSamples.ToArray();

			// Each tank's own threshold is applied before summing, so the tanks are not compared
			// against one shared limit.
			var forecastDynamicStoredVolumeSamples = ComputeSeriesOnComputePeriod(computePeriod, forecast, serieWithThreshold.Threshold);

			seriesWithIntermediateResults.Add(new SeriesWithAreaIndicatorsIntermediateResults
			{
				TimeSeriesDataSamples = new TimeSeriesDataSamples<double>(serieWithThreshold.TimeSeries, forecast),
				DynamicStoredVolumeSamples = new ForecastDataSamples<double>(new Forecast(forecastTime), forecastDynamicStoredVolumeSamples.ToList()),
			});
		}

		// The per-tank dynamic volumes are flattened and summed by the aggregator into one
		// area-wide sequence.
		var allDynamicSamplesAggregated = await aggregator.SumSamplesAsync(
				seriesWithIntermediateResults.SelectMany(s => s.DynamicStoredVolumeSamples.DataSamples), cancellationToken)
			.ConfigureAwait(false);


		// Maximum stored volume is computed from the aggregated raw forecast volumes, not from the
		// thresholded dynamic values.
		var aggregatedSerieSamples = await aggregator.AggregateSamplesAsync(seriesWithIntermediateResults.Select(res => res.TimeSeriesDataSamples), periodStart, cancellationToken)
			.ConfigureAwait(false);

		IEnumerable<DataSample<double>> maximumStoredVolumeSerie = ComputeMaximumOnAggregated(computePeriod, aggregatedSerieSamples.ToArray());

		return new ForecastComputationResult()
		{
			DynamicStoredVolumeSamples = new ForecastDataSamples<double>(new Forecast(forecastTime), allDynamicSamplesAggregated),
			MaximumStoredVolumeSamples = new ForecastDataSamples<double>(new Forecast(forecastTime), maximumStoredVolumeSerie.ToList()),
		};
	}

	/// <summary>
	/// Holds one tank's raw forecast samples next to its thresholded dynamic samples until the
	/// cross-tank sums are done.
	/// </summary>
	private record SeriesWithAreaIndicatorsIntermediateResults
	{
		public TimeSeriesDataSamples<double> TimeSeriesDataSamples { get; set; }
		public ForecastDataSamples<double> DynamicStoredVolumeSamples { get; set; }
	}

	private record ForecastComputationResult
	{
		public ForecastDataSamples<double> DynamicStoredVolumeSamples { get; set; }
		public ForecastDataSamples<double> MaximumStoredVolumeSamples { get; set; }
	}
}
