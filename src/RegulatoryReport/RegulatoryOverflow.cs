/*
 * Derives daily regulatory figures for one sewer overflow: total overflow volume, overflow
 * duration in seconds and a 0/1 overflow-day flag, each also split into a dry-weather and a
 * wet-weather series. The entity finds its overflow through an AttachedEntityMapping carrying the
 * regulatory tag. Its weather series is either set directly or taken from a collection sewage
 * system or sewage system whose overflows include that overflow. OnInitializeDependencies stores
 * the overflow and the weather series in fields that the compute and configuration methods read;
 * when either is missing it disables all nine output series. Each split series keeps the base
 * value on days whose weather matches and writes 0 on the others.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Aop;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Core;
using FendaVia.Em2s.Runtime.Abstractions;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.Abstractions;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.RegulatoryReport.Entities;
using FendaVia.Influx.TimeSeries;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Monitoring.RegulatoryReport
{
    [DataContract(Namespace = "http://schemas.contoso.example/influx/1.0.0/monitoring")]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.RegulatoryOverflow))]
    public class RegulatoryOverflow : InfluxEntity, IWeatherInformationHolder
    {
        /// <summary>
        /// Receives the error written when OnInitializeDependencies cannot resolve both the
        /// overflow and a weather series.
        /// </summary>
        private static readonly TraceSource TraceSource = Consts.CreateTraceSource();
        /// <summary>
        /// Weather series resolved by OnInitializeDependencies. The six split compute methods and
        /// their configuration initializers read it, so it is null until that call has run.
        /// </summary>
        private ScalarTimeSeries weatherContextForCompute;

        /// <summary>
        /// Overflow whose state and flow series feed the computations. It is set by the internal
        /// constructor and replaced in OnInitializeDependencies by the mapping's owner, which is
        /// null when that owner is not a SewerOverflowBase.
        /// </summary>
        private SewerOverflowBase overflow;

        /// <summary>
        /// Builds every reference wrapper and every computed series up front. The weather context,
        /// event and total volume references get no series here; OnSaveInfluxEntity creates the
        /// total volume one when it is still null. Each computed series pairs a compute delegate on
        /// this instance with the initializer that sets its daily period and input window.
        /// </summary>
        public RegulatoryOverflow()
        {
            IntegrationContinuityThreshold = TimeSpan.FromHours(1);
            WeatherContextTimeSeriesReference = new ScalarTimeSeriesReference(true);
            EventTimeSeriesReference = new ScalarTimeSeriesReference(true);
            OverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
            DryWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
            WetWeatherOverflowVolumeTimeSeriesReference = new ScalarTimeSeriesReference(true);
            // Both volume splits share one initializer, which puts the total volume and weather
            // series into their input window.
            DryWeatherOverflowVolumeTimeSeries =
                new ScalarTimeSeries(
                    new CodedPeriodicComputeMethod<double>(this.ComputeDryWeatherVolume),
                    InitializeVolumeConfigurationWithWeatherDependencies);
            WetWeatherOverflowVolumeTimeSeries =
                new ScalarTimeSeries(
                    new CodedPeriodicComputeMethod<double>(this.ComputeWetWeatherVolume),
                    InitializeVolumeConfigurationWithWeatherDependencies);
            OverflowDurationTimeSeriesReference = new ScalarTimeSeriesReference(true);
            OverflowDurationTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(this.ComputeDuration), InitializeOverflowDurationConfigurationDependencies);
            DryWeatherOverflowDurationTimeSeriesReference = new ScalarTimeSeriesReference(true);
            WetWeatherOverflowDurationTimeSeriesReference = new ScalarTimeSeriesReference(true);
            DryWeatherOverflowDurationTimeSeries = new ScalarTimeSeries(
                new CodedPeriodicComputeMethod<double>(this.ComputeDryWeatherOverflowDuration),
                InitializeOverflowDurationWithWeatherConfigurationDependencies);
            WetWeatherOverflowDurationTimeSeries = new ScalarTimeSeries(
                new CodedPeriodicComputeMethod<double>(this.ComputeWetWeatherOverflowDuration),
                InitializeOverflowDurationWithWeatherConfigurationDependencies);
            IsOverflowDayTimeSeriesReference = new ScalarTimeSeriesReference(true);
            IsOverflowDayTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(this.ComputeIsOverflowDay), InitializeIsOverflowDayConfigurationDependencies);

            IsDryWeatherOverflowDayTimeSeriesReference = new ScalarTimeSeriesReference(true);
            IsWetWeatherOverflowDayTimeSeriesReference = new ScalarTimeSeriesReference(true);
            IsDryWeatherOverflowDayTimeSeries = new ScalarTimeSeries(
                new CodedPeriodicComputeMethod<double>(this.ComputeIsDryWeatherOverflow),
                InitializeIsOverflowDayWithWeatherConfigurationDependencies);
            IsWetWeatherOverflowDayTimeSeries = new ScalarTimeSeries(
                new CodedPeriodicComputeMethod<double>(
                    this.ComputeIsWetWeatherOverflow),
                InitializeIsOverflowDayWithWeatherConfigurationDependencies);
        }

        /// <summary>
        /// Presets the overflow that the compute and configuration methods read;
        /// OnInitializeDependencies still overwrites it from the mapping.
        /// </summary>
        internal RegulatoryOverflow(SewerOverflowBase overflow)
            : this()
        {
            this.overflow = overflow;
        }

        /// <summary>
        /// Passed as the continuity threshold of the daily flow integration built in
        /// OnSaveInfluxEntity; the constructor defaults it to one hour.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.IntegrationContinuityThreshold))]
        [PositiveTimeSpan(AllowZero = false)]
        public TimeSpan IntegrationContinuityThreshold
        {
            get;
            set;
        }

        /// <summary>
        /// Optional explicit weather series, stored under the public property's name. When it is
        /// set, FindWeatherContextTimeSeries returns it before searching any sewage system.
        /// </summary>
        [DataMember(Name = nameof(WeatherContextTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.WeatherContextTimeSeries))]
        private ScalarTimeSeriesReference WeatherContextTimeSeriesReference { get; set; }

        /// <summary>
        /// Reads and writes go through the reference wrapper; every public series property below
        /// works the same way.
        /// </summary>
        public ScalarTimeSeries WeatherContextTimeSeries
        {
            get => this.WeatherContextTimeSeriesReference.Instance;
            set => this.WeatherContextTimeSeriesReference.Instance = value;
        }

        /// <summary>
        /// Not among the references OnValidate requires, so it may stay empty.
        /// </summary>
        [DataMember(Name = nameof(EventTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.EventTimeSeries))]
        private ScalarTimeSeriesReference EventTimeSeriesReference { get; set; }

        public ScalarTimeSeries EventTimeSeries
        {
            get => this.EventTimeSeriesReference.Instance;
            set => this.EventTimeSeriesReference.Instance = value;
        }

        /// <summary>
        /// Total overflow volume per day and the base of both volume splits. Unless a compute
        /// method is already configured, OnSaveInfluxEntity makes it the daily integral of the
        /// parent's flow.
        /// </summary>
        [DataMember(Name = nameof(OverflowVolumeTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.OverflowVolumeTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.SewageVolume)]
        private ScalarTimeSeriesReference OverflowVolumeTimeSeriesReference { get; set; }

        public ScalarTimeSeries OverflowVolumeTimeSeries
        {
            get => this.OverflowVolumeTimeSeriesReference.Instance;
            set => this.OverflowVolumeTimeSeriesReference.Instance = value;
        }

        /// <summary>
        /// Equals the daily total volume on dry days and 0 on wet days, through
        /// ProcessSampleFromWeatherContext.
        /// </summary>
        [DataMember(Name = nameof(DryWeatherOverflowVolumeTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DryWeatherOverflowVolumeTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.SewageVolume)]
        private ScalarTimeSeriesReference DryWeatherOverflowVolumeTimeSeriesReference { get; set; }

        public ScalarTimeSeries DryWeatherOverflowVolumeTimeSeries
        {
            get => this.DryWeatherOverflowVolumeTimeSeriesReference.Instance;
            set => this.DryWeatherOverflowVolumeTimeSeriesReference.Instance = value;
        }

        /// <summary>
        /// Equals the daily total volume on wet days and 0 on dry days.
        /// </summary>
        [DataMember(Name = nameof(WetWeatherOverflowVolumeTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.WetWeatherOverflowVolumeTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.SewageVolume)]
        private ScalarTimeSeriesReference WetWeatherOverflowVolumeTimeSeriesReference { get; set; }

        public ScalarTimeSeries WetWeatherOverflowVolumeTimeSeries
        {
            get => this.WetWeatherOverflowVolumeTimeSeriesReference.Instance;
            set => this.WetWeatherOverflowVolumeTimeSeriesReference.Instance = value;
        }

        /// <summary>
        /// Seconds of overflow per day, computed by ComputeDuration from the overflow state series;
        /// it is the base of both duration splits.
        /// </summary>
        [DataMember(Name = nameof(OverflowDurationTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.OverflowDurationTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.Time)]
        private ScalarTimeSeriesReference OverflowDurationTimeSeriesReference { get; set; }

        public ScalarTimeSeries OverflowDurationTimeSeries
        {
            get => this.OverflowDurationTimeSeriesReference.Instance;
            set => this.OverflowDurationTimeSeriesReference.Instance = value;
        }

        [DataMember(Name = nameof(DryWeatherOverflowDurationTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DryWeatherOverflowDurationTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.Time)]
        private ScalarTimeSeriesReference DryWeatherOverflowDurationTimeSeriesReference { get; set; }

        public ScalarTimeSeries DryWeatherOverflowDurationTimeSeries
        {
            get => this.DryWeatherOverflowDurationTimeSeriesReference.Instance;
            set => this.DryWeatherOverflowDurationTimeSeriesReference.Instance = value;
        }

        [DataMember(Name = nameof(WetWeatherOverflowDurationTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.WetWeatherOverflowDurationTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.Time)]
        private ScalarTimeSeriesReference WetWeatherOverflowDurationTimeSeriesReference { get; set; }

        public ScalarTimeSeries WetWeatherOverflowDurationTimeSeries
        {
            get => this.WetWeatherOverflowDurationTimeSeriesReference.Instance;
            set => this.WetWeatherOverflowDurationTimeSeriesReference.Instance = value;
        }

        /// <summary>
        /// Daily 0/1 flag from ComputeIsOverflowDay; it is the base of both flag splits.
        /// </summary>
        [DataMember(Name = nameof(IsOverflowDayTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.IsOverflowDayTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.Boolean)]
        private ScalarTimeSeriesReference IsOverflowDayTimeSeriesReference { get; set; }

        public ScalarTimeSeries IsOverflowDayTimeSeries
        {
            get => this.IsOverflowDayTimeSeriesReference.Instance;
            set => this.IsOverflowDayTimeSeriesReference.Instance = value;
        }

        [DataMember(Name = nameof(IsDryWeatherOverflowDayTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.IsDryWeatherOverflowDayTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.Boolean)]
        private ScalarTimeSeriesReference IsDryWeatherOverflowDayTimeSeriesReference { get; set; }

        public ScalarTimeSeries IsDryWeatherOverflowDayTimeSeries
        {
            get => this.IsDryWeatherOverflowDayTimeSeriesReference.Instance;
            set => this.IsDryWeatherOverflowDayTimeSeriesReference.Instance = value;
        }

        [DataMember(Name = nameof(IsWetWeatherOverflowDayTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.IsWetWeatherOverflowDayTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.Boolean)]
        private ScalarTimeSeriesReference IsWetWeatherOverflowDayTimeSeriesReference { get; set; }

        public ScalarTimeSeries IsWetWeatherOverflowDayTimeSeries
        {
            get => this.IsWetWeatherOverflowDayTimeSeriesReference.Instance;
            set => this.IsWetWeatherOverflowDayTimeSeriesReference.Instance = value;
        }

        /// <summary>
        /// Requires all nine output references. The weather context and event references are left
        /// out, so either may be empty.
        /// </summary>
        protected override void OnValidate(IObjectValidationContext context)
        {
            base.OnValidate(context);
            context.CheckEntityReferenceIsNotNull(
                this,
                this.OverflowVolumeTimeSeriesReference,
                this.DryWeatherOverflowVolumeTimeSeriesReference,
                this.WetWeatherOverflowVolumeTimeSeriesReference,
                this.OverflowDurationTimeSeriesReference,
                this.DryWeatherOverflowDurationTimeSeriesReference,
                this.WetWeatherOverflowDurationTimeSeriesReference,
                this.IsOverflowDayTimeSeriesReference,
                this.IsDryWeatherOverflowDayTimeSeriesReference,
                this.IsWetWeatherOverflowDayTimeSeriesReference);
        }

        /// <summary>
        /// The parent must be an overflow. The total volume defaults to the daily integral of the
        /// parent's flow series, unless a compute method is already configured.
        /// </summary>
        protected override void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
        {
            base.OnSaveInfluxEntity(context);
            // A missing total volume series is created here, so a default compute method can be
            // attached below.
            if (this.OverflowVolumeTimeSeries == null)
            {
                this.OverflowVolumeTimeSeries = new ScalarTimeSeries();
            }

            // Only a SewerOverflowBase parent is accepted. Any other parent, including a null
            // result, ends the save with NotSupportedException.
            var ownerEntity = context.Repository.GetParent<EntityBase>(this);
            var parentOverflow = ownerEntity as SewerOverflowBase;
            if (parentOverflow != null)
            {
                // Keeps any compute method already configured. Otherwise the day's volume is the
                // integral of the parent's flow series over a one-day period, with
                // IntegrationContinuityThreshold as the continuity threshold.
                this.OverflowVolumeTimeSeries.AssignComputeMethodIfNotConfigured(
                    () => new PeriodicAggregation
                    {
                        InputTimeSeries = parentOverflow.FlowTimeSeries,
                        ContinuityThreshold = this.IntegrationContinuityThreshold,
                        ComputePeriod = TimeSpan.FromDays(1),
                        AggregationFunction = PeriodicAggregationFunction.Integration,
                        DataOffset = 0,
                        DataScale = 1
                    });
            }
            else
            {
                throw new NotSupportedException("Parent of \"" + this.Name + "\" should be an Overflow");
            }
        }

        /// <summary>
        /// Configuration-level check. It reports a missing regulatory mapping and stops there;
        /// otherwise it reports when no weather series can be resolved for the mapped owner.
        /// </summary>
        protected override void OnValidate(IConfigurationVersionObjectValidationContext context)
        {
            base.OnValidate(context);

            var mapping = this.GetMapping(context.EntityStore);
            if (mapping == null)
            {
                context.AddError(RegulatoryReportResources.MissingOverflow.FormatCurrentUICulture(this.Name));
                return;
            }

            // An owner that is not an overflow casts to null, so in that case only an explicitly
            // set weather series satisfies the check.
            var owner = mapping.OwnerEntity as SewerOverflowBase;
            var weatherContext = this.FindWeatherContextTimeSeries(context.EntityStore, owner);
            if (weatherContext == null)
            {
                context.AddError(RegulatoryReportResources.UnableToFindWeatherContextTimeSeries);
            }
        }

        /// <summary>
        /// Resolves the overflow and the weather series into fields, then registers each output
        /// against the series it reads. The total volume, duration and flag depend on the
        /// overflow's own series, and each dry or wet split depends on its base series plus the
        /// weather series.
        /// </summary>
        protected override void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesDependencies dependencies)
        {
            base.OnInitializeDependencies(entities, dependencies);
            var mapping = this.GetMapping(entities);
            // Unlike OnValidate, a missing mapping here is fatal and throws; GetMapping also
            // throws when more than one mapping matches.
            if (mapping == null)
            {
                throw new NotSupportedException($"No overflow was found for entity \"{Name}\" and tag \"{RegulatorEntityExtension.RegulatoryTag}\"");
            }

            this.overflow = mapping.OwnerEntity as SewerOverflowBase;
            // The initializers of the six split series put this field into their input windows, so
            // they see null unless this line has run.
            this.weatherContextForCompute = this.FindWeatherContextTimeSeries(entities, this.overflow);
            if (overflow != null && this.weatherContextForCompute != null)
            {
                dependencies.Register(this.OverflowVolumeTimeSeries, new TimeSeriesBase[] { overflow.OverflowTimeSeries, overflow.FlowTimeSeries });
                dependencies.Register(
                    this.DryWeatherOverflowVolumeTimeSeries,
                    new TimeSeriesBase[] { this.OverflowVolumeTimeSeries, this.weatherContextForCompute });
                dependencies.Register(
                    this.WetWeatherOverflowVolumeTimeSeries,
                    new TimeSeriesBase[] { this.OverflowVolumeTimeSeries, this.weatherContextForCompute });
                dependencies.Register(this.OverflowDurationTimeSeries, new TimeSeriesBase[] { overflow.OverflowTimeSeries });
                dependencies.Register(this.DryWeatherOverflowDurationTimeSeries, new TimeSeriesBase[] { this.OverflowDurationTimeSeries, this.weatherContextForCompute });
                dependencies.Register(this.WetWeatherOverflowDurationTimeSeries, new TimeSeriesBase[] { this.OverflowDurationTimeSeries, this.weatherContextForCompute });
                dependencies.Register(this.IsOverflowDayTimeSeries, new TimeSeriesBase[] { overflow.OverflowTimeSeries });
                dependencies.Register(this.IsDryWeatherOverflowDayTimeSeries, new TimeSeriesBase[] { this.IsOverflowDayTimeSeries, this.weatherContextForCompute });
                dependencies.Register(this.IsWetWeatherOverflowDayTimeSeries, new TimeSeriesBase[] { this.IsOverflowDayTimeSeries, this.weatherContextForCompute });
            }
            else
            {
                // Without an owning overflow or a weather series, all nine outputs are disabled
                // and only a trace error is left.
                TraceSource.TraceError($@"The entity linked to {Name} - {Id} is not valid");
                this.OverflowVolumeTimeSeries.IsDisabled = true;
                this.DryWeatherOverflowVolumeTimeSeries.IsDisabled = true;
                this.WetWeatherOverflowVolumeTimeSeries.IsDisabled = true;
                this.OverflowDurationTimeSeries.IsDisabled = true;
                this.DryWeatherOverflowDurationTimeSeries.IsDisabled = true;
                this.WetWeatherOverflowDurationTimeSeries.IsDisabled = true;
                this.IsOverflowDayTimeSeries.IsDisabled = true;
                this.IsDryWeatherOverflowDayTimeSeries.IsDisabled = true;
                this.IsWetWeatherOverflowDayTimeSeries.IsDisabled = true;
            }
        }

        /// <summary>
        /// Lookup order: the explicit WeatherContextTimeSeries, then regulatory properties of a
        /// collection sewage system that lists the owner, then a sewage system that lists it; the
        /// first match wins. Returns null when nothing matches, or when no explicit series is set
        /// and the owner is null.
        /// </summary>
        private ScalarTimeSeries FindWeatherContextTimeSeries(IReadOnlyCollection<IEntityBase> entities, SewerOverflowBase owner)
        {
            if (this.WeatherContextTimeSeries != null)
            {
                return this.WeatherContextTimeSeries;
            }

            if (owner == null)
            {
                return null;
            }

            var weatherSeries = FindWeatherTimeSeriesFromCollectionSewageSystem(entities, owner);
           
            return weatherSeries ?? FindWeatherSeriesFromSewageSystem(entities, owner);
        }

        /// <summary>
        /// Returns the weather series of the first SewageSystem, in collection order, that has one
        /// and whose overflows include the owner. Candidates are the treatment plant's upstream
        /// overflows, when it has any, plus the system's own overflows resolved against the entity
        /// collection.
        /// </summary>
        private static ScalarTimeSeries? FindWeatherSeriesFromSewageSystem(IReadOnlyCollection<IEntityBase> entities, SewerOverflowBase owner)
        {
            foreach (var sewageSystem in entities.OfType<SewageSystem>())
            {
                if (sewageSystem.WeatherContextTimeSeries != null)
                {
                    var allOverflows = new List<SewerOverflowBase>();
                    if (sewageSystem.WasteWaterTreatmentPlant?.UpStreamOverflows.Any() == true)
                    {
                        allOverflows.AddRange(sewageSystem.WasteWaterTreatmentPlant.UpStreamOverflows);
                    }

                    allOverflows.AddRange(sewageSystem.Overflows.GetOverflows(entities));
                    // Matching is by Id, not by reference, so a different instance of the same
                    // overflow still matches.
                    var expectedIds = allOverflows.SelectNonNull(e => e?.Id);
                    if (expectedIds.Contains(owner.Id))
                    {
                        return sewageSystem.WeatherContextTimeSeries;
                    }
                }
            }

            return null;
        }

        
        /// <summary>
        /// Same search as FindWeatherSeriesFromSewageSystem, but over the
        /// CollectionSewageSystemRegulatoryProperties attached to each CollectionSewageSystem,
        /// keeping only those that have a weather series. FindWeatherContextTimeSeries tries this
        /// search first.
        /// </summary>
        private static ScalarTimeSeries? FindWeatherTimeSeriesFromCollectionSewageSystem(IReadOnlyCollection<IEntityBase> entities, SewerOverflowBase owner)
        {
            foreach (var collectionSewageSystem in entities.OfType<CollectionSewageSystem>()
                       .ToList()
                       .SelectNonNull(s => s.GetAttachedProperty<CollectionSewageSystemRegulatoryProperties>())
                       .Where(collectionSewageSystem => collectionSewageSystem.WeatherContextTimeSeries != null)
                       .ToArray())
            {
                var allOverflows = new List<SewerOverflowBase>();
                if (collectionSewageSystem.WasteWaterTreatmentPlant?.UpStreamOverflows.Any() == true)
                {
                    allOverflows.AddRange(collectionSewageSystem.WasteWaterTreatmentPlant.UpStreamOverflows);
                }

                allOverflows.AddRange(collectionSewageSystem.Overflows.GetOverflows(entities));
                var expectedIds = allOverflows.SelectNonNull(e => e?.Id);
                if (expectedIds.Contains(owner.Id))
                {
                    return collectionSewageSystem.WeatherContextTimeSeries;
                }
            }

            return null;
        }

        /// <summary>
        /// Sums, in seconds, the time the state series spends at 1 during the day starting at time.
        /// A sample at 1 counts until the next sample, starting no earlier than the day start, and
        /// a last sample at 1 counts until the day end. Example: 1 at 22:00 the day before, 0 at
        /// 02:00 and 1 at 10:00 give 7200 plus 50400, so 57600.
        /// </summary>
        private static double GetOverflowDuration(IEnumerable<DataSample<double>> overflowSamples, DateTime time)
        {
            // An empty input gives 0 rather than a missing value; ComputeDuration already returns
            // missing before it reaches this call.
            if (!overflowSamples.Any())
            {
                return 0D;
            }

            double totalOverflowDurationInAPeriod = 0;

            var previousSample = overflowSamples.First();

            foreach (var periodSample in overflowSamples.Skip(1))
            {
                // Only a preceding 1 opens an interval; any other value adds nothing.
                if (previousSample == null || previousSample.Value != 1.0)
                {
                    previousSample = periodSample;
                    continue;
                }

                totalOverflowDurationInAPeriod += ComputeOverflowDuration(time, previousSample.Time, periodSample.Time);
                previousSample = periodSample;
            }

            if (previousSample == null || previousSample.Value != 1.0)
            {
                return totalOverflowDurationInAPeriod;
            }

            // A last sample at 1 means the overflow was still running, so it counts up to the end
            // of the day.
            totalOverflowDurationInAPeriod += ComputeOverflowDuration(time, previousSample.Time, time.AddDays(1));

            return totalOverflowDurationInAPeriod;
        }

        /// <summary>
        /// Moves the interval start forward to maxTime, the day start, so time before the day is
        /// not counted; an interval ending at or before that start gives 0. Example: day start
        /// 00:00, previous 1 at 23:00, next sample at 01:00 gives 3600.
        /// </summary>
        private static double ComputeOverflowDuration(DateTime maxTime, DateTime previousTime, DateTime currentTime)
        {
            var from = previousTime < maxTime ? maxTime : previousTime;
            var duration = currentTime - from;
            return duration <= TimeSpan.Zero ? 0 : duration.TotalSeconds;
        }

        /// <summary>
        /// Decides the day's flag when a state sample exists before the day start. A prior 1 keeps
        /// the flag at 1 unless it was reset to 0 exactly at the day start with no later 1 that
        /// day. A prior 0 becomes 1 only when a later sample is 1. Validity and quality are the
        /// prior sample's when nothing decisive follows it; otherwise they are merged from the
        /// samples consulted.
        /// </summary>
        private static DataSample<double> ComputeOverflowStateFromInitialSample(DateTime time, DataSample<double>[] overflowSamples, DataSample<double> initialSample)
        {
            // The flag logic handles only the states 0 and 1, so any other prior value aborts the
            // computation with an exception.
            if (initialSample.Value != 0 && initialSample.Value != 1)
            {
                throw new NotSupportedException("Initial sample can't be anything but 0 or 1");
            }

            var state = false;
            var validity = initialSample.IsValid;
            var quality = initialSample.Quality;
            if (initialSample.Value == 1)
            {
                // With the state already at 1, the first reset to 0 from the day start on decides the flag.
                var nextSampleReset = overflowSamples.FirstOrDefault(e => e.Time >= time && e.Value == 0);
                // No reset from the day start on means the overflow ran through the whole day, so
                // the flag is 1 with the prior sample's validity and quality.
                if (nextSampleReset == null)
                {
                    return InfluxDataSampleHelper.CreateRaw(time, 1, validity, quality);
                }


                // Validity and quality are merged from just the prior sample and the reset that
                // decides the case.
                validity = ComputeMethodHelper.GetMergedValidity(new [] { initialSample, nextSampleReset });
                quality = ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(
                    new[] { initialSample, nextSampleReset });

                // The flag is set when the overflow ran into the day, the reset coming after the day
                // start, or started again later in the day. For example, 1 at 22:00 and a reset at
                // 03:00 the next day gives 1 for that next day.
                if (nextSampleReset.Time > time || overflowSamples.Any(e => e.Time > nextSampleReset.Time && e.Time < time.AddDays(1) && e.Value == 1))
                {
                    state = true;
                }

                return InfluxDataSampleHelper.CreateRaw(time, state ? 1 : 0, validity, quality);
            }

            // A prior 0 with nothing after the day start keeps the day at 0.
            if (!overflowSamples.Any(sample => sample.Time > time))
            {
                return InfluxDataSampleHelper.CreateRaw(time, 0, validity, quality);
            }

            // Here validity and quality are merged over every sample read, including the prior
            // one.
            validity = ComputeMethodHelper.GetMergedValidity(overflowSamples);
            quality = ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(overflowSamples);
            if (overflowSamples.Any(sample => sample.Time > time && sample.Value == 1))
            {
                state = true;
            }

            return InfluxDataSampleHelper.CreateRaw(time, state ? 1 : 0, validity, quality);
        }
        /// <summary>
        /// Dry share of the daily total volume: the volume on dry days and 0 on wet days. The wet
        /// counterpart below passes true instead.
        /// </summary>
        private DataSample<double> ComputeDryWeatherVolume(
           TimeSeriesInputsDataSamples dataSamples,
           DateTime time,
           IPeriodicComputeContext context)
        {
            return ProcessSampleFromWeatherContext(dataSamples, this.OverflowVolumeTimeSeries, time, false);
        }

        private DataSample<double> ComputeWetWeatherVolume(
            TimeSeriesInputsDataSamples dataSamples,
            DateTime time,
            IPeriodicComputeContext context)
        {
            return ProcessSampleFromWeatherContext(dataSamples, this.OverflowVolumeTimeSeries, time, true);
        }

        /// <summary>
        /// Shared by all six split series. When the day's weather, as judged by IsWetWeather,
        /// differs from wetWeather, it returns 0 with the weather samples' validity and quality;
        /// otherwise it copies the base series sample at time. Example: a wet day with a total of
        /// 120 gives 120 in the wet series and 0 in the dry one.
        /// </summary>
        private DataSample<double> ProcessSampleFromWeatherContext(
            TimeSeriesInputsDataSamples dataSamples,
            ScalarTimeSeries series,
            DateTime time,
            bool wetWeather)
        {
            var weatherSamples = dataSamples.GetNonMissingOrNull(this.weatherContextForCompute);
            // Without weather data the day cannot be classified, so both splits are missing rather
            // than 0.
            if (weatherSamples == null || weatherSamples.Length == 0)
            {
                return InfluxDataSampleHelper.CreateMissing(time);
            }

            if (this.IsWetWeather(weatherSamples, time) != wetWeather)
            {
                return InfluxDataSampleHelper.CreateRaw(time, 0, weatherSamples.GetMergedValidity(), weatherSamples.ComputeDefaultDataSampleQualityMethod());
            }

            // A missing base sample on a matching day gives a missing value, while the other split
            // still gets 0.
            var overflowVolumeSampleNotNull = dataSamples.GetNonMissingOrNull(series, time);

            if (overflowVolumeSampleNotNull != null)
            {
                return InfluxDataSampleHelper.CreateRaw(
                    time,
                    overflowVolumeSampleNotNull.Value,
                    overflowVolumeSampleNotNull.IsValid,
                    overflowVolumeSampleNotNull.Quality);
            }

            return InfluxDataSampleHelper.CreateMissing(time);
        }

        /// <summary>
        /// Duration splits pass OverflowDurationTimeSeries, so each day's seconds land wholly in
        /// either the dry or the wet series.
        /// </summary>
        private DataSample<double> ComputeDryWeatherOverflowDuration(
            TimeSeriesInputsDataSamples dataSamples,
            DateTime time,
            IPeriodicComputeContext context)
        {
            return ProcessSampleFromWeatherContext(
                dataSamples,
                OverflowDurationTimeSeries,
                time,
                false);
        }

        private DataSample<double> ComputeWetWeatherOverflowDuration(
            TimeSeriesInputsDataSamples dataSamples,
            DateTime time,
            IPeriodicComputeContext context)
        {
            return ProcessSampleFromWeatherContext(
                dataSamples,
                OverflowDurationTimeSeries,
                time,
                true);
        }
        /// <summary>
        /// Flag splits: a day flagged as overflowing is 1 in the series that matches its weather
        /// and 0 in the other.
        /// </summary>
        private DataSample<double> ComputeIsDryWeatherOverflow(
           TimeSeriesInputsDataSamples dataSamples,
           DateTime time,
           IPeriodicComputeContext context)
        {
            return ProcessSampleFromWeatherContext(
                dataSamples,
                IsOverflowDayTimeSeries,
                time,
                false);
        }

        private DataSample<double> ComputeIsWetWeatherOverflow(
            TimeSeriesInputsDataSamples dataSamples,
            DateTime time,
            IPeriodicComputeContext context)
        {
            return ProcessSampleFromWeatherContext(
                dataSamples,
                IsOverflowDayTimeSeries,
                time,
                true);
        }


        /// <summary>
        /// Daily overflow seconds from the overflow state series. Validity and quality are merged
        /// over all samples read, not only those inside the day.
        /// </summary>
        private DataSample<double> ComputeDuration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context)
        {
            // Relies on overflow having been set by OnInitializeDependencies or by the internal
            // constructor.
            var overflowSamples = dataSamples.GetNonMissingOrNull(this.overflow.OverflowTimeSeries);
            if (overflowSamples == null || overflowSamples.Length == 0)
            {
                return InfluxDataSampleHelper.CreateMissing(time);
            }

            var value = GetOverflowDuration(overflowSamples, time);
            return InfluxDataSampleHelper.CreateRaw(time, value, overflowSamples.GetMergedValidity(), overflowSamples.ComputeDefaultDataSampleQualityMethod());
        }

        /// <summary>
        /// Daily 0/1 flag. When a state sample exists before the day start,
        /// ComputeOverflowStateFromInitialSample decides from that prior state. Otherwise the flag
        /// is 1 if any sample inside the day is 1, 0 if none is, and missing if the day holds no
        /// sample.
        /// </summary>
        private DataSample<double> ComputeIsOverflowDay(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context)
        {
            var startTime = time;
            var endTime = time.AddDays(1);
            var overflowSamples = dataSamples.GetNonMissingOrNull(this.overflow.OverflowTimeSeries);
            if (overflowSamples == null || overflowSamples.Length == 0)
            {
                return InfluxDataSampleHelper.CreateMissing(time);
            }

            // The last sample before the day start gives the state in force when the day begins.
            var lastSampleBeforeStart = overflowSamples.LastOrDefault(e => e.Time < startTime);
            if (lastSampleBeforeStart != null)
            {
                return ComputeOverflowStateFromInitialSample(time, overflowSamples, lastSampleBeforeStart);
            }

            // Without a prior state, only samples in the range from time up to one day later
            // count; samples after the day are ignored.
            var filteredSamples = overflowSamples.Where(e => e.Time >= startTime && e.Time < endTime).ToArray();
            if (filteredSamples.Length == 0)
            {
                return InfluxDataSampleHelper.CreateMissing(time);
            }

            if (filteredSamples.Count(sample => sample.Value == 1) > 0)
            {
                return InfluxDataSampleHelper.CreateRaw(
                    time,
                    1,
                    filteredSamples.GetMergedValidity(),
                    filteredSamples.ComputeDefaultDataSampleQualityMethod());
            }

            if (filteredSamples.Count(sample => sample.Value == 1) == 0)
            {
                return InfluxDataSampleHelper.CreateRaw(
                    time,
                    0,
                    filteredSamples.GetMergedValidity(),
                    filteredSamples.ComputeDefaultDataSampleQualityMethod());
            }

            return InfluxDataSampleHelper.CreateMissing(time);
        }

        /// <summary>
        /// Sets a daily period in local time from the ITimeService. The input window spans one day
        /// from each period start over the total volume and weather series, and also takes the
        /// beginning data sample. IsWetWeather uses a weather sample from before the day start,
        /// when the window holds one, to carry a wet state over.
        /// </summary>
        private void InitializeVolumeConfigurationWithWeatherDependencies(IPeriodicComputeMethodConfiguration configuration)
        {
            configuration
                .SetupPeriod(TimeSpan.FromDays(1))
                .InLocalTime(configuration.ServiceProvider.GetService<ITimeService>());
            // Reads weatherContextForCompute, so it only holds the weather series after
            // OnInitializeDependencies has resolved it.
            var series = new List<ScalarTimeSeries>() { this.OverflowVolumeTimeSeries, this.weatherContextForCompute };
            configuration
                .SetupNonNullInputWindow(series)
                .TakeAfter(TimeSpan.FromDays(1)).IncludeBeginningDataSample();
        }

        /// <summary>
        /// Same daily local-time period, but with a one-day window over the overflow state series
        /// alone. GetOverflowDuration counts a prior sample at 1 from the day start, so the
        /// beginning sample matters here.
        /// </summary>
        private void InitializeOverflowDurationConfigurationDependencies(IPeriodicComputeMethodConfiguration configuration)
        {
            configuration
                .SetupPeriod(TimeSpan.FromDays(1))
                .InLocalTime(configuration.ServiceProvider.GetService<ITimeService>());

            // The null-conditional passes null as the input series when overflow is unset, instead
            // of throwing at this point.
            configuration.SetupNonNullInputWindow(
                this.overflow?.OverflowTimeSeries)
                .TakeAfter(TimeSpan.FromDays(1))
                .IncludeBeginningDataSample();
        }

        /// <summary>
        /// Window for the duration splits: the duration series plus the weather series, one day
        /// from each period start.
        /// </summary>
        private void InitializeOverflowDurationWithWeatherConfigurationDependencies(
            IPeriodicComputeMethodConfiguration configuration)
        {
            configuration
                .SetupPeriod(TimeSpan.FromDays(1))
                .InLocalTime(configuration.ServiceProvider.GetService<ITimeService>());

            var series = new List<ScalarTimeSeries>() { this.OverflowDurationTimeSeries, this.weatherContextForCompute };

            configuration
                .SetupNonNullInputWindow(
                    series)
                .TakeAfter(TimeSpan.FromDays(1))
                .IncludeBeginningDataSample();
        }

        /// <summary>
        /// Window for ComputeIsOverflowDay over the overflow state series. It dereferences overflow
        /// directly, so overflow must already be set when this runs.
        /// </summary>
        private void InitializeIsOverflowDayConfigurationDependencies(IPeriodicComputeMethodConfiguration configuration)
        {
            configuration
                .SetupPeriod(TimeSpan.FromDays(1))
                .InLocalTime(configuration.ServiceProvider.GetService<ITimeService>());
            configuration.SetupNonNullInputWindow(
                this.overflow.OverflowTimeSeries)
                .TakeAfter(TimeSpan.FromDays(1))
                .IncludeBeginningDataSample();
        }

        /// <summary>
        /// Window for the flag splits: the overflow-day flag plus the weather series.
        /// </summary>
        private void InitializeIsOverflowDayWithWeatherConfigurationDependencies(
            IPeriodicComputeMethodConfiguration configuration)
        {
            configuration
                .SetupPeriod(TimeSpan.FromDays(1))
                .InLocalTime(configuration.ServiceProvider.GetService<ITimeService>());

            var series = new List<ScalarTimeSeries>() { this.IsOverflowDayTimeSeries, this.weatherContextForCompute };

            configuration
                .SetupNonNullInputWindow(
                series)
                .TakeAfter(TimeSpan.FromDays(1))
                .IncludeBeginningDataSample();
        }

        /// <summary>
        /// A day is wet when any valid, non-missing weather sample inside the day is 1, or when
        /// none is and the last such sample before the day start is 1. A sample exactly at the day
        /// start takes precedence: at 0 it stops a prior 1 from carrying in. Example: 1 at 18:00
        /// the day before and no sample during the day gives wet.
        /// </summary>
        private bool IsWetWeather(DataSample<double>[] samples, DateTime time)
        {
            var startTime = time;
            var endTime = time.AddDays(1);
            var validSamples = samples.Where(sample => sample.IsValidAndNotMissing());
            var containsWet = validSamples.Where(sample => sample.Time >= startTime && sample.Time < endTime)
                                   .Any(sample => sample.Value == 1);
            if (!containsWet)
            {
                var lastBefore = validSamples.LastOrDefault(sample => sample.Time <= startTime);
                if (lastBefore != null && lastBefore.Time < startTime && lastBefore.Value == 1)
                {
                    return true;
                }
            }

            return containsWet;
        }

        /// <summary>
        /// Finds the mapping that attaches this entity, by Id, under the regulatory tag. It returns
        /// null when none exists, and SingleOrDefault throws when more than one does.
        /// </summary>
        private AttachedEntityMapping<RegulatoryOverflow> GetMapping(IEnumerable<IEntityBase> entities)
        {
            return entities.OfType<AttachedEntityMapping<RegulatoryOverflow>>().SingleOrDefault(mapping => mapping.Tag == RegulatorEntityExtension.RegulatoryTag && mapping.AttachedEntityId == this.Id);
        }
    }
}
