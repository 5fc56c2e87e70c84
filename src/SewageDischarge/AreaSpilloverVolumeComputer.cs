using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    /// <summary>
    /// Class for computing area spillover (spilled) volume in a network.
    /// </summary>
    internal class AreaSpilloverVolumeComputer : AreaSpilloverVolumeComputerBase
    {
        /// <summary>
        /// Computes the specified query.
        /// </summary>
        /// <param name="result">The result flow samples.</param>
        /// <param name="resultType">The result type.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<AreaSpilloverObservedComputeResult> ComputeAsync(AreaSpilloverComputeResultBase result, string resultType, CancellationToken cancellationToken)
        {
            ValidationHelper.IsNotNull(result);
            ValidationHelper.IsNotNullOrWhiteSpace(resultType);

            // The flow series is integrated into one-hour volume steps across the result's start
            // and end.
            var computedValue = ComputeResult(result);
            // The caller's result type takes the place of the flow result's own type.
            return new AreaSpilloverObservedComputeResult(result.AreaId, resultType, result.Start, result.End, computedValue);
        }

        /// <summary>
        /// Computes the hourly result.
        /// </summary>
        /// <remarks>
        /// Model for computing spillage volume is Vt-1 + Qt * dt.
        /// In other words, the current volume is equal to the volume estimated for the previous instant plus the state integral over
        /// the last time interval.
        /// </remarks>
        /// <param name="result">The result flow samples.</param>
        private IEnumerable<DataSample<double>> ComputeResult(AreaSpilloverComputeResultBase result)
        {
            // With a one-hour step, a constant flow of 2 per second gives 7200 per hour, in
            // whatever volume unit the flow's unit implies.
            return IntegrateDataSamples(result.Start, result.End, TimeSpan.FromHours(1), result.Samples);
        }
    }
}
