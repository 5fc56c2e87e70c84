/*
 * Holds one area's spillover forecast over a start–end window and adds forecast sample series to
 * the base result. The constructors chain so identity fields are set first, then any given
 * collections replace the empty defaults.
 */
using FendaVia.Em2s.TimeSeries.ForecastData;
using System;
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

record AreaSpilloverForecastComputeResult : AreaSpilloverComputeResultBase
{
    public AreaSpilloverForecastComputeResult(Guid areaId, string type, DateTime start, DateTime end)
    {
        AreaId = areaId;
        Type = type;
        Start = start;
        End = end;
        // Empty defaults mean a result built without data enumerates nothing rather than holding
        // null.
        Samples = [];
        ForecastDataSamples = [];
    }

    public AreaSpilloverForecastComputeResult(Guid areaId, string type, DateTime start, DateTime end, IEnumerable<Em2s.TimeSeries.DataSample<double>> samples) : this(areaId, type, start, end)
    {
        Samples = samples;
    }

    /// <summary>
    /// The chained constructor runs first, so its empty defaults are overwritten here.
    /// </summary>
    public AreaSpilloverForecastComputeResult(Guid areaId, string type, DateTime start, DateTime end, IEnumerable<Em2s.TimeSeries.DataSample<double>> samples, IEnumerable<ForecastDataSamples<double>> forecastDataSamples) : this(areaId, type, start, end)
    {
        Samples = samples;
        ForecastDataSamples = forecastDataSamples;
    }

    /// <summary>
    /// Being init-only, this can still be replaced through an object initializer or a
    /// with-expression.
    /// </summary>
    public IEnumerable<ForecastDataSamples<double>> ForecastDataSamples { get; init; }
}
