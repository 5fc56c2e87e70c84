using FendaVia.Em2s;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.RegulatoryReport;

/// <summary>
/// Represents pollutant.
/// </summary>
[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.Pollutant))] // For display in UI of linked entities
#pragma warning disable CA1812 // NoUninstantiated for the DLL act as library
public class RegulatoryPollutant : InfluxEntity
#pragma warning restore CA1812 // NoUninstantiated for the DLL act as library
{
}
