using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Sandre;

/// <summary>
/// Configuration entity for one measured variable of a report. Its linked entities are held through
/// private references so that they are serialized by reference under the public property names.
/// </summary>
[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
public class SandreVariable :  IConfigurationVersionValidatableObject
{
    /// <summary>
    /// Every reference is created here so the public getters and setters can always go through
    /// .Instance without a null check on the reference itself.
    /// </summary>
    public SandreVariable()
    {
        TimeSeriesReference = new ScalarTimeSeriesReference();
        UnitReference = new EntityReference<Unit>();
        LabReference = new EntityReference<Lab>();
        SandreParameterReference = new EntityReference<SandreParameter>();
        this.AggregationFunction = AggregationFunction.None;
        // Support and analysed fraction start as format code strings; they are required, so an
        // empty value would fail validation.
        Support = "3";
        AnalysedFraction = "23";
    }

    /// <summary>
    /// Name of the measured variable
    /// </summary>
    [DataMember]
    [Required]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Name))]
    public string Name { get; set; }

    /// <summary>
    /// Support code
    /// </summary>
    [DataMember]
    [Required]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Support))]
    public string Support { get; set; }

    /// <summary>
    /// Analyzed fraction code
    /// </summary>
    [DataMember]
    [Required]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.AnalyzedFraction))]
    public string AnalysedFraction { get; set; }

    /// <summary>
    /// Lower limit of recommended application of measure method.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.DetectionThreshold))]
    public double? DetectionThreshold { get; set; }

    /// <summary>
    /// Measured value below which it is not possible to guarantee measurement uncertainty.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.QuantificationThreshold))]
    public double? QuantificationThreshold { get; set; }

    /// <summary>
    /// Measured value above which the limit of quantification/detection of the method is not known and above which the measurement uncertainty can be greatly increased.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.SaturationThreshold))]
    public double? SaturationThreshold { get; set; }

    /// <summary>
    /// Aggregation function to use when information are considered as daily or weekly
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.AggregationFunction))]
    public AggregationFunction AggregationFunction { get; set; }

    /// <summary>
    /// Time serie to use
    /// </summary>
    [ShowTimeSeriesInHierarchy]
    [Required]
    public ScalarTimeSeries TimeSeries
    {
        get => TimeSeriesReference.Instance;
        set => TimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Unit to use
    /// </summary>
    public Unit Unit
    {
        get => UnitReference.Instance;
        set => UnitReference.Instance = value;
    }

    /// <summary>
    /// Lab to use
    /// </summary>
    public Lab Lab
    {
        get => LabReference.Instance;
        set => LabReference.Instance = value;
    }

    /// <summary>
    /// Variable to use
    /// </summary>
    public SandreParameter Parameter
    {
        get => SandreParameterReference.Instance;
        set => SandreParameterReference.Instance = value;
    }

    /// <summary>
    /// Persisted under the name "TimeSeries", so the serialized contract keeps the public property
    /// name while only the reference is stored.
    /// </summary>
    [DataMember(Name = nameof(TimeSeries))]
    [RequiredEntityReference]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.TimeSeries))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private ScalarTimeSeriesReference TimeSeriesReference { get; set; }

    [DataMember(Name = nameof(Unit))]
    [ConfigurationPersistable]
    [RequiredEntityReference]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Unit))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private EntityReference<Unit> UnitReference { get; set; }

    /// <summary>
    /// Unlike the other references, the lab carries no RequiredEntityReference, so a variable may
    /// have no lab.
    /// </summary>
    [DataMember(Name = nameof(Lab))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Lab))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private EntityReference<Lab> LabReference { get; set; }

    [DataMember(Name = nameof(Parameter))]
    [RequiredEntityReference]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SandreResource), nameof(SandreResource.Parameter))]
    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private EntityReference<SandreParameter> SandreParameterReference { get; set; }

    /// <summary>
    /// Adds only a warning, never an error, so a unit whose dimension differs from the series
    /// quantity still saves.
    /// </summary>
    public void Validate(IConfigurationVersionObjectValidationContext context)
    {
        // The dimensions are compared only when both dimensions are set; a missing unit, series,
        // quantity or dimension skips the check silently.
        if (this.Unit is
            {
                Dimension: not null
            } && this.TimeSeries is
            {
                Quantity.Unit.Dimension: not null
            } && this.Unit.Dimension.Id != this.TimeSeries.Quantity.Unit.Dimension.Id)
        {
            context.AddError(new ObjectValidationError(ObjectValidationErrorType.Warning,
                                                       StringHelper.FormatInvariantCulture(SandreResource.DimensionMismatch, this.Unit.Name, this.TimeSeries.Name)));
        }
    }
}
