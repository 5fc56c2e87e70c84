using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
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
    internal class AreaSpilloverSpilledFlowComputer
    {
        /// <summary>
        /// Shared between measured-flow queries; every query reads its samples from this input.
        /// </summary>
        private readonly AreaSpilloverComputationInput computationInput;
        private readonly DataSamplesSumAggregator aggregator = new DataSamplesSumAggregator();

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaSpilloverSpilledFlowComputer"/> class.
        /// </summary>
        /// <param name="computationInput">The computation input.</param>
        public AreaSpilloverSpilledFlowComputer(AreaSpilloverComputationInput computationInput)
        {
            this.computationInput = computationInput;
        }

        /// <summary>
        /// Computes the specified query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public async Task<AreaSpilloverObservedComputeResult> ComputeAsync(AreaSpilloverComputeQuery query, CancellationToken cancellationToken)
        {
            ValidationHelper.IsNotNull(query);

            var computedValue = await ComputeInternalAsync(query, cancellationToken).ConfigureAwait(false);
            return new AreaSpilloverObservedComputeResult(query.AreaId, query.Type, query.StartTime, query.EndTime, computedValue);
        }

        /// <summary>
        /// Computes the internally.
        /// </summary>
        /// <remarks>
        /// Since multiple absolute timestamps have to be summed, each series must be initialized with a starting time series
        /// value.
        /// </remarks>
        private async Task<IEnumerable<DataSample<double>>> ComputeInternalAsync(AreaSpilloverComputeQuery query, CancellationToken cancellationToken)
        {
            var timeSeriesList = new List<TimeSeriesDataSamples<double>>();
            // MinValue means no series has yet supplied a start sample at or before the query
            // start.
            var initialTime = DateTime.MinValue;

            foreach (var ts in query.TimeSeriesForComputation)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Each series includes its last valid value before the start, so the sum has a
                // value for every series from the start onward.
                var samples = this.computationInput.GetDataSamplesWithPreviousValid(ts, query.StartTime, query.EndTime);
                var time = samples.Length == 0 ? DateTime.MinValue : samples[0].Time;
                // Keeps the latest first timestamp not after the start. With first samples at
                // 09:50 and 09:55 and a 10:00 start, summing begins at 09:55, when every series
                // has a value.
                if (time <= query.StartTime && time > initialTime)
                {
                    initialTime = time;
                }
                timeSeriesList.Add(new TimeSeriesDataSamples<double>(ts, samples));
            }

            // If no series reaches back to the start, summing begins at MinValue.
            var unsortedSamples = await this.aggregator.AggregateSamplesAsync(timeSeriesList, initialTime, cancellationToken).ConfigureAwait(false);
            // The aggregator returns samples out of time order, so they are sorted here.
            return unsortedSamples.OrderBy(sample => sample.Time);
        }
    }
}
