using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    /// <summary>
    /// Class for computing area spillover (spilled) flow in a network.
    /// </summary>
    internal class AreaSpilloverSpilledFlowModelComputer
    {
        private readonly AreaSpilloverComputationInput computationInput;
        private readonly DataSamplesSumAggregator aggregator = new DataSamplesSumAggregator();

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaSpilloverSpilledFlowModelComputer"/> class.
        /// </summary>
        /// <param name="computationInput">The computation input.</param>
        public AreaSpilloverSpilledFlowModelComputer(AreaSpilloverComputationInput computationInput)
        {
            this.computationInput = computationInput;
        }

        /// <summary>
        /// Computes the specified query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public async Task<AreaSpilloverForecastComputeResult> ComputeAsync(AreaSpilloverComputeQuery query, CancellationToken cancellationToken)
        {
            ValidationHelper.IsNotNull(query);

            // A model query yields only forecasts, so the observed series in the result is left
            // empty.
            var forecasts = await ComputeForecastAsync(query.StartTime, query.EndTime, query.TimeSeriesForComputation, cancellationToken).ConfigureAwait(false);
            return new AreaSpilloverForecastComputeResult(query.AreaId, query.Type, query.StartTime, query.EndTime, Enumerable.Empty<DataSample<double>>(), forecasts);
        }

        /// <summary>
        /// Computes the forecast.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="modelSeries">The model series.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task<List<ForecastDataSamples<double>>> ComputeForecastAsync(DateTime start, DateTime end, IEnumerable<ScalarTimeSeries> modelSeries, CancellationToken cancellationToken)
        {
            // Each series is asked for its forecast times in the window, and Distinct keeps one
            // aggregation per forecast time shared by several series.
            var forecastStartTimes = modelSeries.SelectMany(series => computationInput.GetAllForecastTimes(series, start, end)).Distinct();
            var allForecasts = new List<ForecastDataSamples<double>>();

            // Note that we do not use a Task.WhenAll here, because of the Query call in ComputeForecastAsync
            // Multiple simultaneous queries on the same influx endpoint may overload the server causing inconsistent behaviors
            foreach (var forecastStartTime in forecastStartTimes)
            {
                // Forecasts run one after another because each one sends its own queries.
                allForecasts.Add(await ComputeForecastAsync(forecastStartTime, modelSeries, cancellationToken).ConfigureAwait(false));
            }

            // Forecasts are ordered by forecast time, whatever order the series reported them in.
            return allForecasts.OrderBy(forecast => forecast.Forecast.Time).ToList();
        }

        /// <summary>
        /// Computes the forecast.
        /// </summary>
        /// <param name="forecastTime">The forecast time.</param>
        /// <param name="modelSeries">The model series.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task<ForecastDataSamples<double>> ComputeForecastAsync(DateTime forecastTime, IEnumerable<ScalarTimeSeries> modelSeries, CancellationToken cancellationToken)
        {
            var allTimeSeriesSamples = new List<TimeSeriesDataSamples<double>>();

            // Note that we do not use a Task.WhenAll here, because of the Query call in GetForecastDataSamples
            // Multiple simultaneous queries on the same influx endpoint may overload the server causing inconsistent behaviors
            foreach (var series in modelSeries)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Null means this series has no run at this forecast time; the series is then left
                // out of this forecast's sum.
                var samples = await computationInput.GetForecastDataSamples(series, forecastTime).ConfigureAwait(false);
                if (samples is not null)
                {
                    allTimeSeriesSamples.Add(new TimeSeriesDataSamples<double>(series, samples.DataSamples));
                }
            }

            // Summing starts at the forecast time, so one forecast's sum never includes samples
            // from before its run.
            var aggregatedSamples = await aggregator.AggregateSamplesAsync(allTimeSeriesSamples, forecastTime, cancellationToken).ConfigureAwait(false);
            // Sorted because the aggregator does not return samples in time order.
            return new ForecastDataSamples<double>(new Forecast(forecastTime), aggregatedSamples.OrderBy(sample => sample.Time).ToList());
        }
    }
}
