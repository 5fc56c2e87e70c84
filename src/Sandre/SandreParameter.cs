using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Influx.Monitoring.Sandre;

/// <summary>
/// A parameter of the Sandre dictionary (a pollutant, a volume, a duration...), identified by its Sandre code.
/// </summary>
[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.SandreParameter))]
public class SandreParameter : InfluxEntity
{
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Code))]
    public int Code { get; set; }
}
