/*
 * Maps an internal unit to the SANDRE code and decimal offset that BuildAnalysis copies onto each
 * analysis.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.Sandre;

[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.SandreUnit))]
public class SandreUnit
{
    public SandreUnit()
    {
        UnitReference = new EntityReference<Unit>();
    }

    [DataMember]
    [ConfigurationPersistable]
    [Required]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Code))]
    public string Code { get; set; }

    /// <summary>
    /// Defaults to 5 decimals when no offset is configured.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [Required]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.DecimalOffset))]
    public int DecimalOffset { get; set; } = 5;

    /// <summary>
    /// Reads and writes through UnitReference, so the Unit itself is not serialized, only the
    /// reference.
    /// </summary>
    public Unit Unit
    {
        get
        {
            return UnitReference.Instance;
        }
        set
        {
            UnitReference.Instance = value;
        }
    }

    /// <summary>
    /// This private reference is the persisted form of Unit. It is created empty in the constructor
    /// so the Unit accessors never meet a null reference.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [RequiredEntityReference]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Unit))]
    private EntityReference<Unit> UnitReference { get; set; }
}
