/*
 * Shared constants for the monitoring module: a data-contract namespace, a tag name, a colour
 * code, a trace-source factory and the hourly default and daily aggregation periods.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;

namespace FendaVia.Influx.Monitoring;

[ExcludeFromCodeCoverage]
internal static class Consts
{
    public const string DataContractNamespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring";
    public const string SteadyVolumeTimeSeriesTagName = "SteadyVolumeTimeSeries";
    public const string GreenHexCode = "#00800040";

    public static TraceSource CreateTraceSource()
    {
        // Builds the trace source from this class's namespace string through the Create extension.
        return typeof(Consts).Namespace.Create();
    }

    public static TimeSpan DefaultAggregationPeriod => TimeSpan.FromHours(1);
    public static TimeSpan DailyAggregationPeriod => TimeSpan.FromDays(1);
}
