/*
 * Aggregates, for one pollutant, daily mass, volume and concentration over the flow entities of
 * its parent waste water treatment plant, picking inflows, outflows, upstream overflows, bypasses
 * or external inflows according to FlowType. ExtractEntitiesLinkedToWWTPWithPlluants fills the
 * shared associatedEntities map with the dry and wet weather mass and volume series of every flow
 * entity that has both a regulatory mapping and a pollutant mapping. Configuration validation runs
 * that extraction against the parent plant. OnInitializeDependencies runs it against the plant
 * found through a tagged mapping, then registers each computed series against those inputs. The
 * compute methods read associatedEntities when they run, so extraction must run before any
 * computation. Per-entity sums give dry and wet mass and volume, pooled mass over pooled volume
 * gives the dry and wet concentrations, and the totals combine their dry and wet parts.
 */
using System.Collections;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.RegulatoryReport;
using WasteWaterTreatmentPlant = FendaVia.Influx.Entities.WasteWaterTreatmentPlant;

/// <summary>
/// Provides supervision of concentration and mass of a pollutant on a waste water treatment element
/// </summary>
[DataContract(Namespace = "http://schemas.vendor.example/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.RegulatoryFlowmeter))]
public class RegulatoryPollutantWasteWaterTreatmentPlant : InfluxEntity
{
    /// <summary>
    /// All inflow/outflow/overflow on an associated treatment plant
    /// </summary>
    readonly Dictionary<Guid, EntityAttachedSeries> associatedEntities = new Dictionary<Guid, EntityAttachedSeries>();

    /// <summary>
    /// Cache of treatment plant linked with this entitty
    /// </summary>
    WasteWaterTreatmentPlant? owner;

    /// <summary>
    /// Constructs instance
    /// </summary>
    public RegulatoryPollutantWasteWaterTreatmentPlant()
    {
        // Starts as an empty reference. Pollutant reads through it, and both dependency
        // initialization and the tag lookup in the extraction dereference Pollutant, so a
        // pollutant must be assigned before either runs.
        PollutantReference = new EntityReference<RegulatoryPollutant>();
        // The yearly concentration is the only reference created with a concrete series, using a
        // ManualScalarDataSource. It gets no compute method below, is never registered as a
        // dependency, and is left out of the object validation null check.
        YearlyConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true)
        {
            Instance = new ScalarTimeSeries
            {
                Name = RegulatoryReportResources.YearlyConcentrationTimeSeries,
                Source = new ManualScalarDataSource()
            }
        };
        // The nine daily references are created empty here. The property setters below store their
        // compute series into each reference's Instance, so these references must exist before
        // those assignments, or the setters would dereference null.
        DailyConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);
        DailyDryWeatherConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);
        DailyWetWeatherConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);
        DailyVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        DailyDryWeatherVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        DailyWetWeatherVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        DailyMassTimeSeriesReference = new ScalarTimeSeriesReference(true);
        DailyDryWeatherMassTimeSeriesReference = new ScalarTimeSeriesReference(true);
        DailyWetWeatherMassTimeSeriesReference = new ScalarTimeSeriesReference(true);

        // Each daily series wraps a coded instant compute method bound to a method of this
        // instance. Computation therefore reads this object's associatedEntities at the moment it
        // runs, not at construction time.
        DailyConcentrationTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeConcentration));
        DailyDryWeatherConcentrationTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeDryWeatherConcentration));
        DailyWetWeatherConcentrationTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeWetWeatherConcentration));
        DailyMassTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeMass));
        DailyDryWeatherMassTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeDryWeatherMass));
        DailyWetWeatherMassTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeWetWeatherMass));
        DailyVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeVolume));
        DailyDryWeatherVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeDryWeatherVolume));
        DailyWetWeatherVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeWetWeatherVolume));
    }

    /// <summary>
    /// Gets the daily dry weather concentration time series.
    /// </summary>
    /// <value>
    /// The daily dry weather concentration time series.
    /// </value>
    public ScalarTimeSeries DailyDryWeatherConcentrationTimeSeries
    {
        // Each typed series property forwards to the Instance of its serialized reference.
        // Replacing a reference object therefore changes what the property returns and what the
        // dependency registration and compute lookups use.
        get => DailyDryWeatherConcentrationTimeSeriesReference.Instance;

        set => DailyDryWeatherConcentrationTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Gets the daily wet weather concentration time series.
    /// </summary>
    /// <value>
    /// The daily wet weather concentration time series.
    /// </value>
    public ScalarTimeSeries DailyWetWeatherConcentrationTimeSeries
    {
        get => DailyWetWeatherConcentrationTimeSeriesReference.Instance;

        set => DailyWetWeatherConcentrationTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Gets the daily dry weather mass time series.
    /// </summary>
    /// <value>
    /// The daily dry weather mass time series.
    /// </value>
    public ScalarTimeSeries DailyDryWeatherMassTimeSeries
    {
        get => DailyDryWeatherMassTimeSeriesReference.Instance;

        set => DailyDryWeatherMassTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Gets the daily wet weather mass time series.
    /// </summary>
    /// <value>
    /// The daily wet weather mass time series.
    /// </value>
    public ScalarTimeSeries DailyWetWeatherMassTimeSeries
    {
        get => DailyWetWeatherMassTimeSeriesReference.Instance;

        set => DailyWetWeatherMassTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Gets the daily dry weather volume time series.
    /// </summary>
    /// <value>
    /// The daily dry weather volume time series.
    /// </value>
    public ScalarTimeSeries DailyDryWeatherVolumeTimeSeries
    {
        get => DailyDryWeatherVolumeTimeSeriesReference.Instance;

        set => DailyDryWeatherVolumeTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Gets the daily wet weather volume time series.
    /// </summary>
    /// <value>
    /// The daily wet weather volume time series.
    /// </value>
    public ScalarTimeSeries DailyWetWeatherVolumeTimeSeries
    {
        get => DailyWetWeatherVolumeTimeSeriesReference.Instance;

        set => DailyWetWeatherVolumeTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Gets the yearly concentration time series.
    /// </summary>
    /// <value>
    /// The yearly concentration time series.
    /// </value>
    public ScalarTimeSeries YearlyConcentrationTimeSeries
    {
        get => YearlyConcentrationTimeSeriesReference.Instance;

        set => YearlyConcentrationTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Gets the daily concentration time series.
    /// </summary>
    /// <value>
    /// The daily concentration time series.
    /// </value>
    public ScalarTimeSeries DailyConcentrationTimeSeries
    {
        get => DailyConcentrationTimeSeriesReference.Instance;

        set => DailyConcentrationTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Gets the daily mass time series.
    /// </summary>
    /// <value>
    /// The daily mass time series.
    /// </value>
    public ScalarTimeSeries DailyMassTimeSeries
    {
        get => DailyMassTimeSeriesReference.Instance;

        set => DailyMassTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Gets the daily volume time series.
    /// </summary>
    /// <value>
    /// The daily volume time series.
    /// </value>
    public ScalarTimeSeries DailyVolumeTimeSeries
    {
        get => DailyVolumeTimeSeriesReference.Instance;

        set => DailyVolumeTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Gets or sets the pollutant to supervise
    /// </summary>
    public RegulatoryPollutant? Pollutant
    {
        get => PollutantReference.Instance;
        // The null-forgiving operator lets null reach the reference unchecked. Callers must
        // therefore ensure a pollutant is present before extraction or dependency initialization
        // dereference it.
        set => PollutantReference.Instance = value!;
    }

    /// <summary>
    /// Gets or sets the flowtype to take in series for computing
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.FlowType))]
    public FlowType FlowType { get; set; }

    /// <summary>
    /// Serialized under the public property name Pollutant, while the reference wrapper itself
    /// stays private. Each reference below follows the same pattern, named after its typed series
    /// property.
    /// </summary>
    [DataMember(Name = nameof(Pollutant))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.Pollutant))]
    EntityReference<RegulatoryPollutant> PollutantReference { get; set; }

    /// <summary>
    /// The nine daily references are marked RequiredEntityReference and are also checked for null
    /// in the object validation. Concentration series carry a mass concentration quantity, mass
    /// series a mass flow quantity, and volume series a volume quantity.
    /// </summary>
    [DataMember(Name = nameof(DailyConcentrationTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyConcentrationTimeSeries))]
    [RequiredEntityReference]
    [StandardInfluxQuantity(StandardQuantities.ConcentrationMass)]
    ScalarTimeSeriesReference DailyConcentrationTimeSeriesReference { get; set; }

    /// <summary>
    /// Daily mass is the sum of dry and wet mass, produced by ComputeMass.
    /// </summary>
    [DataMember(Name = nameof(DailyMassTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyMassTimeSeries))]
    [RequiredEntityReference]
    [StandardInfluxQuantity(StandardQuantities.MassFlowQuantity)]
    ScalarTimeSeriesReference DailyMassTimeSeriesReference { get; set; }

    /// <summary>
    /// Daily volume is the sum of dry and wet volume, produced by ComputeVolume.
    /// </summary>
    [DataMember(Name = nameof(DailyVolumeTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyVolumeTimeSeries))]
    [RequiredEntityReference]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    ScalarTimeSeriesReference DailyVolumeTimeSeriesReference { get; set; }

    /// <summary>
    /// Filled by summing the dry weather volume series of all associated flow entities.
    /// </summary>
    [DataMember(Name = nameof(DailyDryWeatherVolumeTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyDryWeatherVolumeTimeSeries))]
    [RequiredEntityReference]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    ScalarTimeSeriesReference DailyDryWeatherVolumeTimeSeriesReference { get; set; }

    /// <summary>
    /// Filled by summing the wet weather volume series of all associated flow entities.
    /// </summary>
    [DataMember(Name = nameof(DailyWetWeatherVolumeTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyWetWeatherVolumeTimeSeries))]
    [RequiredEntityReference]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    ScalarTimeSeriesReference DailyWetWeatherVolumeTimeSeriesReference { get; set; }

    /// <summary>
    /// Filled with pooled dry weather mass divided by pooled dry weather volume.
    /// </summary>
    [DataMember(Name = nameof(DailyDryWeatherConcentrationTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyDryWeatherConcentrationTimeSeries))]
    [RequiredEntityReference]
    [StandardInfluxQuantity(StandardQuantities.ConcentrationMass)]
    ScalarTimeSeriesReference DailyDryWeatherConcentrationTimeSeriesReference { get; set; }

    /// <summary>
    /// Filled with pooled wet weather mass divided by pooled wet weather volume.
    /// </summary>
    [DataMember(Name = nameof(DailyWetWeatherConcentrationTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyWetWeatherConcentrationTimeSeries))]
    [RequiredEntityReference]
    [StandardInfluxQuantity(StandardQuantities.ConcentrationMass)]
    ScalarTimeSeriesReference DailyWetWeatherConcentrationTimeSeriesReference { get; set; }

    /// <summary>
    /// Filled by summing the dry weather mass series of all associated flow entities.
    /// </summary>
    [DataMember(Name = nameof(DailyDryWeatherMassTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyDryWeatherMassTimeSeries))]
    [RequiredEntityReference]
    [StandardInfluxQuantity(StandardQuantities.MassFlowQuantity)]
    ScalarTimeSeriesReference DailyDryWeatherMassTimeSeriesReference { get; set; }

    /// <summary>
    /// Filled by summing the wet weather mass series of all associated flow entities.
    /// </summary>
    [DataMember(Name = nameof(DailyWetWeatherMassTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyWetWeatherMassTimeSeries))]
    [RequiredEntityReference]
    [StandardInfluxQuantity(StandardQuantities.MassFlowQuantity)]
    ScalarTimeSeriesReference DailyWetWeatherMassTimeSeriesReference { get; set; }

    /// <summary>
    /// Unlike the daily references, this one has no RequiredEntityReference attribute and is not
    /// part of the null check in the object validation.
    /// </summary>
    [DataMember(Name = nameof(YearlyConcentrationTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.YearlyConcentrationTimeSeries))]
    [StandardInfluxQuantity(StandardQuantities.ConcentrationMass)]
    ScalarTimeSeriesReference YearlyConcentrationTimeSeriesReference { get; set; }

    /// <inheritdoc />
    protected override void OnValidate(IObjectValidationContext context)
    {
        base.OnValidate(context);

        // Checks the nine daily references only; the yearly concentration reference may be null
        // without raising a validation error here.
        context.CheckEntityReferenceIsNotNull(this, DailyDryWeatherMassTimeSeriesReference, DailyWetWeatherMassTimeSeriesReference,
                                              DailyDryWeatherVolumeTimeSeriesReference, DailyWetWeatherVolumeTimeSeriesReference, DailyDryWeatherConcentrationTimeSeriesReference,
                                              DailyWetWeatherConcentrationTimeSeriesReference, DailyConcentrationTimeSeriesReference, DailyMassTimeSeriesReference, DailyVolumeTimeSeriesReference);
    }

    /// <inheritdoc />
    protected override void OnValidate(IConfigurationVersionObjectValidationContext context)
    {
        base.OnValidate(context);

        // Configuration validation takes the plant from Parent and caches it in owner. Dependency
        // initialization later overwrites owner with the plant found through a mapping instead.
        owner = Parent as WasteWaterTreatmentPlant;
        if (owner == null)
        {
            // Reports the entity by Name and returns early, so no extraction runs and
            // associatedEntities keeps whatever it held before.
            context.AddError(StringHelper.FormatCurrentUICulture(RegulatoryReportResources.MissingTreatmentPlant, Name));
            return;
        }

        // Uses the configuration's entity store to rebuild associatedEntities for the selected
        // FlowType.
        ExtractEntitiesLinkedToWWTPWithPlluants(context.EntityStore, owner);

        // An empty map means no flow entity of the chosen kind had both its regulatory mapping and
        // its pollutant mapping. Every aggregate would then have no inputs, so the configuration
        // is rejected.
        if (associatedEntities.Count == 0)
        {
            context.AddError(RegulatoryReportResources.InvalidConfigurationToComputePolutant);
        }
    }

    /// <inheritdoc />
    protected override void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesDependencies dependencies)
    {
        // At run time the plant comes from an attached mapping whose tag contains the pollutant
        // name and whose attached id is this entity, not from Parent. Pollutant must be non-null
        // here.
        owner = GetMapping(entities, Pollutant!);
        if (owner == null)
        {
            // Initialization cannot continue without a plant, so it fails with the entity name and
            // the regulatory tag in the message.
            throw new NotSupportedException($"No treatment plant was found for entity \"{Name}\" and tag \"{RegulatorEntityExtension.RegulatoryTag}\"");
        }

        // Must run before the registrations below, because their queries enumerate
        // associatedEntities. It also runs before the base initialization.
        ExtractEntitiesLinkedToWWTPWithPlluants(entities, owner);

        base.OnInitializeDependencies(entities, dependencies);

        // 1.0 Initializes and registers array of dependencies for daily series compute
        var dryPollutantMassSeries = associatedEntities.Values.Select(entity => entity.DryWeatherMassTimeSeries);
        // These Select queries are lazy. They are enumerated by ToArray and again by AddRange,
        // each time reading associatedEntities as it is at that moment.
        var wetPollutantMassSeries = associatedEntities.Values.Select(entity => entity.WetWeatherMassTimeSeries);
        var dryPollutantVolumeSeries = associatedEntities.Values.Select(entity => entity.DryWeatherVolumeTimeSeries);
        var wetPollutantVolumeSeries = associatedEntities.Values.Select(entity => entity.WetWeatherVolumeTimeSeries);

        // Each dry or wet aggregate depends on the matching series of every associated flow
        // entity, passed as one array.
        dependencies.RegisterNonNullTimeSeriesOrDisable(DailyDryWeatherMassTimeSeries, dryPollutantMassSeries.ToArray());

        dependencies.RegisterNonNullTimeSeriesOrDisable(DailyWetWeatherMassTimeSeries, wetPollutantMassSeries.ToArray());

        dependencies.RegisterNonNullTimeSeriesOrDisable(DailyDryWeatherVolumeTimeSeries, dryPollutantVolumeSeries.ToArray());

        dependencies.RegisterNonNullTimeSeriesOrDisable(DailyWetWeatherVolumeTimeSeries, wetPollutantVolumeSeries.ToArray());

        // 1.1 Registers volume and mass sources of dry and wet weather concentrations
        var dryConcentrationArray = new List<ScalarTimeSeries>();
        // A weather concentration needs both the volume and the mass series of the same weather,
        // so both sets are registered. Their order in the array does not matter to the compute
        // method, which looks samples up by series.
        dryConcentrationArray.AddRange(dryPollutantVolumeSeries);
        dryConcentrationArray.AddRange(dryPollutantMassSeries);
        dependencies.RegisterNonNullTimeSeriesOrDisable(DailyDryWeatherConcentrationTimeSeries, dryConcentrationArray.ToArray());

        var wetConcentrationArray = new List<ScalarTimeSeries>();
        wetConcentrationArray.AddRange(wetPollutantVolumeSeries);
        wetConcentrationArray.AddRange(wetPollutantMassSeries);
        dependencies.RegisterNonNullTimeSeriesOrDisable(DailyWetWeatherConcentrationTimeSeries, wetConcentrationArray.ToArray());

        // 2.0 Registers needed dependencies between series for final values
        dependencies.Register(DailyConcentrationTimeSeries, DailyDryWeatherConcentrationTimeSeries, DailyWetWeatherConcentrationTimeSeries);
        // The totals depend only on this entity's own dry and wet series, which were registered
        // above. That gives a chain from flow entity series to dry and wet parts to totals.
        dependencies.Register(DailyMassTimeSeries, DailyDryWeatherMassTimeSeries, DailyWetWeatherMassTimeSeries);
        // Volume totals follow the same two-step chain as mass.
        dependencies.Register(DailyVolumeTimeSeries, DailyDryWeatherVolumeTimeSeries, DailyWetWeatherVolumeTimeSeries);
    }

    /// <summary>
    /// Finds inflow/outflow/overflow linked to the associated treatment plant
    /// </summary>
    /// <param name="entities">all influx entities</param>
    /// <param name="owner">the treatment plant</param>
    void ExtractEntitiesLinkedToWWTPWithPlluants(IReadOnlyCollection<IEntityBase> entities, WasteWaterTreatmentPlant? owner)
    {
        // With no plant the method leaves associatedEntities as it was, without clearing it.
        if (owner is null)
        {
            return;
        }

        // Clearing first prevents stale entries from a previous call, and also prevents Add from
        // throwing on duplicate ids when validation and initialization both run.
        associatedEntities.Clear();

        // Throws NotSupportedException when FlowType is not one of the five handled kinds.
        var flowEntities = GetFlowEntities(owner);
        foreach (var entity in flowEntities)
        {
            var linkedEntity = new EntityAttachedSeries();
            // An entity is kept only if, for its kind, both the regulatory mapping and the
            // pollutant mapping are found.
            var complete = true;

            // The pollutant mapping is matched by the pollutant's regulatory tag, while the volume
            // mapping uses the shared regulatory tag.
            var pollutantTagName = Pollutant!.GetRegulatoryTag();
            var regulatoryTagName = RegulatorEntityExtension.RegulatoryTag;

            // Flowmeters take volume from a RegulatoryFlowmeter mapping, and mass and
            // concentration from a RegulatoryPollutantFlowmeter mapping.
            if (entity is FlowMeter)
            {
                // SingleOrDefault throws InvalidOperationException if more than one mapping has
                // this owner and tag. With none, the null-conditional makes reg null, which marks
                // the entity incomplete.
                var reg = entities.OfType<AttachedEntityMapping<RegulatoryFlowmeter>>()
                                  .SingleOrDefault(mapping => mapping.OwnerEntity == entity && mapping.Tag == regulatoryTagName)
                                  ?.Entity;
                if (reg != null)
                {
                    linkedEntity.DryWeatherVolumeTimeSeries = reg.DryWeatherVolumeTimeSeries;
                    linkedEntity.WetWeatherVolumeTimeSeries = reg.WetWeatherVolumeTimeSeries;
                }
                else
                {
                    complete = false;
                }

                // Same lookup, but over pollutant flowmeter mappings carrying this pollutant's
                // tag.
                var regPoll = entities.OfType<AttachedEntityMapping<RegulatoryPollutantFlowmeter>>()
                                      .SingleOrDefault(mapping => mapping.OwnerEntity == entity && mapping.Tag == pollutantTagName)
                                      ?.Entity;
                if (regPoll != null)
                {
                    // Concentration series are copied for completeness, but the compute methods
                    // read only the mass and volume series.
                    linkedEntity.DryWeatherConcentrationTimeSeries = regPoll.DailyDryWeatherConcentrationTimeSeries;
                    linkedEntity.WetWeatherConcentrationTimeSeries = regPoll.DailyWetWeatherConcentrationTimeSeries;
                    linkedEntity.DryWeatherMassTimeSeries = regPoll.DailyDryWeatherMassTimeSeries;
                    linkedEntity.WetWeatherMassTimeSeries = regPoll.DailyWetWeatherMassTimeSeries;
                }
                else
                {
                    complete = false;
                }
            }
            else if (entity is SewerOverflowBase)
            {
                // Overflows take volume from a RegulatoryOverflow mapping, using its overflow
                // volume series.
                var regOverflow = entities.OfType<AttachedEntityMapping<RegulatoryOverflow>>()
                                          .SingleOrDefault(mapping => mapping.OwnerEntity == entity && mapping.Tag == regulatoryTagName)
                                          ?.Entity;
                if (regOverflow != null)
                {
                    linkedEntity.DryWeatherVolumeTimeSeries = regOverflow.DryWeatherOverflowVolumeTimeSeries;
                    linkedEntity.WetWeatherVolumeTimeSeries = regOverflow.WetWeatherOverflowVolumeTimeSeries;
                }
                else
                {
                    complete = false;
                }

                // Pollutant data for an overflow comes from a RegulatoryPollutantOverflow mapping
                // carrying this pollutant's tag.
                var regPolOverflow = entities.OfType<AttachedEntityMapping<RegulatoryPollutantOverflow>>()
                                             .SingleOrDefault(mapping => mapping.OwnerEntity == entity && mapping.Tag == pollutantTagName)
                                             ?.Entity;
                if (regPolOverflow != null)
                {
                    linkedEntity.DryWeatherConcentrationTimeSeries = regPolOverflow.DailyDryWeatherConcentrationTimeSeries;
                    linkedEntity.WetWeatherConcentrationTimeSeries = regPolOverflow.DailyWetWeatherConcentrationTimeSeries;
                    linkedEntity.DryWeatherMassTimeSeries = regPolOverflow.DailyDryWeatherMassTimeSeries;
                    linkedEntity.WetWeatherMassTimeSeries = regPolOverflow.DailyWetWeatherMassTimeSeries;
                }
                else
                {
                    complete = false;
                }
            }

            if (complete)
            {
                // Keyed by flow entity Id; Add throws ArgumentException if two flow entities share
                // an Id.
                associatedEntities.Add(entity.Id, linkedEntity);
            }
        }
    }

    /// <summary>
    /// Retrieves wwtp entities according to flow type selected
    /// </summary>
    /// <param name="owner">wwtp</param>
    /// <returns>enumerable of entities</returns>
    /// <exception cref="NotSupportedException">if flow type can't be found</exception>
    IEnumerable<EntityBase> GetFlowEntities(WasteWaterTreatmentPlant owner) => FlowType switch
                                                                              {
                                                                                  FlowType.UpstreamOverflow => owner.UpStreamOverflows.OfType<EntityBase>(),
                                                                                  FlowType.Inflow => owner.Inflows.OfType<EntityBase>(),
                                                                                  FlowType.Outflow => owner.Outflows.OfType<EntityBase>(),
                                                                                  FlowType.ByPass => owner.ByPasses.OfType<EntityBase>(),
                                                                                  FlowType.ExternalInflow => owner.ExternalInflows.OfType<EntityBase>(),
                                                                                  _ => throw new NotSupportedException($"type {FlowType} is not supported")
                                                                              };

    /// <summary>
    /// Computes sum for all of the dry weather mass of pollutant of concerned entities 
    /// </summary>
    /// <param name="dataSamples">source samples</param>
    /// <param name="time">time of sample</param>
    /// <param name="context">The computation context</param>
    /// <returns>
    /// value of the computation
    /// </returns>
    DataSample<double> ComputeDryWeatherMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context)
    {
        // Sums the dry weather mass of every associated entity that has a sample at this time.
        return AggregateSum(dataSamples, time, associatedEntities.Values.Select(entity => entity.DryWeatherMassTimeSeries));
    }

    /// <summary>
    /// Computes sum for all of the wet weather mass of pollutant of concerned entities 
    /// </summary>
    /// <param name="dataSamples">source samples</param>
    /// <param name="time">time of sample</param>
    /// <param name="context">The computation context</param>
    /// <returns>
    /// value of the computation
    /// </returns>
    DataSample<double> ComputeWetWeatherMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context)
    {
        // Sums the wet weather mass of every associated entity that has a sample at this time.
        return AggregateSum(dataSamples, time, associatedEntities.Values.Select(entity => entity.WetWeatherMassTimeSeries));
    }

    /// <summary>
    /// Computes concentration from dry weather and wet weather concentrations, when at most one of them is non zero
    /// </summary>
    /// <param name="dataSamples">source samples</param>
    /// <param name="time">time of sample</param>
    /// <param name="context">The computation context</param>
    /// <returns>
    /// value of the computation
    /// </returns>
    DataSample<double> ComputeConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context)
    {
        // Missing samples come back as null, so each weather part is either a usable sample or
        // absent.
        var dryWeatherPolConcentrationSample = dataSamples.GetNonMissingOrNull(DailyDryWeatherConcentrationTimeSeries, time);
        var wetWeatherPolConcentrationSample = dataSamples.GetNonMissingOrNull(DailyWetWeatherConcentrationTimeSeries, time);

        if (dryWeatherPolConcentrationSample != null && wetWeatherPolConcentrationSample != null)
        {
            // When both parts are present, a result is produced only if one of them is zero, and
            // the sum then equals the other value. For example, dry 0 and wet 12.5 gives 12.5,
            // while dry 3 and wet 4 gives missing.
            if (dryWeatherPolConcentrationSample.Value == 0 || wetWeatherPolConcentrationSample.Value == 0)
            {
                // Validity and quality are merged from both samples.
                return InfluxDataSampleHelper.CreateRaw(time,
                                                        dryWeatherPolConcentrationSample.Value + wetWeatherPolConcentrationSample.Value,
                                                        ComputeMethodHelper.GetMergedValidity(new DataSample[] { dryWeatherPolConcentrationSample, wetWeatherPolConcentrationSample }),
                                                        ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(new[] { dryWeatherPolConcentrationSample, wetWeatherPolConcentrationSample }));
            }

            // Two non-zero concentrations cannot be combined without volumes, so the result is
            // left missing.
            return InfluxDataSampleHelper.CreateMissing<double>(time);
        }

        if (dryWeatherPolConcentrationSample != null)
        {
            // With only the dry part present, its value, validity and quality pass through
            // unchanged.
            return InfluxDataSampleHelper.CreateRaw(time, dryWeatherPolConcentrationSample.Value, dryWeatherPolConcentrationSample.IsValid, dryWeatherPolConcentrationSample.Quality);
        }

        if (wetWeatherPolConcentrationSample != null)
        {
            // With only the wet part present, it passes through the same way.
            return InfluxDataSampleHelper.CreateRaw(time, wetWeatherPolConcentrationSample.Value, wetWeatherPolConcentrationSample.IsValid, wetWeatherPolConcentrationSample.Quality);
        }

        // Neither part present yields a missing sample at this time.
        return InfluxDataSampleHelper.CreateMissing<double>(time);
    }

    /// <summary>
    /// Computes sum of dry weather mass and wet weather mass if valid to return
    /// </summary>
    /// <param name="dataSamples">source samples</param>
    /// <param name="time">time of sample</param>
    /// <param name="context">The computation context</param>
    /// <returns>
    /// value of the computation
    /// </returns>
    DataSample<double> ComputeMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context)
    {
        // Both parts are required here, unlike AggregateSum, which accepts partial inputs. Dry 10
        // with wet missing gives missing, not 10.
        var dryWeatherTreatmentMassSample = dataSamples.GetNonMissingOrNull(DailyDryWeatherMassTimeSeries, time);
        var wetWeatherTreatmentMassSample = dataSamples.GetNonMissingOrNull(DailyWetWeatherMassTimeSeries, time);

        if (dryWeatherTreatmentMassSample != null && wetWeatherTreatmentMassSample != null)
        {
            // Dry 10 and wet 4 give 14, with validity and quality merged from both samples.
            return InfluxDataSampleHelper.CreateRaw(time,
                                                    dryWeatherTreatmentMassSample.Value + wetWeatherTreatmentMassSample.Value,
                                                    ComputeMethodHelper.GetMergedValidity(new DataSample[] { dryWeatherTreatmentMassSample, wetWeatherTreatmentMassSample }),
                                                    ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(new[] { dryWeatherTreatmentMassSample, wetWeatherTreatmentMassSample }));
        }

        return InfluxDataSampleHelper.CreateMissing<double>(time);
    }

    /// <summary>
    /// Computes sum of dry weather volume and wet weather volume if valid to return
    /// </summary>
    /// <param name="dataSamples">source samples</param>
    /// <param name="time">time of sample</param>
    /// <param name="context">The computation context</param>
    /// <returns>
    /// value of the computation
    /// </returns>
    DataSample<double> ComputeVolume(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context)
    {
        // Both parts are required, as in ComputeMass; if either is missing, the whole daily volume
        // is missing.
        var dryWeatherTreatmentVolumeSample = dataSamples.GetNonMissingOrNull(DailyDryWeatherVolumeTimeSeries, time);
        var wetWeatherTreatmentVolumeSample = dataSamples.GetNonMissingOrNull(DailyWetWeatherVolumeTimeSeries, time);

        if (dryWeatherTreatmentVolumeSample != null && wetWeatherTreatmentVolumeSample != null)
        {
            // Dry 200 and wet 50 give 250, with validity and quality merged from both samples.
            return InfluxDataSampleHelper.CreateRaw(time,
                                                    dryWeatherTreatmentVolumeSample.Value + wetWeatherTreatmentVolumeSample.Value,
                                                    ComputeMethodHelper.GetMergedValidity(new DataSample[] { dryWeatherTreatmentVolumeSample, wetWeatherTreatmentVolumeSample }),
                                                    ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(new[] { dryWeatherTreatmentVolumeSample, wetWeatherTreatmentVolumeSample }));
        }

        return InfluxDataSampleHelper.CreateMissing<double>(time);
    }

    /// <summary>
    /// Computes sum for all of the dry weather volume of pollutant of concerned entities 
    /// </summary>
    /// <param name="dataSamples">source samples</param>
    /// <param name="time">time of sample</param>
    /// <param name="context">The computation context</param>
    /// <returns>
    /// value of the computation
    /// </returns>
    DataSample<double> ComputeDryWeatherVolume(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context)
    {
        // Sums the dry weather volume of every associated entity that has a sample at this time.
        return AggregateSum(dataSamples, time, associatedEntities.Values.Select(entity => entity.DryWeatherVolumeTimeSeries));
    }

    /// <summary>
    /// Computes sum for all of the wet weather volume of pollutant of concerned entities 
    /// </summary>
    /// <param name="dataSamples">source samples</param>
    /// <param name="time">time of sample</param>
    /// <param name="context">The computation context</param>
    /// <returns>
    /// value of the computation
    /// </returns>
    DataSample<double> ComputeWetWeatherVolume(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context)
    {
        // Sums the wet weather volume of every associated entity that has a sample at this time.
        return AggregateSum(dataSamples, time, associatedEntities.Values.Select(entity => entity.WetWeatherVolumeTimeSeries));
    }

    /// <summary>
    /// Computes the agregated sum of all series in parameter
    /// </summary>
    /// <param name="dataSamples">source samples</param>
    /// <param name="time">the time of sample</param>
    /// <param name="timeSeries">the series to compute</param>
    /// <returns>result of the computation</returns>
    DataSample<double> AggregateSum(TimeSeriesInputsDataSamples dataSamples, DateTime time, IEnumerable<ScalarTimeSeries> timeSeries)
    {
        // Fetches one sample per series at this time and drops the missing ones.
        var nonNullValues = timeSeries.Select(ts => dataSamples.GetNonMissingOrNull(ts, time))
                                      .SelectNonNull()
                                      .ToList();
        // Missing series are skipped rather than making the sum missing. For example, 2, missing
        // and 5 give 7, with validity and quality taken from the two present samples only; if none
        // are present, the result is missing.
        if (nonNullValues.Count > 0)
        {
            return InfluxDataSampleHelper.CreateRaw(time,
                                                    nonNullValues.Sum(e => e.Value),
                                                    ComputeMethodHelper.GetMergedValidity(nonNullValues),
                                                    ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(nonNullValues));
        }

        return InfluxDataSampleHelper.CreateMissing<double>(time);
    }

    /// <summary>
    /// Computes dryweather concentration if valid to return
    /// </summary>
    /// <param name="dataSamples">source samples</param>
    /// <param name="time">time of sample</param>
    /// <param name="context">The computation context</param>
    /// <returns>
    /// value of the computation
    /// </returns>
    DataSample<double> ComputeDryWeatherConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context)
    {
        // false selects the dry weather mass and volume series.
        return ComputeWeatherConcentration(dataSamples, time, false);
    }

    /// <summary>
    /// Computes wetweather concentration if valid to return
    /// </summary>
    /// <param name="dataSamples">source samples</param>
    /// <param name="time">time of sample</param>
    /// <param name="context">The computation context</param>
    /// <returns>
    /// value of the computation
    /// </returns>
    DataSample<double> ComputeWetWeatherConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context)
    {
        // true selects the wet weather mass and volume series.
        return ComputeWeatherConcentration(dataSamples, time, true);
    }

    /// <summary>
    /// Pools all entities first, dividing total mass by total volume, so larger volumes weigh more
    /// than a plain average of per-entity concentrations would.
    /// </summary>
    DataSample<double> ComputeWeatherConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, bool wetWeather)
    {
        var mass = 0.0;
        var volume = 0.0;
        var sampleList = new List<DataSample<double>>();

        foreach (var entityId in associatedEntities.Keys)
        {
            var associatedEntity = associatedEntities[entityId];

            var volumeSample = wetWeather ?
                                   dataSamples.GetNonMissingOrNull(associatedEntity.WetWeatherVolumeTimeSeries, time) :
                                   dataSamples.GetNonMissingOrNull(associatedEntity.DryWeatherVolumeTimeSeries, time);

            var massSample = wetWeather
                                 ? dataSamples.GetNonMissingOrNull(associatedEntity.WetWeatherMassTimeSeries, time)
                                 : dataSamples.GetNonMissingOrNull(associatedEntity.DryWeatherMassTimeSeries, time);

            // An entity counts only when both its mass and its volume are present at this time.
            // For example, A with mass 10 and volume 2, B with 6 and 6, and C with 4 and a missing
            // volume give 16 / 8 = 2.
            if (massSample != null && volumeSample != null)
            {
                volume += volumeSample.Value;
                mass += massSample.Value;
                sampleList.Add(massSample);
                sampleList.Add(volumeSample);
            }
        }

        // The volume > 0 check avoids division by zero. A total volume of zero or below gives
        // missing even when samples exist.
        if (sampleList.Count > 0 && volume > 0)
        {
            return InfluxDataSampleHelper.CreateRaw(time, mass / volume,
                                                    ComputeMethodHelper.GetMergedValidity(sampleList),
                                                    ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(sampleList));
        }

        return InfluxDataSampleHelper.CreateMissing<double>(time);
    }

    WasteWaterTreatmentPlant? GetMapping(IEnumerable<EntityBase> entities, RegulatoryPollutant pollutant)
    {
        pollutant.GetRegulatoryTag();
        return entities.OfType<AttachedEntityMapping<RegulatoryPollutantWasteWaterTreatmentPlant>>()
                       .FirstOrDefault(mapping =>
                                       {
                                           // A mapping matches when its tag contains the
                                           // pollutant's Name as a substring and its attached id
                                           // is this entity's Id. Null tags never match, and the
                                           // first match wins.
                                           if (mapping.Tag != null && mapping.Tag.Contains(pollutant.Name))
                                           {
                                               return mapping.AttachedEntityId == Id;
                                           }

                                           return false;
                                       })
                      ?.OwnerEntity as WasteWaterTreatmentPlant;
    }

    /// <summary>
    /// Holds the series taken from one flow entity's mappings. The null! defaults are replaced for
    /// any entity the extraction keeps, since keeping requires both mappings to be found.
    /// </summary>
    internal class EntityAttachedSeries
    {
        public ScalarTimeSeries DryWeatherMassTimeSeries { get; set; } = null!;

        public ScalarTimeSeries WetWeatherMassTimeSeries { get; set; } = null!;

        public ScalarTimeSeries DryWeatherVolumeTimeSeries { get; set; } = null!;

        public ScalarTimeSeries DryWeatherConcentrationTimeSeries { get; set; } = null!;

        public ScalarTimeSeries WetWeatherVolumeTimeSeries { get; set; } = null!;

        public ScalarTimeSeries WetWeatherConcentrationTimeSeries { get; set; } = null!;
    }
}
