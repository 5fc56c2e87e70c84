using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

/// <summary>
/// The result of one area spillover computation: the area and computation type of the base, the computed period and
/// the computed samples. The observed and forecast results derive from it.
/// </summary>
internal abstract record AreaSpilloverComputeResultBase : AreaSpilloverComputationBase
{
    /// <summary>
    /// Start of the computation period.
    /// </summary>
    public DateTime Start { get; init; }

    /// <summary>
    /// End of the computation period.
    /// </summary>
    public DateTime End { get; init; }

    /// <summary>
    /// The computed samples; null when nothing was computed.
    /// </summary>
    public IEnumerable<DataSample<double>> Samples { get; init; }
}
