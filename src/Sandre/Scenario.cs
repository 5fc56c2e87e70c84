/*
 * Holds a Sandre report scenario: its period, the issuing and receiving subcontractors, and the
 * structures it covers. Issuer and Recipient forward to private entity references that are
 * persisted under the public names. Structures exposes the list held by a persisted entity
 * collection. Validation requires an issuer but not a recipient, and IsHidden always returns true.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Sandre;

[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Scenario))]
public class Scenario : InfluxEntity
{
    /// <summary>
    /// Period starts as Free. The references and the collection are created here so the wrappers of
    /// a new instance have an object to forward to.
    /// </summary>
    public Scenario()
    {
        this.IssuerReference = new EntityReference<SubContractor>();
        this.RecipientReference = new EntityReference<SubContractor>();
        this.StructuresCollection = new EntityCollection<Structure>();
        Period = ReportPeriod.Free;
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Period))]
    public ReportPeriod Period { get; set; }

    [DataMember(Name = nameof(Issuer))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Issuer))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private EntityReference<SubContractor> IssuerReference { get; set; }

    public SubContractor Issuer
    {
        get => this.IssuerReference.Instance;
        set => this.IssuerReference.Instance = value;
    }

    [DataMember(Name = nameof(Recipient))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Recipient))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private EntityReference<SubContractor> RecipientReference { get; set; }

    public SubContractor Recipient
    {
        get => this.RecipientReference.Instance;
        set => this.RecipientReference.Instance = value;
    }

    [DataMember(Name = nameof(Structures))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Structures))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private EntityCollection<Structure> StructuresCollection { get; set; }

    /// <summary>
    /// No setter, so callers cannot replace the collection object itself, only work with the list
    /// it returns.
    /// </summary>
    public IList<Structure> Structures { get => this.StructuresCollection.Collection; }

    /// <summary>
    /// Runs the base checks first, then adds an error when the issuer reference is empty. Recipient
    /// gets no such check.
    /// </summary>
    protected override void OnValidate(IObjectValidationContext context)
    {
        base.OnValidate(context);
        context.CheckEntityReferenceIsNotNull(this, this.IssuerReference);
    }
    public override bool IsHidden { get => true; }
}
