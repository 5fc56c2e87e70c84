/*
 * A concrete treatment-plant form of SandreProperties. Because it does not override
 * GetStandardAnalysis, only its configured variables produce analyses.
 */
using FendaVia.Em2s;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre;

[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.SandreProperties))]
public class SandreTreatmentPlantProperties : SandreProperties
{
    public SandreTreatmentPlantProperties()
    {
    }
}
