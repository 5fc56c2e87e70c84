/*
 * Splits a flowmeter's daily accumulated volume into a dry-weather series and a wet-weather
 * series, using a weather context series whose value 1 marks wet weather. OnSaveInfluxEntity makes
 * sure the volume series exists and gives it a daily integration of the owning FlowMeter's flow.
 * OnInitializeDependencies finds that FlowMeter through the regulatory-tagged mapping, wires the
 * dependencies and caches the weather context in weatherContextForCompute. The dry and wet compute
 * methods read that cached field, so initialization must run before any compute. Each day's volume
 * goes to one series and zero goes to the other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;

using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.RegulatoryReport.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.RegulatoryReport
{
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.RegulatoryFlowmeter))]
    public class RegulatoryFlowmeter : InfluxEntity, Entities.IWeatherInformationHolder
    {
        private static readonly TraceSource TraceSource = Consts.CreateTraceSource();

        #region Fields

        /// <summary>
        /// Set only in OnInitializeDependencies; both compute methods and the input-window setup
        /// read it. While it is null, the dry and wet series are disabled and ComputeWeatherVolume
        /// returns missing samples.
        /// </summary>
        private ScalarTimeSeries weatherContextForCompute;
        /// <summary>
        /// Set either by the internal constructor or from the mapping's owner entity in
        /// OnInitializeDependencies.
        /// </summary>
        private FlowMeter flowMeter;
        #endregion

        #region Constructors

        public RegulatoryFlowmeter()
        {
            // Default of one hour, passed as the ContinuityThreshold of the daily flow integration
            // built in OnSaveInfluxEntity.
            this.IntegrationContinuityThreshold = TimeSpan.FromHours(1);

            this.WeatherContextTimeSeriesReference = new ScalarTimeSeriesReference();
            this.EventTimeSeriesReference = new ScalarTimeSeriesReference();
            // Volume, dry and wet references are created as calculated, while the weather context
            // and event references are plain references to existing series.
            this.VolumeTimeSeriesReference =
                new ScalarTimeSeriesReference(isCalculated: true);
            this.DryWeatherVolumeTimeSeriesReference =
                new ScalarTimeSeriesReference(isCalculated: true);
            this.WetWeatherVolumeTimeSeriesReference =
                new ScalarTimeSeriesReference(isCalculated: true);

            // The dry and wet series get their compute methods in code here rather than from
            // configuration, and both share the same input-window setup.
            this.DryWeatherVolumeTimeSeries =
                new ScalarTimeSeries(
                    new CodedPeriodicComputeMethod<double>(this.ComputeDryWeatherVolume),
                    this.InitializeWeatherVolumeConfigurationDependencies);

            this.WetWeatherVolumeTimeSeries =
                new ScalarTimeSeries(
                    new CodedPeriodicComputeMethod<double>(this.ComputeWetWeatherVolume),
                    this.InitializeWeatherVolumeConfigurationDependencies);
        }

        internal RegulatoryFlowmeter(FlowMeter flowmeter)
            : this()
        {
            this.flowMeter = flowmeter;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Must be a strictly positive span. It is only read when OnSaveInfluxEntity assigns the
        /// volume compute method, so a later change does not touch an already configured one.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.IntegrationContinuityThreshold))]
        [PositiveTimeSpan(AllowZero = false)]
        public TimeSpan IntegrationContinuityThreshold { get; set; }

        /// <summary>
        /// Each public series property is a view over its Reference object's Instance; the private
        /// references are what gets persisted.
        /// </summary>
        [ShowTimeSeriesInHierarchy]
        public ScalarTimeSeries WeatherContextTimeSeries
        {
            get { return this.WeatherContextTimeSeriesReference.Instance; }
            set { this.WeatherContextTimeSeriesReference.Instance = value; }
        }

        [ShowTimeSeriesInHierarchy]
        public ScalarTimeSeries EventTimeSeries
        {
            get { return this.EventTimeSeriesReference.Instance; }
            set { this.EventTimeSeriesReference.Instance = value; }
        }

        public ScalarTimeSeries DryWeatherVolumeTimeSeries
        {
            get { return this.DryWeatherVolumeTimeSeriesReference.Instance; }
            set { this.DryWeatherVolumeTimeSeriesReference.Instance = value; }
        }

        public ScalarTimeSeries WetWeatherVolumeTimeSeries
        {
            get { return this.WetWeatherVolumeTimeSeriesReference.Instance; }
            set { this.WetWeatherVolumeTimeSeriesReference.Instance = value; }
        }

        public ScalarTimeSeries VolumeTimeSeries
        {
            get { return this.VolumeTimeSeriesReference.Instance; }
            set { this.VolumeTimeSeriesReference.Instance = value; }
        }

        /// <summary>
        /// The DataMember name equals the public property name, so the serialized member is named
        /// WeatherContextTimeSeries even though the stored value is the reference.
        /// </summary>
        [DataMember(Name = nameof(WeatherContextTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.WeatherContextTimeSeries))]
        private ScalarTimeSeriesReference WeatherContextTimeSeriesReference { get; set; }

        [DataMember(Name = nameof(EventTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.EventTimeSeries))]
        private ScalarTimeSeriesReference EventTimeSeriesReference { get; set; }

        /// <summary>
        /// Marked as required; OnValidate checks that this reference and the dry and wet references
        /// are non-null.
        /// </summary>
        [DataMember(Name = nameof(VolumeTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.VolumeTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.AccumulatedVolume)]
        private ScalarTimeSeriesReference VolumeTimeSeriesReference { get; set; }

        [DataMember(Name = nameof(DryWeatherVolumeTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DryWeatherVolumeTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.AccumulatedVolume)]
        private ScalarTimeSeriesReference DryWeatherVolumeTimeSeriesReference { get; set; }

        [DataMember(Name = nameof(WetWeatherVolumeTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.WetWeatherVolumeTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.AccumulatedVolume)]
        private ScalarTimeSeriesReference WetWeatherVolumeTimeSeriesReference { get; set; }

        #endregion

        #region Methods

        protected override void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesDependencies dependencies)
        {
            base.OnInitializeDependencies(entities, dependencies);

            // GetMapping uses SingleOrDefault, so two regulatory-tagged mappings for this Id throw
            // instead of one of them being picked.
            var attachedFlowmeter = this.GetMapping(entities);

            if (attachedFlowmeter is null)
            {
                throw new NotSupportedException($"No flowmeter was found for entity \"{this.Name}\" and tag \"RegulatoryReports\"");
            }

            this.flowMeter = attachedFlowmeter.OwnerEntity as FlowMeter;

            // The volume depends on the flowmeter's flow series, which matches the integration
            // input set in OnSaveInfluxEntity.
            dependencies.Register(this.VolumeTimeSeries, this.flowMeter.FlowTimeSeries);

            this.weatherContextForCompute = this.FindWeatherContextTimeSeries(entities, this.flowMeter);

            // When a weather context is found, each split series depends on both the volume and
            // the weather series. Otherwise an error is traced and both series are disabled so
            // that they are not computed.
            if (this.weatherContextForCompute != null)
            {
                dependencies.Register(this.DryWeatherVolumeTimeSeries, this.VolumeTimeSeries, this.weatherContextForCompute);
                dependencies.Register(this.WetWeatherVolumeTimeSeries, this.VolumeTimeSeries, this.weatherContextForCompute);
            }
            else
            {
                TraceSource.TraceError($"The weather context associated with {this.Name} - {this.Id} is not valid ({flowMeter.Name})");

                ((TimeSeriesBase)this.DryWeatherVolumeTimeSeries).IsDisabled = true;
                ((TimeSeriesBase)this.WetWeatherVolumeTimeSeries).IsDisabled = true;
            }
        }

        protected override void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
        {
            base.OnSaveInfluxEntity(context);

            var flowmeters = context.GetEntities<FlowMeter>();

            // The volume series must exist before the next step, because
            // AssignComputeMethodIfNotConfigured acts on its Instance.
            this.VolumeTimeSeriesReference.CreateTimeSeriesIfNotExists<ScalarTimeSeries>();

            var attachedFlowmeter = this.GetMapping(context.GetEntities<AttachedEntityMapping<RegulatoryFlowmeter>>());
            var ownerFlowmeter = attachedFlowmeter?.OwnerEntity as FlowMeter;

            if (ownerFlowmeter is not null)
            {
                // Only applied when no compute method is configured yet. It integrates the owner's
                // flow over one-day periods, and an offset of 0 with a scale of 1 leaves the
                // integrated values unchanged.
                this.VolumeTimeSeries.AssignComputeMethodIfNotConfigured(() => new PeriodicAggregation
                {
                    InputTimeSeries = ownerFlowmeter.FlowTimeSeries,
                    ContinuityThreshold = this.IntegrationContinuityThreshold,
                    ComputePeriod = TimeSpan.FromDays(1),
                    AggregationFunction = PeriodicAggregationFunction.Integration,
                    DataOffset = 0,
                    DataScale = 1
                });
            }
        }

        protected override void OnValidate(IObjectValidationContext context)
        {
            base.OnValidate(context);

            // Only the three calculated references are mandatory; the weather context and event
            // references may stay null.
            context.CheckEntityReferenceIsNotNull(this, this.VolumeTimeSeriesReference, this.DryWeatherVolumeTimeSeriesReference, this.WetWeatherVolumeTimeSeriesReference);
        }

        protected override void OnValidate(IConfigurationVersionObjectValidationContext context)
        {
            base.OnValidate(context);

            var mapping = this.GetMapping(context.EntityStore);
            // Without a mapping there is no owner flowmeter to search plants with, so validation
            // stops after this one error.
            if (mapping is null)
            {
                context.AddError(RegulatoryReportResources.MissingFlowmeter.FormatCurrentUICulture(this.Name));
                return;
            }

            var flowmeter = mapping.OwnerEntity as FlowMeter;

            if (this.FindWeatherContextTimeSeries(context.EntityStore, flowmeter) is null)
            {
                context.AddError(RegulatoryReportResources.UnableToFindWeatherContextTimeSeries);
            }
        }

        /// <summary>
        /// Configures both split series. The period is one day in local time from the ITimeService,
        /// and the window requires non-null inputs from the volume and weather series for one day
        /// after the period start. IsWetWeather's fallback reads a weather sample timed before the
        /// day start, which is present only if the window supplies a beginning sample.
        /// </summary>
        protected void InitializeWeatherVolumeConfigurationDependencies(IPeriodicComputeMethodConfiguration configuration)
        {
            var dependencies = new List<ScalarTimeSeries>()
            {
                this.VolumeTimeSeries,
                this.weatherContextForCompute
            };

            configuration.SetupPeriod(TimeSpan.FromDays(1))
                         .InLocalTime(configuration.ServiceProvider.GetService<ITimeService>());
            configuration.SetupNonNullInputWindow(dependencies)
                         .TakeAfter(TimeSpan.FromDays(1))
                         .IncludeBeginningDataSample();
        }

        /// <summary>
        /// Resolution order: an explicitly set WeatherContextTimeSeries wins. Next comes a
        /// CollectionSewageSystem's attached regulatory properties, then a SewageSystem. A plant
        /// matches when the owner's Id is among its inflows, outflows, bypasses or external
        /// inflows. The first match in enumeration order is returned, and null is returned when
        /// nothing matches.
        /// </summary>
        private ScalarTimeSeries FindWeatherContextTimeSeries(IReadOnlyCollection<IEntityBase> entities, FlowMeter owner)
        {
            if (this.WeatherContextTimeSeries != null)
            {
                return this.WeatherContextTimeSeries;
            }

            // Only systems whose regulatory properties have both a plant and a weather series are
            // considered; systems without the attached property are skipped by SelectNonNull.
            var collectionAttached = entities.OfType<CollectionSewageSystem>()
                                   .ToList()
                                   .SelectNonNull(s => s.GetAttachedProperty<CollectionSewageSystemRegulatoryProperties>())
                                   .Where(s => s.WasteWaterTreatmentPlant != null && s.WeatherContextTimeSeries != null);

            foreach (var property in collectionAttached)
            {
                var flowmeters = new List<FlowMeter>();
                flowmeters.AddRange(property.WasteWaterTreatmentPlant.Inflows);
                flowmeters.AddRange(property.WasteWaterTreatmentPlant.Outflows);
                flowmeters.AddRange(property.WasteWaterTreatmentPlant.ByPasses);
                flowmeters.AddRange(property.WasteWaterTreatmentPlant.ExternalInflows);

                // SelectNonNull drops null flowmeters and null Ids before the Id comparison.
                if (flowmeters.SelectNonNull(e => e?.Id).Contains(owner.Id))
                {
                    return property.WeatherContextTimeSeries;
                }
            }

            // The same plant membership test, applied to SewageSystem entities that carry their
            // own plant and weather series.
            var sewageSystemAttached = entities.OfType<SewageSystem>()
                                               .Where(s => s.WasteWaterTreatmentPlant != null
                                                        && s.WeatherContextTimeSeries != null);

            foreach (var system in sewageSystemAttached)
            {
                var flowmeters = new List<FlowMeter>();
                flowmeters.AddRange(system.WasteWaterTreatmentPlant.Inflows);
                flowmeters.AddRange(system.WasteWaterTreatmentPlant.Outflows);
                flowmeters.AddRange(system.WasteWaterTreatmentPlant.ByPasses);
                flowmeters.AddRange(system.WasteWaterTreatmentPlant.ExternalInflows);

                if (flowmeters.SelectNonNull(e => e?.Id).Contains(owner.Id))
                {
                    return system.WeatherContextTimeSeries;
                }
            }

            return null;
        }

        private DataSample<double> ComputeDryWeatherVolume(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context)
        {
            return this.ComputeWeatherVolume(dataSamples, time, false);
        }

        private DataSample<double> ComputeWetWeatherVolume(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context)
        {
            return this.ComputeWeatherVolume(dataSamples, time, true);
        }

        private DataSample<double> ComputeWeatherVolume(TimeSeriesInputsDataSamples dataSamples, DateTime time, bool wetWeather)
        {
            // This happens when no weather context was resolved, or before
            // OnInitializeDependencies has run.
            if (this.weatherContextForCompute is null)
            {
                return InfluxDataSampleHelper.CreateMissing<double>(time);
            }

            DataSample<double>[] weatherContext = dataSamples.GetNonMissingOrNull(this.weatherContextForCompute);

            // A day with no non-missing weather samples yields a missing sample in both series
            // rather than a zero.
            if (weatherContext is null
             || weatherContext.Length == 0)
            {
                return InfluxDataSampleHelper.CreateMissing<double>(time);
            }

            bool isWetWeather = this.IsWetWeather(weatherContext, time);

            // The series that does not match the day's weather gets 0, with validity and quality
            // taken from the weather samples, not from the volume. For example, on a wet day with
            // volume 120, the wet series gets 120 and the dry series gets 0.
            if (isWetWeather != wetWeather)
            {
                return InfluxDataSampleHelper.CreateRaw(time, 0d, weatherContext.GetMergedValidity(), ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod<double>(weatherContext));
            }

            // Reads the volume sample at exactly the period start time; if none is available, the
            // output is missing.
            var volume = dataSamples.GetNonMissingOrNull(this.VolumeTimeSeries, time);

            return volume != null
                ? InfluxDataSampleHelper.CreateRaw(time, volume.Value, volume.IsValid, volume.Quality)
                : InfluxDataSampleHelper.CreateMissing<double>(time);
        }

        /// <summary>
        /// A day counts as wet if any valid, non-missing weather sample in [time, time + 1 day)
        /// equals exactly 1, so values such as 2 count as dry. If there is none, the last such
        /// sample in array order with a time at or before the day start decides. For example, a
        /// previous-day sample at 22:00 with value 1 and no samples during the day gives wet.
        /// </summary>
        private bool IsWetWeather(DataSample<double>[] samples, DateTime time)
        {
            var dataSamples = samples.Where(sample => sample.IsValidAndNotMissing());
            var startTime = time;
            var endTime = time.AddDays(1);

            var test = dataSamples.Where(sample => sample.Time >= startTime && sample.Time < endTime)
                                  .Any(sample => sample.Value == 1);

            if (!test)
            {
                // If the chosen sample lies exactly at the day start, it was already covered by
                // the in-day test, so the strict less-than check below keeps it from deciding
                // twice. For example, a 00:00 sample with value 0 gives dry.
                var sampleAt00 = dataSamples.LastOrDefault(sample => sample.Time <= startTime);

                if (sampleAt00 != null
                    && sampleAt00.Time < startTime
                    && sampleAt00.Value == 1)
                {
                    return true;
                }
            }

            return test;
        }

        private AttachedEntityMapping GetMapping(IEnumerable<IEntityBase> entities)
        {
            // Matches only mappings with the regulatory tag whose attached entity is this
            // instance; more than one match makes SingleOrDefault throw.
            return entities.OfType<AttachedEntityMapping<RegulatoryFlowmeter>>()
                           .SingleOrDefault(mapping => mapping.Tag == RegulatorEntityExtension.RegulatoryTag
                                                    && mapping.AttachedEntityId == this.Id);
        }

        #endregion
    }
}
