using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Storage.Specifications;

internal static class ScalarTimeSeriesForecastExtensions
{
    /// <summary>
    /// The times of the series' forecast runs made in [start, end], in order, read synchronously.
    /// </summary>
    internal static DateTime[] GetAllForecastTimes(this ScalarTimeSeries timeSeries, DateTime start, DateTime end)
    {
        return timeSeries.GetForecastTimesAsync(start, end).GetAwaiter().GetResult();
    }
}
