/*
 * Pairs a scalar time series with a double threshold; both are set by the constructor and
 * afterwards only through init, such as a with expression.
 */
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Storage;

internal record ScalarTimeSeriesWithThreshold
{
    internal ScalarTimeSeriesWithThreshold(ScalarTimeSeries scalarTimeSeries, double threshold)
    {
        TimeSeries = scalarTimeSeries;
        Threshold = threshold;
    }

    internal double Threshold { get; init; }

    internal ScalarTimeSeries TimeSeries { get; init; }
}
