/*
 * Describes a sewage structure, a Structure subtype, with its Sandre type and nature, its location
 * fields, contracting authority, operator and event time series. It also provides converters from
 * its enums to Sandre codes. Each entity-valued property forwards to a private reference that is
 * persisted under the public name. The extension methods map each listed enum member through
 * explicit switch cases and throw NotSupportedException for any value without a case. The two
 * SewageStructureType converters share one mapping, one returning the CodeType37 enum and the
 * other a plain string, so the two must be kept in step.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Monitoring.Sandre.Entities;

namespace FendaVia.Influx.Monitoring.Sandre;

[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.SewageStructure))]
public class SewageStructure :Structure
{
    /// <summary>
    /// New structures default to type WWTP and nature Urban. The references start out created so
    /// the wrappers of a new instance have an object to forward to.
    /// </summary>
    public SewageStructure()
    {
        this.Type = SewageStructureType.WWTP;
        this.Nature = SewageStructureNature.Urban;
        this.ContractingAuthorityReference = new EntityReference<SubContractor>();
        this.OperatorReference = new EntityReference<SubContractor>();
        this.EventTimeSeriesReference = new ScalarTimeSeriesReference();
    }

    /// <summary>
    /// Type of the Station (P18-04-V20)
    /// </summary>
    [DataMember]
    [Required]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.StructureType))]
    public SewageStructureType Type { get; set; }

    /// <summary>
    /// Nature of the Station (P18-07-U1)
    /// </summary>
    [DataMember]
    [Required]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Nature))]
    public SewageStructureNature Nature { get; set; }

    /// <summary>
    /// Municipality where the station is located
    /// </summary>
    [DataMember]
    [MaxLength(50)]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Municipality))]
    public string Municipality { get; set; }
    /// <summary>
    /// INSEE number town where the station is located
    /// </summary>
    [DataMember]
    [Required]
    [MaxLength(5)]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.InseeNumber))]
    public string INSEENumber { get; set; }

    /// <summary>
    /// Not marked RequiredEntityReference, so configuration may leave the contracting authority
    /// empty.
    /// </summary>
    [DataMember(Name = nameof(ContractingAuthority))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.ContractingAuthority))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private EntityReference<SubContractor> ContractingAuthorityReference { get; set; }

    public SubContractor ContractingAuthority
    {
        get => this.ContractingAuthorityReference.Instance;
        set => this.ContractingAuthorityReference.Instance = value;
    }


    /// <summary>
    /// Also optional. The Operator property reads and writes this reference's Instance.
    /// </summary>
    [DataMember(Name = nameof(Operator))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Operator))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private EntityReference<SubContractor> OperatorReference { get; set; }
    
    public SubContractor Operator
    {
        get => this.OperatorReference.Instance;
        set => this.OperatorReference.Instance = value;
    }

    /// <summary>
    /// Optional reference behind EventTimeSeries, persisted under that name.
    /// </summary>
    [DataMember(Name = nameof(EventTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.EventTimeSeries))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private ScalarTimeSeriesReference EventTimeSeriesReference { get; set; }

    [ShowTimeSeriesInHierarchy]
    public ScalarTimeSeries EventTimeSeries
    {
        get => this.EventTimeSeriesReference.Instance;
        set => this.EventTimeSeriesReference.Instance = value;
    }
}

/// <summary>
/// Static conversion helpers, called as extension methods on SewageStructureType and
/// SewageStructureNature.
/// </summary>
[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
public static class SewageStructureExtension
{ 
    /// <summary>
    /// For example, WWTP maps to CodeType37.Item4 and Unknown to Item0. Any value without a case,
    /// including an integer cast outside the listed members, throws NotSupportedException.
    /// </summary>
    public static CodeType37 ToSandreFormat(this SewageStructureType type)
    {
        switch(type)
        {
            case SewageStructureType.Unknown:return CodeType37.Item0;
            case SewageStructureType.Composting:return CodeType37.C;
            case SewageStructureType.DiffuseRejection:return CodeType37.F;
            case SewageStructureType.Incineration:return CodeType37.I;
            case SewageStructureType.MarineRejection:return CodeType37.M;
            case SewageStructureType.HydrogeologicalRejection:return CodeType37.N;
            case SewageStructureType.HydrographicRejection:return CodeType37.P;
            case SewageStructureType.Dump:return CodeType37.S;
            case SewageStructureType.Transit:return CodeType37.T;
            case SewageStructureType.Spreading:return CodeType37.U;
            case SewageStructureType.Municipality:return CodeType37.Item1;
            case SewageStructureType.Industrial:return CodeType37.Item2;
            case SewageStructureType.CollectionSystem:return CodeType37.Item3;
            case SewageStructureType.WWTP:return CodeType37.Item4;
            case SewageStructureType.UTSP:return CodeType37.Item5;
            case SewageStructureType.Rejection:return CodeType37.Item6;
            case SewageStructureType.Farm:return CodeType37.Item7;
            case SewageStructureType.Drying:return CodeType37.SH;
            case SewageStructureType.ProductComposting:return CodeType37.C1;
            case SewageStructureType.RubbishComposting:return CodeType37.C2;
            case SewageStructureType.Methane:return CodeType37.MH;
            case SewageStructureType.Forest:return CodeType37.EF;
            default:throw new NotSupportedException($"Type {type} is not supported");
        }
    }
    /// <summary>
    /// Gives the same mapping as the CodeType37 overload, but as a string: WWTP gives "4" and
    /// Drying gives "SH". A new SewageStructureType member needs a case both here and in that
    /// overload, or both methods throw.
    /// </summary>
    public static string ToSandreWasteFormat(this SewageStructureType type)
    {
        switch (type)
        {
            case SewageStructureType.Unknown: return "0";
            case SewageStructureType.Composting: return "C";
            case SewageStructureType.DiffuseRejection: return "F";
            case SewageStructureType.Incineration: return "I";
            case SewageStructureType.MarineRejection: return "M";
            case SewageStructureType.HydrogeologicalRejection: return "N";
            case SewageStructureType.HydrographicRejection: return "P";
            case SewageStructureType.Dump: return "S";
            case SewageStructureType.Transit: return "T";
            case SewageStructureType.Spreading: return "U";
            case SewageStructureType.Municipality: return "1";
            case SewageStructureType.Industrial: return "2";
            case SewageStructureType.CollectionSystem: return "3";
            case SewageStructureType.WWTP: return "4";
            case SewageStructureType.UTSP: return "5";
            case SewageStructureType.Rejection: return "6";
            case SewageStructureType.Farm: return "7";
            case SewageStructureType.Drying: return "SH";
            case SewageStructureType.ProductComposting: return "C1";
            case SewageStructureType.RubbishComposting: return "C2";
            case SewageStructureType.Methane: return "MH";
            case SewageStructureType.Forest: return "EF";
            default: throw new NotSupportedException($"Type {type} is not supported");
        }
    }
    /// <summary>
    /// Unknown maps to Item0 and Urban to Item1, on through Mixed to Item5. Any other value throws
    /// NotSupportedException.
    /// </summary>
    public static CodeType25 ToSandreFormat(this SewageStructureNature nature)
    {
        switch (nature)
        {
            case SewageStructureNature.Unknown: return CodeType25.Item0;
            case SewageStructureNature.Urban: return CodeType25.Item1;
            case SewageStructureNature.Industrial: return CodeType25.Item2;
            case SewageStructureNature.Farming: return CodeType25.Item3;
            case SewageStructureNature.Private: return CodeType25.Item4;
            case SewageStructureNature.Mixed: return CodeType25.Item5;
            default: throw new NotSupportedException($"Type {nature} is not supported");
        }
    }
}
