using System;
using System.Collections.Generic;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.SewageDischarge
{
    /// <summary>
    /// Represents a query to compute area spillover events.
    /// </summary>
    /// <remarks>
    /// This class encapsulates the necessary parameters for querying area spillover events,
    /// including the time series to compute and the query period adjusted to whole hours.
    /// </remarks>
    internal record AreaSpilloverComputeQuery : AreaSpilloverComputationBase
    {
        /// <summary>
        /// Record equality compares these fields too. It compares the time series by the sequence
        /// object's own Equals, not item by item.
        /// </summary>
        private DateTime startTime;

        private DateTime endTime;

        private readonly IEnumerable<ScalarTimeSeries> timeSeriesForComputation;

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaSpilloverComputeQuery"/> class.
        /// </summary>
        /// <param name="interval">The interval for which the data query is applied.</param>
        /// <param name="timeSeriesForComputation">The data of any time-series.</param>
        public AreaSpilloverComputeQuery(IntervalTime interval, IEnumerable<ScalarTimeSeries> timeSeriesForComputation)
        {
            // The sequence is stored as given and is neither enumerated nor checked here.
            TimeSeriesForComputation = timeSeriesForComputation;
            SetAdjustedTimes(interval.Start.Value, interval.End.Value);
        }

        /// <summary>
        /// The new start time of the query
        /// </summary>
        public DateTime StartTime { get => startTime; private set => startTime = value; }

        /// <summary>
        /// The new end time of the query 
        /// </summary>
        public DateTime EndTime { get => endTime; private set => endTime = value; }

        /// <summary>
        /// Gets the data of a specified timeseries.
        /// </summary>
        public IEnumerable<ScalarTimeSeries> TimeSeriesForComputation
        {
            get => timeSeriesForComputation;
            init => timeSeriesForComputation = value;
        }

        /// <summary>
        /// Sets the adjusted start and end times for the query, ensuring they align with 1-hour intervals.
        /// </summary>
        /// <param name="start">The original start time of the query.</param>
        /// <param name="end">The original end time of the query.</param>
        private void SetAdjustedTimes(DateTime start, DateTime end)
        {
            // Each bound is widened to a whole hour, the start down and the end up, so 10:20 to
            // 12:05 becomes 10:00 to 13:00 and the requested period stays covered.
            StartTime = DateTimeExtensions.RoundDate(start, TimeSpan.FromHours(1));
            EndTime = DateTimeExtensions.RoundDateToUpper(end, TimeSpan.FromHours(1));
        }
    }
}
