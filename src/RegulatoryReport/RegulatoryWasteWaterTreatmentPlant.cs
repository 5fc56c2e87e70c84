/*
 * Adds regulatory reporting to a waste water treatment plant entity. It exposes ten computed
 * volume series, plus two manually fed capacity series and an event series. Each computed series
 * sums, at each timestamp, the dry- or wet-weather volumes of the regulatory entities mapped to
 * the plant's upstream overflows, inflows, outflows, bypasses or external inflows. The constructor
 * binds each computed series to a coded compute method. OnInitializeDependencies finds the plant
 * through a tagged mapping, fills the five source lists and registers every summed series against
 * its source series. The compute methods read those lists when they run, so dependency
 * initialization must come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;
using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Shared;
using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Shared.WasteWaterTreatmentPlant;

namespace FendaVia.Influx.Monitoring.RegulatoryReport;
using WasteWaterTreatmentPlant = FendaVia.Influx.Entities.WasteWaterTreatmentPlant;

[DataContract(Namespace = "http://schemas.fendavia.example/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(RegulatoryReportResources), "RegulatoryWasteWaterTreatmentPlant")]
public class RegulatoryWasteWaterTreatmentPlant : InfluxEntity
{
    /// <summary>
    /// Source lists built by ExtractInputOuputsFromConfiguration and fully replaced on each call.
    /// They stay null until that method runs, and the compute methods enumerate them directly.
    /// </summary>
    private List<RegulatoryFlowmeter> inflows;
    private List<RegulatoryFlowmeter> outflows;
    private List<RegulatoryFlowmeter> externalInflows;
    private List<RegulatoryFlowmeter> byPasses;
    /// <summary>
    /// Unlike the other four lists, this one holds overflow entities, and their volumes come from
    /// overflow volume series rather than plain volume series.
    /// </summary>
    private List<RegulatoryOverflow> upstreams;
    /// <summary>
    /// Cached plant, set from the tagged mapping's owner during dependency initialization. When it
    /// is still null, ExtractInputOuputsFromConfiguration falls back to Parent.
    /// </summary>
    private WasteWaterTreatmentPlant wasteWaterTreatmentPlant;

    /// <summary>
    /// Persisted reference behind the public property below. Each public series property reads and
    /// writes through the matching reference's Instance, so that reference must exist before the
    /// property is touched.
    /// </summary>
    [DataMember(Name = "UpstreamDryWeatherOverflowVolumeTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "UpstreamDryWeatherOverflowVolumeTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    private ScalarTimeSeriesReference UpstreamDryWeatherOverflowVolumeTimeSeriesReference { get; set; }
    
    /// <summary>
    /// Forwards to the reference's Instance. The constructor creates every reference before
    /// assigning through it, and object validation checks the ten volume references for null.
    /// </summary>
    public ScalarTimeSeries UpstreamDryWeatherOverflowVolumeTimeSeries
    {
        get => UpstreamDryWeatherOverflowVolumeTimeSeriesReference.Instance;
        set => UpstreamDryWeatherOverflowVolumeTimeSeriesReference.Instance = value;
    }
    
    [DataMember(Name = "UpstreamWetWeatherOverflowVolumeTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "UpstreamWetWeatherOverflowVolumeTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    private ScalarTimeSeriesReference UpstreamWetWeatherOverflowVolumeTimeSeriesReference { get; set; }
    
    public ScalarTimeSeries UpstreamWetWeatherOverflowVolumeTimeSeries
    {
        get => UpstreamWetWeatherOverflowVolumeTimeSeriesReference.Instance;
        set => UpstreamWetWeatherOverflowVolumeTimeSeriesReference.Instance = value;
    }
    
    [DataMember(Name = "InflowDryWeatherOverflowVolumeTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "InflowDryWeatherOverflowVolumeTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    private ScalarTimeSeriesReference InflowDryWeatherOverflowVolumeTimeSeriesReference { get; set; }
    
    public ScalarTimeSeries InflowDryWeatherOverflowVolumeTimeSeries
    {
        get => InflowDryWeatherOverflowVolumeTimeSeriesReference.Instance;
        set => InflowDryWeatherOverflowVolumeTimeSeriesReference.Instance = value;
    }
    
    [DataMember(Name = "InflowWetWeatherOverflowVolumeTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "InflowWetWeatherOverflowVolumeTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    private ScalarTimeSeriesReference InflowWetWeatherOverflowVolumeTimeSeriesReference { get; set; }
    
    public ScalarTimeSeries InflowWetWeatherOverflowVolumeTimeSeries
    {
        get => InflowWetWeatherOverflowVolumeTimeSeriesReference.Instance;
        set => InflowWetWeatherOverflowVolumeTimeSeriesReference.Instance = value;
    }

    [DataMember(Name = "OutflowDryWeatherOverflowVolumeTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "OutflowDryWeatherOverflowVolumeTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    private ScalarTimeSeriesReference OutflowDryWeatherOverflowVolumeTimeSeriesReference { get; set; }
    
    public ScalarTimeSeries OutflowDryWeatherOverflowVolumeTimeSeries
    {
        get => OutflowDryWeatherOverflowVolumeTimeSeriesReference.Instance;
        set => OutflowDryWeatherOverflowVolumeTimeSeriesReference.Instance = value;
    }

    [DataMember(Name = "OutflowWetWeatherOverflowVolumeTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "OutflowWetWeatherOverflowVolumeTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    private ScalarTimeSeriesReference OutflowWetWeatherOverflowVolumeTimeSeriesReference { get; set; }
    
    public ScalarTimeSeries OutflowWetWeatherOverflowVolumeTimeSeries
    {
        get => OutflowWetWeatherOverflowVolumeTimeSeriesReference.Instance;
        set => OutflowWetWeatherOverflowVolumeTimeSeriesReference.Instance = value;
    }

    [DataMember(Name = "ByPassDryWeatherOverflowVolumeTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "ByPassDryWeatherOverflowVolumeTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    private ScalarTimeSeriesReference ByPassDryWeatherOverflowVolumeTimeSeriesReference { get; set; }
    
    public ScalarTimeSeries ByPassDryWeatherOverflowVolumeTimeSeries
    {
        get => ByPassDryWeatherOverflowVolumeTimeSeriesReference.Instance;
        set => ByPassDryWeatherOverflowVolumeTimeSeriesReference.Instance = value;
    }

    [DataMember(Name = "ByPassWetWeatherOverflowVolumeTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "ByPassWetWeatherOverflowVolumeTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    private ScalarTimeSeriesReference ByPassWetWeatherOverflowVolumeTimeSeriesReference { get; set; }
    
    public ScalarTimeSeries ByPassWetWeatherOverflowVolumeTimeSeries
    {
        get => ByPassWetWeatherOverflowVolumeTimeSeriesReference.Instance;
        set => ByPassWetWeatherOverflowVolumeTimeSeriesReference.Instance = value;
    }

    [DataMember(Name = "ExternalInflowDryWeatherOverflowVolumeTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "ExternalInflowDryWeatherOverflowVolumeTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    private ScalarTimeSeriesReference ExternalInflowDryWeatherOverflowVolumeTimeSeriesReference { get; set; }
    
    public ScalarTimeSeries ExternalInflowDryWeatherOverflowVolumeTimeSeries
    {
        get => ExternalInflowDryWeatherOverflowVolumeTimeSeriesReference.Instance;
        set => ExternalInflowDryWeatherOverflowVolumeTimeSeriesReference.Instance = value;
    }

    [DataMember(Name = "ExternalInflowWetWeatherOverflowVolumeTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "ExternalInflowWetWeatherOverflowVolumeTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.Volume)]
    private ScalarTimeSeriesReference ExternalInflowWetWeatherOverflowVolumeTimeSeriesReference { get; set; }
        
    public ScalarTimeSeries ExternalInflowWetWeatherOverflowVolumeTimeSeries
    {
        get => ExternalInflowWetWeatherOverflowVolumeTimeSeriesReference.Instance;
        set => ExternalInflowWetWeatherOverflowVolumeTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Unlike the volume series, this reference carries no quantity attribute.
    /// </summary>
    [DataMember(Name = "MaxLoadCapacityTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "MaxLoadCapacityTimeSeries")]
    private ScalarTimeSeriesReference MaxLoadCapacityTimeSeriesReference { get; set; }
    
    /// <summary>
    /// Set up in the constructor as a named series with a manual data source. It is not wired to
    /// any computation here.
    /// </summary>
    public ScalarTimeSeries MaxLoadCapacityTimeSeries
    {
        get => MaxLoadCapacityTimeSeriesReference.Instance;
        set => MaxLoadCapacityTimeSeriesReference.Instance = value;
    }
    
    [DataMember(Name = "MaxFlowCapacityTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "MaxFlowCapacityTimeSeries")]
    [StandardInfluxQuantity(StandardQuantities.VolumeFlow)]
    private ScalarTimeSeriesReference MaxFlowCapacityTimeSeriesReference { get; set; }
    
    public ScalarTimeSeries MaxFlowCapacityTimeSeries
    {
        get => MaxFlowCapacityTimeSeriesReference.Instance;
        set => MaxFlowCapacityTimeSeriesReference.Instance = value;
    }
    
    /// <summary>
    /// The constructor creates this reference but assigns no series to it.
    /// </summary>
    [DataMember(Name = "EventTimeSeries")]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "EventTimeSeries")]
    private ScalarTimeSeriesReference EventTimeSeriesReference { get; set; }
        
    public ScalarTimeSeries EventTimeSeries
    {
        get => EventTimeSeriesReference.Instance;
        set => EventTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// Each reference is created before its property setter runs, because the setter writes into
    /// the reference's Instance and would throw on a null reference. Reordering a pair would break
    /// construction.
    /// </summary>
    public RegulatoryWasteWaterTreatmentPlant() : base()
    {
        ByPassDryWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        // The method group binds to this instance. The compute method runs only when the series is
        // evaluated, after the source lists have been filled.
        ByPassDryWeatherOverflowVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeByPassDryWeatherVolume));
        ByPassWetWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        ByPassWetWeatherOverflowVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeByPassWetWeatherVolume));

        ExternalInflowDryWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        ExternalInflowDryWeatherOverflowVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeExternalInflowDryWeatherVolume));
        ExternalInflowWetWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        ExternalInflowWetWeatherOverflowVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeExternalInflowWetWeatherVolume));
        
        InflowDryWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        InflowDryWeatherOverflowVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeInflowDryWeatherVolume));
        InflowWetWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        InflowWetWeatherOverflowVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeInflowWetWeatherVolume));
        
        OutflowDryWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        OutflowDryWeatherOverflowVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeOutflowDryWeatherVolume));
        OutflowWetWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        OutflowWetWeatherOverflowVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeOutflowWetWeatherVolume));
        
        UpstreamDryWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        UpstreamDryWeatherOverflowVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeUpstreamDryWeatherVolume));
        UpstreamWetWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
        UpstreamWetWeatherOverflowVolumeTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeUpstreamWetWeatherVolume));
        
        MaxFlowCapacityTimeSeriesReference = new ScalarTimeSeriesReference(true);
        // The capacity series get a resource-based name and a manual data source instead of a
        // compute method.
        MaxFlowCapacityTimeSeries = new ScalarTimeSeries
        {
            Name = RegulatoryReportResources.MaxFlowCapacityTimeSeries,
            Source = new ManualScalarDataSource(),
        };
        
        MaxLoadCapacityTimeSeriesReference = new ScalarTimeSeriesReference(true);
        MaxLoadCapacityTimeSeries = new ScalarTimeSeries
        {
            Name = RegulatoryReportResources.MaxLoadCapacityTimeSeries,
            Source = new ManualScalarDataSource(),
        };
        
        EventTimeSeriesReference = new ScalarTimeSeriesReference(true);
    }

    /// <summary>
    /// Object-level validation checks only the ten computed volume references. The capacity and
    /// event references are not checked here.
    /// </summary>
    protected override void OnValidate(IObjectValidationContext context)
    {
        base.OnValidate(context);
        
        context.CheckEntityReferenceIsNotNull(this,
            UpstreamDryWeatherOverflowVolumeTimeSeriesReference,
            UpstreamWetWeatherOverflowVolumeTimeSeriesReference,
            OutflowDryWeatherOverflowVolumeTimeSeriesReference,
            OutflowWetWeatherOverflowVolumeTimeSeriesReference,
            InflowDryWeatherOverflowVolumeTimeSeriesReference,
            InflowWetWeatherOverflowVolumeTimeSeriesReference,
            ByPassDryWeatherOverflowVolumeTimeSeriesReference,
            ByPassWetWeatherOverflowVolumeTimeSeriesReference,
            ExternalInflowDryWeatherOverflowVolumeTimeSeriesReference,
            ExternalInflowWetWeatherOverflowVolumeTimeSeriesReference);
    }
    
    /// <summary>
    /// Configuration-level validation rebuilds the source lists from the entity store. This
    /// requires the cached plant or Parent to be a WasteWaterTreatmentPlant; otherwise the
    /// null-forgiving dereference inside the extraction throws.
    /// </summary>
    protected override void OnValidate(IConfigurationVersionObjectValidationContext context)
    {
        base.OnValidate(context);
        
        ExtractInputOuputsFromConfiguration(context.EntityStore);

        // Only mapped flowmeters are counted. For example, a plant with two inflow meters, neither
        // of which has a regulatory mapping, gives an inflow count of 0 and raises the warning.
        // This is a warning, not an error, so the configuration is still accepted.
        if (inflows.Count == 0 || outflows.Count == 0)
        {
            context.AddWarning(RegulatoryReportResources.InflowAndOutflowShouldBeDefined);
        }
    }
    
    /// <summary>
    /// Resolves the owning plant, fills the source lists, then registers each summed series with
    /// its source series. The order matters: the registrations enumerate the lists, which are null
    /// before extraction.
    /// </summary>
    protected override void OnInitializeDependencies(
        IReadOnlyCollection<EntityBase> entities,
        ITimeSeriesDependencies dependencies)
    {
        base.OnInitializeDependencies(entities, dependencies);

        var wwtpMapping = GetMapping(entities);
        // The mapping is required here. Without a plant there is nothing to sum, so initialization
        // stops with NotSupportedException instead of continuing with empty inputs.
        if (wwtpMapping == null)
        {
            throw new NotSupportedException($"No waste water treatment plant was found for entity \"{Name}\" and tag \"RegulatoryReports\"");
        }
        
        // The 'as' cast yields null when the owner is not a WasteWaterTreatmentPlant. In that case
        // extraction falls back to Parent.
        wasteWaterTreatmentPlant = wwtpMapping.OwnerEntity as WasteWaterTreatmentPlant;

        // Must run before the registrations below, since each one projects one of the lists this
        // call fills.
        ExtractInputOuputsFromConfiguration(entities);

        // ToArray takes a snapshot of the source series at registration time. Rebuilding the lists
        // later changes what the compute methods sum, but not the dependencies registered here.
        dependencies.RegisterNonNullTimeSeriesOrDisable(UpstreamDryWeatherOverflowVolumeTimeSeries, upstreams
            .Select(static e => e.DryWeatherOverflowVolumeTimeSeries)
            .ToArray());
        
        dependencies.RegisterNonNullTimeSeriesOrDisable(UpstreamWetWeatherOverflowVolumeTimeSeries, upstreams
            .Select(static e => e.WetWeatherOverflowVolumeTimeSeries)
            .ToArray());
        
        dependencies.RegisterNonNullTimeSeriesOrDisable(OutflowDryWeatherOverflowVolumeTimeSeries, outflows
            .Select(static e => e.DryWeatherVolumeTimeSeries)
            .ToArray());
        
        dependencies.RegisterNonNullTimeSeriesOrDisable(OutflowWetWeatherOverflowVolumeTimeSeries, outflows
            .Select(static e => e.WetWeatherVolumeTimeSeries)
            .ToArray());
        
        dependencies.RegisterNonNullTimeSeriesOrDisable(InflowDryWeatherOverflowVolumeTimeSeries, inflows
            .Select(static e => e.DryWeatherVolumeTimeSeries)
            .ToArray());
        
        dependencies.RegisterNonNullTimeSeriesOrDisable(InflowWetWeatherOverflowVolumeTimeSeries, inflows
            .Select(static e => e.WetWeatherVolumeTimeSeries)
            .ToArray());
        
        dependencies.RegisterNonNullTimeSeriesOrDisable(ByPassDryWeatherOverflowVolumeTimeSeries, byPasses
            .Select(static e => e.DryWeatherVolumeTimeSeries)
            .ToArray());
        
        dependencies.RegisterNonNullTimeSeriesOrDisable(ByPassWetWeatherOverflowVolumeTimeSeries, byPasses
            .Select(static e => e.WetWeatherVolumeTimeSeries)
            .ToArray());
        
        dependencies.RegisterNonNullTimeSeriesOrDisable(ExternalInflowDryWeatherOverflowVolumeTimeSeries, externalInflows
            .Select(static e => e.DryWeatherVolumeTimeSeries)
            .ToArray());
        
        dependencies.RegisterNonNullTimeSeriesOrDisable(ExternalInflowWetWeatherOverflowVolumeTimeSeries, externalInflows
            .Select(static e => e.WetWeatherVolumeTimeSeries)
            .ToArray());
    }

    /// <summary>
    /// Turns the plant's overflows and flowmeters into their regulatory counterparts by looking up
    /// mappings that carry the regulatory tag and are owned by each element. Elements without a
    /// mapping are skipped silently, and the result keeps the plant's order.
    /// </summary>
    private void ExtractInputOuputsFromConfiguration(IReadOnlyCollection<IEntityBase> entities)
    {
        var upstreamRegulatoryOverflows = new List<RegulatoryOverflow>();
        
        // Falls back to Parent only when nothing is cached. After dependency initialization has
        // stored the mapped plant, later calls reuse that plant.
        if (wasteWaterTreatmentPlant == null)
        {
            wasteWaterTreatmentPlant = Parent as WasteWaterTreatmentPlant;
        }

        // The same search as InitializeFlowmetersDependencies, but over upstream overflows.
        // SingleOrDefault throws InvalidOperationException if two tagged mappings share one owner.
        foreach (var overflow in wasteWaterTreatmentPlant!.UpStreamOverflows)
        {
            var upstreamMapping = entities
                .OfType<AttachedEntityMapping<RegulatoryOverflow>>()
                .SingleOrDefault(e => e.Tag == RegulatorEntityExtension.RegulatoryTag && e.OwnerEntity == overflow);

            if (upstreamMapping != null)
            {
                upstreamRegulatoryOverflows.Add(upstreamMapping.Entity);
            }
        }

        // Assigned only after the loop completes, so an exception during lookup leaves the
        // previous list in place.
        upstreams = upstreamRegulatoryOverflows;

        // ToList materializes each result, so the compute methods enumerate a fixed list rather
        // than repeating the lookup every time.
        inflows = InitializeFlowmetersDependencies(entities, wasteWaterTreatmentPlant.Inflows).ToList();

        outflows = InitializeFlowmetersDependencies(entities, wasteWaterTreatmentPlant.Outflows).ToList();

        byPasses = InitializeFlowmetersDependencies(entities, wasteWaterTreatmentPlant.ByPasses).ToList();

        externalInflows = InitializeFlowmetersDependencies(entities, wasteWaterTreatmentPlant.ExternalInflows).ToList();
    }

    /// <summary>
    /// For each flowmeter, keeps the entity of the single tagged mapping it owns. Flowmeters with
    /// no mapping are dropped, so the output can be shorter than the input, and it is empty when
    /// the input is empty. More than one mapping for the same flowmeter throws.
    /// </summary>
    private IEnumerable<RegulatoryFlowmeter> InitializeFlowmetersDependencies(
        IReadOnlyCollection<IEntityBase> allEntities,
        IEnumerable<FlowMeter> flowmeters)
    {
        var regulatoryFlowmeters = new List<RegulatoryFlowmeter>();
        foreach (var flowmeter in flowmeters)
        {
            var flowMetermapping = allEntities
                .OfType<AttachedEntityMapping<RegulatoryFlowmeter>>()
                .SingleOrDefault(e => e.Tag == RegulatorEntityExtension.RegulatoryTag && e.OwnerEntity == flowmeter);
            if (flowMetermapping != null)
            {
                regulatoryFlowmeters.Add(flowMetermapping.Entity);
            }
        }

        return regulatoryFlowmeters;
    }

    /// <summary>
    /// Each of the ten compute methods below passes ComputeWeatherVolume the matching dry or wet
    /// series of one source list; the context parameter is unused. The projection is lazy, so it
    /// reads the list as it stands at compute time.
    /// </summary>
    private DataSample<double> ComputeInflowDryWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IInstantComputeContext context)
    {
        return ComputeWeatherVolume(dataSamples, time, inflows.Select(inflow => inflow.DryWeatherVolumeTimeSeries));
    }
    
    private DataSample<double> ComputeInflowWetWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IInstantComputeContext context)
    {
        return ComputeWeatherVolume(dataSamples, time, inflows.Select(inflow => inflow.WetWeatherVolumeTimeSeries));
    }
    
    private DataSample<double> ComputeOutflowDryWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IInstantComputeContext context)
    {
        return ComputeWeatherVolume(dataSamples, time, outflows.Select(outflow => outflow.DryWeatherVolumeTimeSeries));
    }

    private DataSample<double> ComputeOutflowWetWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IInstantComputeContext context)
    {
        return ComputeWeatherVolume(dataSamples, time, outflows.Select(outflow => outflow.WetWeatherVolumeTimeSeries));
    }
    
    private DataSample<double> ComputeByPassDryWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IInstantComputeContext context)
    {
        return ComputeWeatherVolume(dataSamples, time, byPasses.Select(byPasse => byPasse.DryWeatherVolumeTimeSeries));
    }
    
    private DataSample<double> ComputeByPassWetWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IInstantComputeContext context)
    {
        return ComputeWeatherVolume(dataSamples, time, byPasses.Select(byPasse => byPasse.WetWeatherVolumeTimeSeries));
    }
    
    private DataSample<double> ComputeExternalInflowDryWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IInstantComputeContext context)
    {
        return ComputeWeatherVolume(dataSamples, time, externalInflows.Select(externalInflow => externalInflow.DryWeatherVolumeTimeSeries));
    }
    
    private DataSample<double> ComputeExternalInflowWetWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IInstantComputeContext context)
    {
        return ComputeWeatherVolume(dataSamples, time, externalInflows.Select(externalInflow => externalInflow.WetWeatherVolumeTimeSeries));
    }
    
    private DataSample<double> ComputeUpstreamDryWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IInstantComputeContext context)
    {
        // Upstream sources are overflow entities, so this reads their overflow volume series
        // rather than flowmeter volume series.
        return ComputeWeatherVolume(dataSamples, time, upstreams.Select(upstream => upstream.DryWeatherOverflowVolumeTimeSeries));
    }
    
    private DataSample<double> ComputeUpstreamWetWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IInstantComputeContext context)
    {
        return ComputeWeatherVolume(dataSamples, time, upstreams.Select(upstream => upstream.WetWeatherOverflowVolumeTimeSeries));
    }
    
    /// <summary>
    /// Sums, at one timestamp, the non-missing samples of the given series. For example, three
    /// inflows whose samples are 120, missing and 30 give 150, built from the two present samples.
    /// When no sample is present, including when the list of series is empty, the result is a
    /// missing sample instead of zero.
    /// </summary>
    private DataSample<double> ComputeWeatherVolume(
        TimeSeriesInputsDataSamples dataSamples,
        DateTime time,
        IEnumerable<ScalarTimeSeries> weatherVolumeTimeSeries)
    {
        // GetNonMissingOrNull gives null for a series without a usable sample at this time.
        // SelectNonNull drops those nulls, so missing inputs count as absent rather than as zero.
        var dryWeatherVolumeDataSamples = weatherVolumeTimeSeries
            .Select(ts => dataSamples.GetNonMissingOrNull(ts, time))
            .SelectNonNull()
            .ToList();

        if (dryWeatherVolumeDataSamples == null || dryWeatherVolumeDataSamples.Count == 0)
        {
            return InfluxDataSampleHelper.CreateMissing<double>(time);
        }

        var value = dryWeatherVolumeDataSamples.Sum(sample => sample.Value);
        // Validity and quality are derived only from the samples that were summed. In the example
        // above, the missing inflow does not affect either.
        return InfluxDataSampleHelper.CreateRaw(time, value, ComputeMethodHelper.GetMergedValidity(dryWeatherVolumeDataSamples), ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(dryWeatherVolumeDataSamples));
    }
    
    /// <summary>
    /// Looks up a regulatory-tagged flowmeter mapping attached to this entity's Id. It throws
    /// NotImplementedException when none exists, and SingleOrDefault throws if several match.
    /// </summary>
    private AttachedEntityMapping<RegulatoryFlowmeter> GetRegulatoryMapping(IEnumerable<EntityBase> entities)
    {
        var mapping = entities
            .OfType<AttachedEntityMapping<RegulatoryFlowmeter>>()
            .SingleOrDefault(mapping => mapping.AttachedEntityId == Id && mapping.Tag == RegulatorEntityExtension.RegulatoryTag);
        if (mapping == null)
        {
            throw new NotImplementedException("The entity associated with " + Name + " is not an overflow");
        }

        return mapping;
    }

    /// <summary>
    /// Returns null when no tagged mapping is attached to this Id, so the caller can raise its own
    /// error. SingleOrDefault throws InvalidOperationException when more than one mapping matches.
    /// </summary>
    private AttachedEntityMapping GetMapping(IEnumerable<IEntityBase> entities)
    {
        return entities
            .OfType<AttachedEntityMapping<RegulatoryWasteWaterTreatmentPlant>>()
            .SingleOrDefault(mapping =>
                mapping.Tag == RegulatorEntityExtension.RegulatoryTag
                && mapping.AttachedEntityId == Id);
    }
    
}
