using System.Runtime.Serialization;
using FendaVia.Em2s;

namespace FendaVia.Influx.Monitoring.RegulatoryReport;

/// <summary>
/// The category of a plant's flow a regulatory record sums up. Records store it, and the member name goes into
/// their tags ("RegulatoryReports_Inflow_X"), so a member keeps its name and its value once records exist.
/// </summary>
[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.FlowType))]
public enum FlowType
{
    /// <summary>
    /// Flow entering the plant (its inflow meters).
    /// </summary>
    [EnumMember]
    Inflow = 0,

    /// <summary>
    /// Treated flow leaving the plant (its outflow meters).
    /// </summary>
    [EnumMember]
    Outflow = 1,

    /// <summary>
    /// Flow bypassing the treatment (its bypass meters).
    /// </summary>
    [EnumMember]
    ByPass = 2,

    /// <summary>
    /// Flow brought to the plant from outside its network (its external inflow meters).
    /// </summary>
    [EnumMember]
    ExternalInflow = 3,

    /// <summary>
    /// Flow spilled by the overflows upstream of the plant.
    /// </summary>
    [EnumMember]
    UpstreamOverflow = 4,
}
