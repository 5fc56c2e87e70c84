/*
 * Holds the site-wide SANDRE configuration fetched as a singleton from the entity store. Its lab
 * accreditations drive GetAccreditation, and its unit mappings are the ones searched when a unit
 * is resolved to a SANDRE code. Both lists start empty, so an unconfigured store gives
 * accreditation "0" to every variable.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre;

[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.SandreSettings))]
public class SandreSettings : InfluxSettingsEntity
{
    public SandreSettings()
    {
        Accreditations = new List<LabAccreditation>();
        Units = new List<SandreUnit>();
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Accreditations))]
    public List<LabAccreditation> Accreditations { get; set; }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Units))]
    public List<SandreUnit> Units { get; set; }
}
