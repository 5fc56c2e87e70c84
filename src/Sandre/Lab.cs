/*
 * Defines a lab entity that is serialized as a data contract, with a required code of at most 17
 * characters, and adds a validation rule that limits the inherited Name to 115 characters.
 */
#nullable enable

using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using System.ComponentModel.DataAnnotations;

using DataMemberAttribute = System.Runtime.Serialization.DataMemberAttribute;
using DataContractAttribute = System.Runtime.Serialization.DataContractAttribute;

namespace FendaVia.Influx.Monitoring.Sandre;

[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Lab))]
public class Lab : InfluxEntity
{
    /// <summary>
    /// Gets or sets the code.
    /// </summary>
    /// <value>The code.</value>
    [DataMember]
    [Required]
    [MaxLength(17)]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.SiretCode))]
    public string? Code { get; set; }

    /// <summary>
    /// Runs the base validation first so its errors are kept, then adds this entity's own length
    /// check on Name.
    /// </summary>
    protected override void OnValidate(IObjectValidationContext context)
    {
        base.OnValidate(context);

        // A null or empty name passes. A 116-character name adds one error, while 115 characters
        // pass.
        if (!string.IsNullOrEmpty(Name) && Name.Length > 115)
        {
            context.AddError(new ObjectValidationError(ObjectValidationErrorType.Error,
                StringHelper.FormatInvariantCulture(SandreResource.StringTooLong, SandreResource.Name, 115)));
        }
    }
}
