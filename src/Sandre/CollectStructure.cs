#nullable enable

using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using System.ComponentModel.DataAnnotations;

using DataMemberAttribute = System.Runtime.Serialization.DataMemberAttribute;
using DataContractAttribute = System.Runtime.Serialization.DataContractAttribute;

namespace FendaVia.Influx.Monitoring.Sandre;

/// <summary>
/// Collection structure exported with its city. CityCode is required and capped at 12 characters,
/// while CityName is optional and capped at 50; both are persisted in configuration and serialized
/// as data members.
/// </summary>
[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.CollectStructure))]
public class CollectStructure : Structure
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CollectStructure"></see> class.
    /// </summary>
    public CollectStructure()
    {
    }

    /// <summary>
    /// Gets or sets the city Name.
    /// </summary>
    /// <value>The city name.</value>
    [DataMember]
    [MaxLength(50)]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.CityName))]
    public string? CityName { get; set; }

    /// <summary>
    /// Gets or sets the city code.
    /// </summary>
    /// <value>The city code.</value>
    [Required]
    [MaxLength(12)]
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.CityCode))]
    public string? CityCode { get; set; }
}
