#nullable enable

using System.Collections.Generic;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

using DataMemberAttribute = System.Runtime.Serialization.DataMemberAttribute;
using DataContractAttribute = System.Runtime.Serialization.DataContractAttribute;

namespace FendaVia.Influx.Monitoring.Sandre;

/// <summary>
/// Links one lab to the parameters it is accredited for. The public Lab and Parameters members are
/// not data members; serialization goes through the private reference and collection under the same
/// names.
/// </summary>
[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Accreditations))]
public class LabAccreditation
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LabAccreditation"></see> class.
    /// </summary>
    public LabAccreditation()
    {
        // Both backing members are created up front, so Parameters can be read without a null
        // check on a new instance.
        LabReference = new EntityReference<Lab>();
        ParametersCollection = new EntityCollection<SandreParameter>();
    }

    /// <summary>
    /// Gets or sets the lab.
    /// </summary>
    /// <value>The lab.</value>
    public Lab? Lab
    {
        get => LabReference.Instance;
        set => LabReference.Instance = value;
    }

    /// <summary>
    /// Gets the parameters.
    /// </summary>
    public IList<SandreParameter> Parameters
    {
        // Returns the live list of the backing collection, so adding to Parameters changes what
        // gets serialized.
        get { return ParametersCollection.Collection; }
    }

    /// <summary>
    /// Gets or sets the lab.
    /// </summary>
    /// <value>The lab.</value>
    [DataMember(Name = nameof(Lab))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Lab))]
    private EntityReference<Lab> LabReference { get; set; }

    /// <summary>
    /// Gets or sets the parameters.
    /// </summary>
    /// <value>The parameters.</value>
    [DataMember(Name = nameof(Parameters))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Parameters))]
    private EntityCollection<SandreParameter> ParametersCollection { get; set; }
}
