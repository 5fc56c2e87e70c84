using FendaVia.Influx.Monitoring.RegulatoryReport;

namespace FendaVia.Influx.Monitoring.Extensions;

/// <summary>
/// How the client shows a flow type: the colour of its series and its translated label.
/// </summary>
public static class FlowTypeExtensions
{
    /// <summary>
    /// The colour of the flow type's series in the regulatory charts.
    /// </summary>
    public static string GetColor(this FlowType flowType) => flowType switch
    {
        FlowType.Inflow => "Blue",
        FlowType.Outflow => "Green",
        FlowType.ByPass => "Orange",
        FlowType.ExternalInflow => "Purple",
        FlowType.UpstreamOverflow => "Red",
        _ => throw new NotSupportedException($"type {flowType} is not supported")
    };

    /// <summary>
    /// The flow type's label: the name of the plant's list of elements of that type.
    /// </summary>
    public static string GetTranslation(this FlowType flowType) => flowType switch
    {
        FlowType.Inflow => RegulatoryReportResources.Inflows,
        FlowType.Outflow => RegulatoryReportResources.Outflows,
        FlowType.ByPass => RegulatoryReportResources.ByPasses,
        FlowType.ExternalInflow => RegulatoryReportResources.ExternalInflows,
        FlowType.UpstreamOverflow => RegulatoryReportResources.UpStreamOverflows,
        _ => throw new NotSupportedException($"type {flowType} is not supported")
    };
}
