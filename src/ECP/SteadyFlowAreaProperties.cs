namespace FendaVia.Influx.Monitoring.ECP;

/// <summary>
/// Properties attached to an area for its steady-flow (ECP) balance: the volumes of the area are those of the added
/// elements minus those of the subtracted ones.
/// </summary>
public class SteadyFlowAreaProperties
{
    /// <summary>Elements whose flows and volumes enter the area's balance.</summary>
    public IList<SteadyFlowDiagModel> SteadyFlowDiagModelAdd { get; set; } = new List<SteadyFlowDiagModel>();

    /// <summary>Elements whose flows and volumes are taken out of the area's balance.</summary>
    public IList<SteadyFlowDiagModel> SteadyFlowDiagModelSub { get; set; } = new List<SteadyFlowDiagModel>();
}
