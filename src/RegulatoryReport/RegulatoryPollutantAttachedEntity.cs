using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;

using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.RegulatoryReport.Entities;
using FendaVia.Influx.TimeSeries;
using System.Diagnostics;

namespace FendaVia.Influx.Monitoring.RegulatoryReport {
    using WasteWaterTreatmentPlant = FendaVia.Influx.Entities.WasteWaterTreatmentPlant;
    // Generic abstract base for an entity holding one pollutant's regulatory series for an owner
    // of type TEntity. The {0} in the data contract name is replaced by the generic argument's
    // name during serialization, so each closed type gets its own contract name. Subclasses
    // provide the total, dry and wet volume series, the weather series and the pollutant mapping
    // lookup.
    [DataContract(Name = "RegulatoryPollutantAttachedEntityOf{0}", Namespace = "http://schemas.fendavia.example/influx/1.0.0/monitoring")]
#pragma warning disable 618
    [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.RegulatoryFlowmeter))]
    public abstract class RegulatoryPollutantAttachedEntity<TEntity> : InfluxEntity
        where TEntity : InfluxEntity {
        #region Configuration

        /// <summary>
        /// Gets the source of manual measurements.
        /// </summary>
        [DataMember(Name = "ManualConcentrationTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.ManualConcentrationTimeSeries))]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsConcentration)]
        internal ScalarTimeSeriesReference ManualConcentrationTimeSeriesReference { get; set; }

        /// <summary>
        /// Gets the source of automatic measurements.
        /// </summary>
        [DataMember(Name = "MeasuredConcentrationTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.MeasuredConcentrationTimeSeries))]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsConcentration)]
        ScalarTimeSeriesReference MeasuredConcentrationTimeSeriesReference { get; set; }

        /// <summary>
        /// Gets the regulatory pollutant corresponding to the object that this entity hold information .
        /// </summary>
        [DataMember(Name = "Pollutant")]
        [ConfigurationPersistable]
        [RequiredEntityReference]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.Pollutant))]
        EntityReference<RegulatoryPollutant> PollutantReference { get; set; }

        /// <summary>
        /// Get the time series that holds the daily average concentration, taking into account comparisons if needed
        /// </summary>
        [DataMember(Name = "RawDailyConcentrationTimeSeries")]
        [ConfigurationPersistable]
        [RequiredEntityReference]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.RawDailyConcentrationTimeSeries))]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsConcentration)]
        ScalarTimeSeriesReference RawDailyConcentrationTimeSeriesReference { get; set; }

        /// <summary>
        /// Gets the daily concentration time series reference.
        /// </summary>
        [DataMember(Name = "DailyConcentrationTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyConcentrationTimeSeries))]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsConcentration)]
        [RequiredEntityReference]
        ScalarTimeSeriesReference DailyConcentrationTimeSeriesReference { get; set; }        

         /// <summary>
        /// Gets the yearly dry weather concentration time series reference.
        /// </summary>
        [DataMember(Name = "YearlyDryWeatherConcentrationTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.YearlyDryWeatherConcentrationTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsConcentration)]
        ScalarTimeSeriesReference YearlyDryWeatherConcentrationTimeSeriesReference { get; set; }

        /// <summary>
        /// Gets the yearly wet weather concentration time series reference.
        /// </summary>
        [DataMember(Name = "YearlyWetWeatherConcentrationTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.YearlyWetWeatherConcentrationTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsConcentration)]
        ScalarTimeSeriesReference YearlyWetWeatherConcentrationTimeSeriesReference { get; set; }

        /// <summary>
        /// Gets the daily dry weather concentration time series reference.
        /// </summary>
        [DataMember(Name = "DailyDryWeatherConcentrationTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyDryWeatherConcentrationTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsConcentration)]
        ScalarTimeSeriesReference DailyDryWeatherConcentrationTimeSeriesReference { get; set; }

        /// <summary>
        /// Gets the daily wet weather concentration time series reference.
        /// </summary>
        [DataMember(Name = "DailyWetWeatherConcentrationTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyWetWeatherConcentrationTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsConcentration)]
        ScalarTimeSeriesReference DailyWetWeatherConcentrationTimeSeriesReference { get; set; }

        /// <summary>
        /// Gets the daily dry weather Mass time series reference.
        /// </summary>
        [DataMember(Name = "DailyDryWeatherMassTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyDryWeatherMassTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsMass)]
        ScalarTimeSeriesReference DailyDryWeatherMassTimeSeriesReference { get; set; }

        /// <summary>
        /// Gets the daily wet weather Mass time series reference.
        /// </summary>
        [DataMember(Name = "DailyWetWeatherMassTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyWetWeatherMassTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsMass)]
        ScalarTimeSeriesReference DailyWetWeatherMassTimeSeriesReference { get; set; }

        /// <summary>
        /// Gets the annual concentration time series reference.
        /// </summary>
        [DataMember(Name = "YearlyConcentrationTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.YearlyConcentrationTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsConcentration)]
        ScalarTimeSeriesReference YearlyConcentrationTimeSeriesReference { get; set; }
        

        /// <summary>
        /// Gets the annual dry weather Mass time series reference.
        /// </summary>
        [DataMember(Name = "YearlyDryWeatherMassTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.YearlyDryWeatherMassTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsMass)]
        ScalarTimeSeriesReference YearlyDryWeatherMassTimeSeriesReference { get; set; }

        /// <summary>
        /// Gets the annual wet weather Mass time series reference.
        /// </summary>
        [DataMember(Name = "YearlyWetWeatherMassTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.YearlyWetWeatherMassTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsMass)]
        ScalarTimeSeriesReference YearlyWetWeatherMassTimeSeriesReference { get; set; }


        /// <summary>
        /// Gets the annual Mass time series reference.
        /// </summary>
        [DataMember(Name = "YearlyMassTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.YearlyMassTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsMass)]
        ScalarTimeSeriesReference YearlyMassTimeSeriesReference { get; set; }

        
        /// <summary>
        /// Gets the daily Mass time series reference.
        /// </summary>
        [DataMember(Name = "DailyMassTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(RegulatoryReportResources.DailyMassTimeSeries))]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.RegulatoryReportsMass)]
        ScalarTimeSeriesReference DailyMassTimeSeriesReference { get; set; }
       
        #endregion Configuration

        #region Computed

        /// <summary>
        /// Normal Weather Volume detected by Weather
        /// </summary>
        public abstract ScalarTimeSeries RegulatoryDryWeatherVolumeTimeSeries { get; }

        /// <summary>
        /// Wet Weather Volume detected by Weather
        /// </summary>
        public abstract ScalarTimeSeries RegulatoryWetWeatherVolumeTimeSeries { get; }

        /// <summary>
        /// Regulatory volume used to compute concentrations (the one that is standardized among all collection systems)
        /// For collection systems it is RRVolume
        /// For WWTP it is measured/manual volume
        /// For overflow it is RRAlertNode volume
        /// </summary>
        public abstract ScalarTimeSeries RegulatoryVolumeTimeSeries { get; }

        /// <summary>
        /// Weather Dedicated to this regulatory elements
        /// </summary>
        public abstract ScalarTimeSeries WeatherSeries { get; }

        /// <summary>
        /// Gets the manual concentration time series.
        /// </summary>
        public ScalarTimeSeries ManualConcentrationTimeSeries { get => ManualConcentrationTimeSeriesReference.Instance; set => ManualConcentrationTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Gets the measured concentration time series.
        /// </summary>
        public ScalarTimeSeries MeasuredConcentrationTimeSeries { get => MeasuredConcentrationTimeSeriesReference.Instance; set => MeasuredConcentrationTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Get the time series that holds the daily average concentration, taking into account comparisons if needed
        /// </summary>
        public ScalarTimeSeries RawDailyConcentrationTimeSeries { get => RawDailyConcentrationTimeSeriesReference.Instance; set => RawDailyConcentrationTimeSeriesReference.Instance = value; }


        /// <summary>
        /// Gets the daily concentration time series.
        /// </summary>
        public ScalarTimeSeries DailyConcentrationTimeSeries { get => DailyConcentrationTimeSeriesReference.Instance; set => DailyConcentrationTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Gets the daily dry weather concentration time series.
        /// </summary>
        public ScalarTimeSeries DailyDryWeatherConcentrationTimeSeries { get => DailyDryWeatherConcentrationTimeSeriesReference.Instance; set => DailyDryWeatherConcentrationTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Gets the daily wet weather concentration time series.
        /// </summary>
        public ScalarTimeSeries DailyWetWeatherConcentrationTimeSeries { get => DailyWetWeatherConcentrationTimeSeriesReference.Instance; set => DailyWetWeatherConcentrationTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Gets the daily dry weather Mass time series.
        /// </summary>
        public ScalarTimeSeries DailyDryWeatherMassTimeSeries { get => DailyDryWeatherMassTimeSeriesReference.Instance; set => DailyDryWeatherMassTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Gets the daily wet weather Mass time series.
        /// </summary>
        public ScalarTimeSeries DailyWetWeatherMassTimeSeries { get => DailyWetWeatherMassTimeSeriesReference.Instance; set => DailyWetWeatherMassTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Yearly dry weather concentration time series (only used to rebuild concentration after daily dry weather calculation)
        /// </summary>
        public ScalarTimeSeries YearlyDryWeatherConcentrationTimeSeries { get => YearlyDryWeatherConcentrationTimeSeriesReference.Instance; set => YearlyDryWeatherConcentrationTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Yearly wet weather concentration time series (only used to rebuild concentration after daily wet weather calculation)        
        /// </summary>
        public ScalarTimeSeries YearlyWetWeatherConcentrationTimeSeries { get => YearlyWetWeatherConcentrationTimeSeriesReference.Instance; set => YearlyWetWeatherConcentrationTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Gets the yearly concentration time series.
        /// </summary>
        public ScalarTimeSeries YearlyConcentrationTimeSeries { get => YearlyConcentrationTimeSeriesReference.Instance; set => YearlyConcentrationTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Yearly dry weather Mass time series (used to rebuild final conscentration and also daily dry weather mass time series)        
        /// </summary>
        public ScalarTimeSeries YearlyDryWeatherMassTimeSeries { get => YearlyDryWeatherMassTimeSeriesReference.Instance; set => YearlyDryWeatherMassTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Yearly wet weather Mass time series (used to rebuild final conscentration and also daily wet weather mass time series)        
        /// </summary>
        public ScalarTimeSeries YearlyWetWeatherMassTimeSeries { get => YearlyWetWeatherMassTimeSeriesReference.Instance; set => YearlyWetWeatherMassTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Gets the yearly Mass time series.
        /// </summary>
        public ScalarTimeSeries YearlyMassTimeSeries { get => YearlyMassTimeSeriesReference.Instance; set => YearlyMassTimeSeriesReference.Instance = value; }

        /// <summary>
        /// Gets the daily Mass time series.
        /// </summary>
        public ScalarTimeSeries DailyMassTimeSeries { get => DailyMassTimeSeriesReference.Instance; set => DailyMassTimeSeriesReference.Instance = value; }


        /// <summary>
        /// Gets or sets the related pollutant associated to the information stored.
        /// </summary>
        public RegulatoryPollutant Pollutant { get => PollutantReference.Instance; set => PollutantReference.Instance = value; }

        /// <summary>
        /// Plant yearly inflow concentration for this pollutant, read by the yearly mass methods as
        /// a fallback when no day pairs a concentration with a positive volume. It is only assigned
        /// when the matched sewage system has a plant, and it is null when the owner is attached to
        /// that plant or no mapping exists.
        /// </summary>
        ScalarTimeSeries wwtpYearlyConcentrationTimeSeries;
        /// <summary>
        /// Weather series chosen by ExtractWeatherAndConcentrationFallbackValue, in which
        /// IsWetWeather reads a value of 1 as wet weather. When it is null, the four dry and wet
        /// mass series are disabled and configuration validation reports an error.
        /// </summary>
        ScalarTimeSeries weatherContextForCompute;
        /// <summary>
        /// Set to true by ExtractYearlyConcentrationTimeSeries when the owner is external to the
        /// plant. Only ComputeMass reads it, to let the yearly dry or wet mass stand in for a day's
        /// mass.
        /// </summary>
        bool canUseFallBackValue;
        /// <summary>
        /// Entity these series belong to, set by the internal constructor, by
        /// OnInitializeSimulation from the pollutant mapping, or from Parent when still null. Its
        /// type decides in ExtractYearlyConcentrationTimeSeries whether the plant fallback applies.
        /// </summary>
        TEntity owner;
        
        /// <summary>
        /// Trace source used to report that no weather context could be associated with the parent.
        /// </summary>
        readonly TraceSource traceSource = Consts.CreateTraceSource();

        /// <summary>
        /// Creates every reference before assigning any series, because each series property setter
        /// writes through its reference's Instance and would throw on a null reference. The
        /// configuration lambdas capture this. The abstract volume and weather properties and the
        /// fields weatherContextForCompute and wwtpYearlyConcentrationTimeSeries are therefore read
        /// when each lambda runs, not when the constructor runs.
        /// </summary>
        public RegulatoryPollutantAttachedEntity() {
            PollutantReference = new EntityReference<RegulatoryPollutant>();
            MeasuredConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);
            // Only the manual source gets a series here, backed by a ManualScalarDataSource. No
            // measured series is assigned, and ComputeRawDailyConcentration checks
            // MeasuredConcentrationTimeSeries for null before reading it.
            ManualConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true) { Instance = new ScalarTimeSeries { Name = RegulatoryReportResources.ManualConcentrationTimeSeries, Source = new ManualScalarDataSource() } };
            RawDailyConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);
            YearlyConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);
            YearlyDryWeatherConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);
            YearlyWetWeatherConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);
            DailyConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);
            DailyWetWeatherConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);
            DailyDryWeatherConcentrationTimeSeriesReference = new ScalarTimeSeriesReference(true);

            YearlyMassTimeSeriesReference = new ScalarTimeSeriesReference(true);
            YearlyDryWeatherMassTimeSeriesReference = new ScalarTimeSeriesReference(true);
            YearlyWetWeatherMassTimeSeriesReference = new ScalarTimeSeriesReference(true);
            DailyMassTimeSeriesReference = new ScalarTimeSeriesReference(true);
            DailyDryWeatherMassTimeSeriesReference = new ScalarTimeSeriesReference(true);
            DailyWetWeatherMassTimeSeriesReference = new ScalarTimeSeriesReference(true);

            // These four series are configured without a period or input window; their methods
            // read inputs only at the requested time.
            DailyMassTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeDailyMass));
            DailyConcentrationTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeDailyConcentration));
            DailyDryWeatherConcentrationTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeDailyDryWeatherConcentration));
            DailyWetWeatherConcentrationTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeDailyWetWeatherConcentration));

            // Raw daily concentration is computed once per local day from a one-day window over
            // the measured and manual concentrations. This matches the [time, time + 1 day) filter
            // in ComputeRawDailyConcentration.
            RawDailyConcentrationTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(ComputeRawDailyConcentration), cfg => {
                cfg.SetupPeriod(TimeSpan.FromDays(1)).InLocalTime(cfg.ServiceProvider.GetService<ITimeService>());
                IEnumerable<ScalarTimeSeries> timeSeries = new List<ScalarTimeSeries> { MeasuredConcentrationTimeSeries, ManualConcentrationTimeSeries };
                cfg.SetupNonNullInputWindow(timeSeries).TakeAfter(TimeSpan.FromDays(1)).IncludeBeginningDataSample();
            });    
            // The period is the local calendar year. A 366-day window covers a leap year in full,
            // and the compute methods then keep only samples from time up to, not including, the same date one year later.
            YearlyMassTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(ComputeYearlyMass), cfg => {
                // The input list must stay in step with the YearlyMassTimeSeries registration in
                // OnInitializeDependencies, which names the same three series.
                cfg.SetupPeriod(new LocalYearlyPeriodicCalendar(cfg.ServiceProvider.GetService<ITimeService>()));
                // wwtpYearlyConcentrationTimeSeries is null here when no plant fallback applies,
                // and weatherContextForCompute can be null in the lists below when no weather was
                // found.
                IEnumerable<ScalarTimeSeries> timeSeries = new List<ScalarTimeSeries> { RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, wwtpYearlyConcentrationTimeSeries };
                cfg.SetupNonNullInputWindow(timeSeries).TakeAfter(TimeSpan.FromDays(366)).IncludeBeginningDataSample();
            });            
            // Dry and wet yearly masses take the same inputs as the total yearly mass plus the
            // weather series, because ComputeYearlyWeatherMass classifies every day by weather.
            YearlyDryWeatherMassTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(ComputeYearlyDryWeatherMass), cfg => {
                cfg.SetupPeriod(new LocalYearlyPeriodicCalendar(cfg.ServiceProvider.GetService<ITimeService>()));
                IEnumerable<ScalarTimeSeries> timeSeries = new List<ScalarTimeSeries> { RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, weatherContextForCompute, wwtpYearlyConcentrationTimeSeries };
                cfg.SetupNonNullInputWindow(timeSeries).TakeAfter(TimeSpan.FromDays(366)).IncludeBeginningDataSample();
            });
            YearlyWetWeatherMassTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(ComputeYearlyWetWeatherMass), cfg => {
                cfg.SetupPeriod(new LocalYearlyPeriodicCalendar(cfg.ServiceProvider.GetService<ITimeService>()));
                IEnumerable<ScalarTimeSeries> timeSeries = new List<ScalarTimeSeries> { RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, weatherContextForCompute, wwtpYearlyConcentrationTimeSeries };
                cfg.SetupNonNullInputWindow(timeSeries).TakeAfter(TimeSpan.FromDays(366)).IncludeBeginningDataSample();
            });            
            // Daily dry and wet masses also take their yearly counterpart as input, which
            // ComputeMass reads as the fallback day value. The registration in
            // OnInitializeDependencies makes them depend on that yearly series.
            DailyDryWeatherMassTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(ComputeDailyDryWeatherMass), cfg => {
                cfg.SetupPeriod(TimeSpan.FromDays(1)).InLocalTime(cfg.ServiceProvider.GetService<ITimeService>());
                IEnumerable<ScalarTimeSeries> timeSeries = new List<ScalarTimeSeries> { RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, weatherContextForCompute, YearlyDryWeatherMassTimeSeries };
                cfg.SetupNonNullInputWindow(timeSeries).TakeAfter(TimeSpan.FromDays(1)).IncludeBeginningDataSample();
            });
            DailyWetWeatherMassTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(ComputeDailyWetWeatherMass), cfg => {
                cfg.SetupPeriod(TimeSpan.FromDays(1)).InLocalTime(cfg.ServiceProvider.GetService<ITimeService>());
                IEnumerable<ScalarTimeSeries> timeSeries = new List<ScalarTimeSeries> { RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, weatherContextForCompute, YearlyWetWeatherMassTimeSeries };
                cfg.SetupNonNullInputWindow(timeSeries).TakeAfter(TimeSpan.FromDays(1)).IncludeBeginningDataSample();
            });
            
            // Yearly concentrations divide a yearly mass by the volume series of the same kind.
            // The dry and wet variants pair their own mass with the dry or wet volume supplied by
            // the subclass.
            YearlyConcentrationTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(ComputeYearlyConcentration), cfg => {
                cfg.SetupPeriod(new LocalYearlyPeriodicCalendar(cfg.ServiceProvider.GetService<ITimeService>()));
                IEnumerable<ScalarTimeSeries> timeSeries = new List<ScalarTimeSeries> { YearlyMassTimeSeries, RegulatoryVolumeTimeSeries };
                cfg.SetupNonNullInputWindow(timeSeries).TakeAfter(TimeSpan.FromDays(366)).IncludeBeginningDataSample();
            });            
            YearlyDryWeatherConcentrationTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(ComputeYearlyDryWeatherConcentration), cfg => {
                cfg.SetupPeriod(new LocalYearlyPeriodicCalendar(cfg.ServiceProvider.GetService<ITimeService>()));
                IEnumerable<ScalarTimeSeries> timeSeries = new List<ScalarTimeSeries> { YearlyDryWeatherMassTimeSeries, RegulatoryDryWeatherVolumeTimeSeries };
                cfg.SetupNonNullInputWindow(timeSeries).TakeAfter(TimeSpan.FromDays(366)).IncludeBeginningDataSample();
            });
            YearlyWetWeatherConcentrationTimeSeries = new ScalarTimeSeries(new CodedPeriodicComputeMethod<double>(ComputeYearlyWetWeatherConcentration), cfg => {
                cfg.SetupPeriod(new LocalYearlyPeriodicCalendar(cfg.ServiceProvider.GetService<ITimeService>()));
                IEnumerable<ScalarTimeSeries> timeSeries = new List<ScalarTimeSeries> { YearlyWetWeatherMassTimeSeries, RegulatoryWetWeatherVolumeTimeSeries };
                cfg.SetupNonNullInputWindow(timeSeries).TakeAfter(TimeSpan.FromDays(366)).IncludeBeginningDataSample();
            });
        }

        /// <summary>
        /// Used when the owner is known at construction; OnInitializeSimulation may later replace
        /// it with the mapping's owner.
        /// </summary>
        internal RegulatoryPollutantAttachedEntity(TEntity owner) : this() {
            this.owner = owner;
        }

        /// <summary>
        /// Resolves the owner through the pollutant mapping before simulation. A missing mapping
        /// stops initialization with NotSupportedException, and an owner that is not a TEntity
        /// leaves owner null because of the as cast.
        /// </summary>
        protected override void OnInitializeSimulation(SimulationInitializationContext context) {
            base.OnInitializeSimulation(context);
            var mapping = GetPollutantMapping(context.EntityStore.Entities);
            if (mapping == null) {
                throw new NotSupportedException($"No attached entity was found for entity \"{Name}\" and tag \"RegulatoryReports\"");
            }
            owner = mapping.OwnerEntity as TEntity;
        }

        protected override void OnValidate(IObjectValidationContext context) {
            base.OnValidate(context);
            // Checks that the references of all computed outputs are set. The manual and measured
            // source references and the pollutant reference are not in this list.
            context.CheckEntityReferenceIsNotNull(this,
                RawDailyConcentrationTimeSeriesReference,
                YearlyMassTimeSeriesReference, YearlyDryWeatherMassTimeSeriesReference, YearlyWetWeatherMassTimeSeriesReference, DailyDryWeatherMassTimeSeriesReference, DailyWetWeatherMassTimeSeriesReference, DailyMassTimeSeriesReference,
                YearlyConcentrationTimeSeriesReference, YearlyDryWeatherConcentrationTimeSeriesReference, YearlyWetWeatherConcentrationTimeSeriesReference,
                DailyConcentrationTimeSeriesReference, DailyDryWeatherConcentrationTimeSeriesReference, DailyWetWeatherConcentrationTimeSeriesReference);
        }

        /// <summary>
        /// Runs the store lookup during configuration validation, so a missing weather context
        /// surfaces as a validation error. It also fills the shared fields as a side effect.
        /// </summary>
        protected override void OnValidate(IConfigurationVersionObjectValidationContext context) {
            base.OnValidate(context);
            try {
                ExtractWeatherAndConcentrationFallbackValue(context.EntityStore);
                if (weatherContextForCompute == null) {
                    context.AddError(RegulatoryReportResources.UnableToFindWeatherContextTimeSeries);
                }
            } catch (Exception e) {
                // Any exception from the lookup, such as SingleOrDefault meeting two matching
                // plant mappings, is reported against the owner instead of propagating.
                context.AddValidationExceptionError(owner, e);
            }
        }

        /// <summary>
        /// Fills the shared fields first, because the registrations below read
        /// weatherContextForCompute and wwtpYearlyConcentrationTimeSeries, and the same fields feed
        /// the constructor's input windows.
        /// </summary>
        protected override void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesDependencies dependencies) {
            base.OnInitializeDependencies(entities, dependencies);
            ExtractWeatherAndConcentrationFallbackValue(entities);
            dependencies.RegisterNonNullTimeSeries(RawDailyConcentrationTimeSeries, MeasuredConcentrationTimeSeries, ManualConcentrationTimeSeries);
            dependencies.RegisterNonNullTimeSeries(YearlyMassTimeSeries, RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, wwtpYearlyConcentrationTimeSeries);
            // Without a weather context days cannot be classified, so the dry and wet mass series
            // are disabled instead of registered. DailyMassTimeSeries is still registered on them,
            // and ComputeDailyMass returns missing whenever either daily mass lacks a sample.
            if (weatherContextForCompute != null) {
                dependencies.RegisterNonNullTimeSeries(YearlyDryWeatherMassTimeSeries, RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, weatherContextForCompute, wwtpYearlyConcentrationTimeSeries);
                dependencies.RegisterNonNullTimeSeries(YearlyWetWeatherMassTimeSeries, RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, weatherContextForCompute, wwtpYearlyConcentrationTimeSeries);
                dependencies.RegisterNonNullTimeSeries(DailyDryWeatherMassTimeSeries, RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, weatherContextForCompute, YearlyDryWeatherMassTimeSeries);
                dependencies.RegisterNonNullTimeSeries(DailyWetWeatherMassTimeSeries, RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, weatherContextForCompute, YearlyWetWeatherMassTimeSeries);                
            } else {
                YearlyDryWeatherMassTimeSeries.IsDisabled = true;
                YearlyWetWeatherMassTimeSeries.IsDisabled = true;
                DailyDryWeatherMassTimeSeries.IsDisabled = true;
                DailyWetWeatherMassTimeSeries.IsDisabled = true;
            }
            
            // The remaining registrations mirror the constructor's input lists: the total daily
            // mass sums the dry and wet masses, and each concentration depends on its mass and the
            // matching volume.
            dependencies.RegisterNonNullTimeSeries(DailyMassTimeSeries, DailyDryWeatherMassTimeSeries, DailyWetWeatherMassTimeSeries);
            dependencies.RegisterNonNullTimeSeries(YearlyConcentrationTimeSeries, YearlyMassTimeSeries, RegulatoryVolumeTimeSeries);
            dependencies.RegisterNonNullTimeSeries(YearlyDryWeatherConcentrationTimeSeries, YearlyDryWeatherMassTimeSeries, RegulatoryDryWeatherVolumeTimeSeries);
            dependencies.RegisterNonNullTimeSeries(YearlyWetWeatherConcentrationTimeSeries, YearlyWetWeatherMassTimeSeries, RegulatoryWetWeatherVolumeTimeSeries);
            dependencies.RegisterNonNullTimeSeries(DailyConcentrationTimeSeries, DailyMassTimeSeries, RegulatoryVolumeTimeSeries);
            dependencies.RegisterNonNullTimeSeries(DailyDryWeatherConcentrationTimeSeries, DailyDryWeatherMassTimeSeries, RegulatoryDryWeatherVolumeTimeSeries);
            dependencies.RegisterNonNullTimeSeries(DailyWetWeatherConcentrationTimeSeries, DailyWetWeatherMassTimeSeries, RegulatoryWetWeatherVolumeTimeSeries);
        }

        /// <summary>
        /// Finds the first non-null sewage system containing entity. An overflow matches through
        /// the system's overflow list or the plant's upstream overflows; a flow meter matches
        /// through the plant's inflows, outflows, bypasses or external inflows. Returns null when
        /// no system matches.
        /// </summary>
        private ISewageSystemInformationHolder ExtractSewageSystemInformation(IReadOnlyCollection<IEntityBase> entities, IEnumerable<ISewageSystemInformationHolder> sewageSystemInformationItems, InfluxEntity entity) {
            foreach (var sewageSystem in sewageSystemInformationItems) {
                if (sewageSystem == null) {
                    continue;
                }

                if (entity is SewerOverflowBase) {
                    // Overflows are compared by Id, using the entities collection passed to
                    // GetOverflows.
                    if (sewageSystem.Overflows.GetOverflows(entities).Select(o => o.Id).Contains(entity.Id)) {
                        return sewageSystem;
                    }
                }

                // Plant membership is checked only when the system has a plant, and the candidate
                // list depends on the entity's type.
                if (sewageSystem.WasteWaterTreatmentPlant != null) {
                    var treatmentPlantcandidate = new List<InfluxEntity>();
                    if (entity is SewerOverflowBase) {
                        treatmentPlantcandidate.AddRange(sewageSystem.WasteWaterTreatmentPlant.UpStreamOverflows);
                    } else if (entity is FlowMeter) {
                        treatmentPlantcandidate.AddRange(sewageSystem.WasteWaterTreatmentPlant.Inflows);
                        treatmentPlantcandidate.AddRange(sewageSystem.WasteWaterTreatmentPlant.Outflows);
                        treatmentPlantcandidate.AddRange(sewageSystem.WasteWaterTreatmentPlant.ByPasses);
                        treatmentPlantcandidate.AddRange(sewageSystem.WasteWaterTreatmentPlant.ExternalInflows);
                    }

                    if (treatmentPlantcandidate.Select(e => e.Id).Contains(entity.Id)) {
                        return sewageSystem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the plant's yearly inflow concentration for this pollutant only when the owner
        /// is outside that plant; owners attached to the plant get null.
        /// </summary>
        ScalarTimeSeries ExtractYearlyConcentrationTimeSeries(IReadOnlyCollection<IEntityBase> entities, WasteWaterTreatmentPlant wwtp) {
            if (wwtp == null) {
                return null;
            }
            // External is the default, so an owner that is neither a flow meter nor an overflow
            // always qualifies for the plant fallback.
            bool isExternalToWWTP = true;
            if (owner is FlowMeter ownerFlowMeter) {
                // A flow meter counts as inside the plant when its Id appears in any of the
                // plant's four flow lists.
                isExternalToWWTP = !wwtp.Inflows.Union(wwtp.Outflows).Union(wwtp.ByPasses).Union(wwtp.ExternalInflows).Select(e => e.Id).Contains(ownerFlowMeter.Id);
            } else if (owner is SewerOverflowBase ownerSewerOverflow) {
                isExternalToWWTP = !wwtp.UpStreamOverflows.Select(so => so.Id).Contains(ownerSewerOverflow.Id);
            }
            if (isExternalToWWTP) {
                // The tag selects the plant's entry for FlowType.Inflow and this pollutant.
                var pollutantTag = RegulatorEntityExtension.GetWWTPRegulatoryPollutantWithFlowTypeTag(FlowType.Inflow, Pollutant);
                // SingleOrDefault throws when two mappings carry this tag for the same plant.
                var mapping = entities.OfType<AttachedEntityMapping<RegulatoryPollutantWasteWaterTreatmentPlant>>().SingleOrDefault(e => e.Tag == pollutantTag && e.OwnerEntity == wwtp);
                // The flag is raised for every external owner before the mapping is checked, so
                // the daily fallback in ComputeMass is enabled even when no plant series is found.
                canUseFallBackValue = true;
                if (mapping == null) {
                    return null;
                }
                // A mapping without an entity also yields null.
                return mapping.Entity?.YearlyConcentrationTimeSeries;
            }
            return null;
        }

        /// <summary>
        /// Sets owner (the parent, when not set yet), weatherContextForCompute and
        /// wwtpYearlyConcentrationTimeSeries from the entity store. Nothing is set when the entity has
        /// no parent. A weather context on the parent
        /// takes precedence over the one on the sewage system.
        /// </summary>
        private void ExtractWeatherAndConcentrationFallbackValue(IReadOnlyCollection<IEntityBase> entities) {
            // Without a parent there is no owner or weather to look up, so all shared fields keep
            // their current values.
            if (Parent == null) {
                return;
            }
            var entityParent = Parent as InfluxEntity;
            // Keeps an owner already set by the internal constructor or OnInitializeSimulation.
            owner ??= entityParent as TEntity;

            // The parent's own weather context, when the parent holds one, takes precedence over
            // the sewage system's.
            var weatherContext  = (entityParent as IWeatherInformationHolder)?.WeatherContextTimeSeries;

            ISewageSystemInformationHolder sewageSystemInformation = null;
            // Collection sewage systems are preferred, searched through their attached regulatory
            // properties. Plain SewageSystem entities are searched only when the store contains no
            // collection system.
            var css = entities.OfType<CollectionSewageSystem>().ToList();
            if (css == null || !css.Any()) {                                
                var sewageSystems = entities.OfType<SewageSystem>().ToList();
                sewageSystemInformation = ExtractSewageSystemInformation(entities, sewageSystems, entityParent);
            } else {
                sewageSystemInformation = ExtractSewageSystemInformation(entities, css.Select(css => css.GetAttachedProperty<CollectionSewageSystemRegulatoryProperties>()), entityParent);
            }

            // Sewage system weather is used only when the parent supplies none.
            if (weatherContext == null) {                                
                if (sewageSystemInformation?.WeatherContextTimeSeries != null) {
                    if (sewageSystemInformation?.WeatherContextTimeSeries != null)
                        weatherContext = sewageSystemInformation.WeatherContextTimeSeries;
                }
            }

            if (weatherContext != null) {                                
                weatherContextForCompute = weatherContext;
            } else {                 
                // With no weather, OnInitializeDependencies disables the dry and wet mass series,
                // and configuration validation reports an error.
                traceSource.TraceError($"No weather context can be associated to {entityParent.Name}, thus no computation will be done");
            }

            // The plant fallback series is only looked up when the matched system has a plant.
            if (sewageSystemInformation?.WasteWaterTreatmentPlant != null) {
                wwtpYearlyConcentrationTimeSeries = ExtractYearlyConcentrationTimeSeries(entities, sewageSystemInformation.WasteWaterTreatmentPlant);
            }
        }
        
        /// <summary>
        /// Subclasses locate the mapping for tagName and this entity's Id among the entities; a
        /// null result makes OnInitializeSimulation throw.
        /// </summary>
        protected abstract AttachedEntityMapping GetSpecificPollutantMapping(IEnumerable<IEntityBase> entities, string tagName, Guid id);
        
        /// <summary>
        /// Averages one day's samples in [time, time + 1 day). Manual samples win whenever at least
        /// one falls in the day; otherwise measured ones are averaged; otherwise the day is
        /// missing. Example: manual 10 and 14 with measured 20 on the same day give 12.
        /// </summary>
        DataSample<double> ComputeRawDailyConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context) {
            var start = time;
            var end = time.AddDays(1);
             
            // Manual samples are checked first, so any manual value in the day overrides the
            // measured ones.
            var manualSamples = dataSamples.GetNonMissingOrNull(ManualConcentrationTimeSeries);
            if (manualSamples != null) {
                // The day window is half-open: a sample at exactly time + 1 day belongs to the
                // next day.
                var relevantSamples = manualSamples.Where(sample => sample.Time >= start && sample.Time < end);
                if (relevantSamples.Any()) {
                    var averageManualValue = (from sample in relevantSamples
                                              select sample.Value).Average();
                    // Validity and quality are merged from exactly the samples that were averaged.
                    return InfluxDataSampleHelper.CreateRaw<double>(time,
                                                                averageManualValue,
                                                                ComputeMethodHelper.GetMergedValidity(relevantSamples),
                                                                ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(relevantSamples.ToArray()));
                }
            }
            // The measured series may be unassigned, so it is checked before being read.
            if (MeasuredConcentrationTimeSeries != null) {
                var measuredSamples = dataSamples.GetNonMissingOrNull(MeasuredConcentrationTimeSeries);
                if (measuredSamples != null) {

                    var relevantSamples = measuredSamples.Where(sample => sample.Time >= start && sample.Time < end);
                    if (relevantSamples.Any()) {
                        var averageValue = (from sample in relevantSamples
                                            select sample.Value).Average();
                        return InfluxDataSampleHelper.CreateRaw<double>(time,
                                                                averageValue,
                                                                 ComputeMethodHelper.GetMergedValidity(relevantSamples),
                                                                    ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(relevantSamples.ToArray()));
                    };
                }
            }
            // Neither source had a sample inside the day.
            return InfluxDataSampleHelper.CreateMissing<double>(time);
        }

        /// <summary>
        /// Total daily mass is dry plus wet mass at the same time. ComputeMass gives 0 to the side
        /// whose weather does not match, so the sum equals the matching side's mass; for example,
        /// dry 0 and wet 6000 give 6000. If either side is missing, the result is missing.
        /// </summary>
        DataSample<double> ComputeDailyMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context) {
            // Both reads are at time; the daily dry and wet masses share the same local-day
            // period, so their samples align.
            var weatherDailyMassSample = dataSamples.GetNonMissingOrNull(DailyDryWeatherMassTimeSeries, time);
            var wetWeatherDailyMassSample = dataSamples.GetNonMissingOrNull(DailyWetWeatherMassTimeSeries, time);
            if (weatherDailyMassSample != null && wetWeatherDailyMassSample != null) {
                return InfluxDataSampleHelper.CreateRaw<double>(
                             time,
                             weatherDailyMassSample.Value + wetWeatherDailyMassSample.Value,
                             ComputeMethodHelper.GetMergedValidity(weatherDailyMassSample, wetWeatherDailyMassSample),
                            ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(weatherDailyMassSample, wetWeatherDailyMassSample));
            }
            return InfluxDataSampleHelper.CreateMissing<double>(time);
        }

        /// <summary>
        /// The dry and wet variants differ only in the weather flag and in which yearly mass serves
        /// as fallback.
        /// </summary>
        DataSample<double> ComputeDailyDryWeatherMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context) {
            return ComputeMass(dataSamples, time, false, RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, YearlyDryWeatherMassTimeSeries);
        }

        DataSample<double> ComputeDailyWetWeatherMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context) {
            return ComputeMass(dataSamples, time, true, RawDailyConcentrationTimeSeries, RegulatoryVolumeTimeSeries, YearlyWetWeatherMassTimeSeries);
        }

        /// <summary>
        /// Returns 0 when the day's weather differs from wetWeather, otherwise concentration times
        /// volume at time, otherwise the fallback value. Example: on a wet day with concentration
        /// 12 and volume 500, the wet call gives 6000 and the dry call gives 0.
        /// </summary>
        DataSample<double> ComputeMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, bool wetWeather, ScalarTimeSeries concentrationTimeSeries, ScalarTimeSeries volumeTimeSeries, ScalarTimeSeries fallbackTimeSeries = null) {
            // Reads the whole weather window rather than the sample at time, so IsWetWeather can
            // see the state carried in from before the day.
            var weatherSamples = dataSamples.GetNonMissingOrNull(weatherContextForCompute);

            // Without weather samples the day cannot be classified, so the result is missing
            // rather than 0.
            if (weatherSamples == null || weatherSamples.Length == 0) {
                return InfluxDataSampleHelper.CreateMissing<double>(time);
            }

            var weatherIsWetWeatherForCurrentDay = IsWetWeather(weatherSamples, time);

            // A non-matching day yields a real zero, valid and of Value quality, rather than a
            // missing sample, so ComputeDailyMass can still add the two sides.
            if (weatherSamples != null && weatherIsWetWeatherForCurrentDay != wetWeather) {
                return InfluxDataSampleHelper.CreateRaw<double>(time, 0, true, DataSampleQuality.Value);
            }


            var concentrationSample = dataSamples.GetNonMissingOrNull(concentrationTimeSeries, time);
            var volumeSample = dataSamples.GetNonMissingOrNull(volumeTimeSeries, time);
            // Both samples must sit exactly at time; a sample with any other timestamp is treated
            // as absent.
            if (concentrationSample != null && concentrationSample.Time == time && volumeSample != null && volumeSample.Time == time) {
                return InfluxDataSampleHelper.CreateRaw<double>(
                                time,
                                concentrationSample.Value * volumeSample.Value,
                                ComputeMethodHelper.GetMergedValidity(concentrationSample, volumeSample),
                                ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(concentrationSample, volumeSample));
            }
            // The fallback applies only once ExtractYearlyConcentrationTimeSeries has flagged the
            // owner as external to the plant. The yearly dry or wet mass, itself a mean daily
            // mass, then stands for the day with valid Value quality, whatever the source sample's
            // validity.
            if (canUseFallBackValue && fallbackTimeSeries != null) {
                var fallbackSample = dataSamples.GetNonMissingOrNull(fallbackTimeSeries, time);
                if (fallbackSample != null) {
                    return InfluxDataSampleHelper.CreateRaw<double>(
                                 time,
                                  fallbackSample.Value,
                                  true,
                                  DataSampleQuality.Value);
                }
            }
            // No weather-matching product and no usable fallback.
            return InfluxDataSampleHelper.CreateMissing<double>(time);
        }

        /// <summary>
        /// Divides mass by volume when both sit exactly at time and the volume is positive, which
        /// avoids dividing by zero or a negative volume; for example, 6000 / 500 gives 12.
        /// Otherwise a non-missing fallback sample is returned with its own validity and quality.
        /// </summary>
        DataSample<double> ComputeConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, ScalarTimeSeries massTimeSeries, ScalarTimeSeries volumeTimeSeries, ScalarTimeSeries fallbackTimeSeries = null) {

            var massSample = dataSamples.GetNonMissingOrNull(massTimeSeries, time);
            var volumeSample = dataSamples.GetNonMissingOrNull(volumeTimeSeries, time);
            if (massSample != null && massSample.Time == time && volumeSample != null && volumeSample.Time == time && volumeSample.Value > 0) {
                return InfluxDataSampleHelper.CreateRaw<double>(
                              time,
                              massSample.Value / volumeSample.Value,
                              ComputeMethodHelper.GetMergedValidity(massSample, volumeSample),
                              ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(massSample, volumeSample));
            }
            var fallbackSample = dataSamples.GetNonMissingOrNull(fallbackTimeSeries, time);
            if (fallbackSample != null) {
                return InfluxDataSampleHelper.CreateRaw<double>(
                            time,
                            fallbackSample.Value,
                            fallbackSample.IsValid,
                            fallbackSample.Quality);
            }
            return InfluxDataSampleHelper.CreateMissing<double>(time);
        }

        /// <summary>
        /// Divides the yearly mass by the average of the positive volumes in the year that starts at
        /// time. The yearly mass is itself an average daily mass, so this gives a volume-weighted
        /// concentration. For example, days (10 at 100) and (20 at 300) give a mass of 3500 and an
        /// average volume of 200, so 17.5, which equals 7000 / 400.
        /// </summary>
        DataSample<double> ComputeYearConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, ScalarTimeSeries yearlyMassTimeSeries, ScalarTimeSeries volumeTimeSeries) {
            // Only the mass sample at time is used, while the whole volume window is read and then
            // cut to the year below.
            var currentMassSample = dataSamples.GetNonMissingOrNull(yearlyMassTimeSeries, time);
            var volumeSamples = dataSamples.GetNonMissingOrNull(volumeTimeSeries);
            if (currentMassSample != null && volumeSamples != null && volumeSamples.Length > 0) {
                // Zero and negative volumes are dropped before averaging, so days with no volume
                // do not lower the average.
                volumeSamples = volumeSamples.Where(sample => sample.Time >= time && sample.Time < time.AddYears(1)).Where(e => e.Value > 0).ToArray();
                // No positive volume in the year makes the concentration missing instead of
                // dividing by zero.
                if (!volumeSamples.Any()) {
                    return InfluxDataSampleHelper.CreateMissing<double>(time);
                }
                var averageVolume = volumeSamples.Average(e => e.Value);
                if (averageVolume > 0) {
                    // Validity and quality combine the mass sample with every positive volume
                    // sample that entered the average.
                    List<DataSample<double>> concentrationSamples = new List<DataSample<double>>(volumeSamples);
                    concentrationSamples.Add(currentMassSample);

                    if (concentrationSamples.Count == 0) {
                        return InfluxDataSampleHelper.CreateMissing<double>(time);
                    }
                    var validity = ComputeMethodHelper.GetMergedValidity(concentrationSamples);
                    var quality = ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(concentrationSamples);
                    return InfluxDataSampleHelper.CreateRaw<double>(time, currentMassSample.Value / averageVolume, validity, quality);
                }

            }
            return InfluxDataSampleHelper.CreateMissing<double>(time);
        }


        /// <summary>
        /// Yearly mass is the mean of concentration × volume over the days that have both a
        /// concentration and a positive volume at the same timestamp. For example, 1000 and 6000
        /// give 3500. If no day qualifies, the plant's yearly concentration times the average
        /// positive daily volume is returned, with the plant sample's validity and quality.
        /// </summary>
        DataSample<double> ComputeYearlyMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context) {
            // Reads the whole input windows; the year filter is applied below.
            var concentrationSamples = dataSamples.GetNonMissingOrNull(RawDailyConcentrationTimeSeries);
            var dailyVolumeSamples = dataSamples.GetNonMissingOrNull(RegulatoryVolumeTimeSeries);

            // If either input has no non-missing samples, the year is missing before any fallback
            // is tried.
            if (concentrationSamples == null || dailyVolumeSamples == null) {
                return InfluxDataSampleHelper.CreateMissing<double>(time);
            }
            // Only samples within the year that starts at time are counted.
            concentrationSamples = concentrationSamples.Where(sample => sample.Time >= time && sample.Time < time.AddYears(1)).ToArray();
            dailyVolumeSamples = dailyVolumeSamples.Where(sample => sample.Time >= time && sample.Time < time.AddYears(1)).ToArray();

            // nbSum counts the paired days, and sumMass accumulates their concentration times
            // volume.
            int nbSum = 0;
            double sumMass = 0;
            foreach (var concentrationSample in concentrationSamples) {
                // Pairs each concentration with the volume at the same timestamp. SingleOrDefault
                // throws InvalidOperationException if two volume samples share that timestamp, so
                // the volume series must hold at most one sample per time.
                var volumeSample = dailyVolumeSamples.SingleOrDefault(e => e.Time == concentrationSample.Time);
                if (volumeSample != null && volumeSample.Value > 0) {
                    // Example: concentration 10 with volume 100 adds 1000. A day whose volume is 0
                    // or absent is skipped and not counted in nbSum.
                    var currentTotalMass = concentrationSample.Value * volumeSample.Value;
                    sumMass += currentTotalMass;
                    nbSum++;
                }
            }
            if (nbSum > 0) {
                // Validity and quality are merged over all concentration and volume samples of the
                // year, including days that were not paired.
                List<DataSample<double>> availableSamples = new List<DataSample<double>>(concentrationSamples);
                availableSamples.AddRange(dailyVolumeSamples);

                if (availableSamples.Count == 0) {
                    return InfluxDataSampleHelper.CreateMissing<double>(time);
                }

                var validity = ComputeMethodHelper.GetMergedValidity(availableSamples);
                var quality = ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(availableSamples);
                // Dividing by nbSum gives the mean daily mass of the year, not its total.
                return InfluxDataSampleHelper.CreateRaw<double>(time, sumMass / nbSum, validity, quality);
            } else {
                // Fallback for a year with no paired day: plant concentration times the mean
                // positive volume. For example, 15 with volumes 100 and 300 gives 15 × 200 = 3000,
                // keeping the plant sample's validity and quality.
                if (wwtpYearlyConcentrationTimeSeries != null) {
                    var fallbackSample = dataSamples.GetNonMissingOrNull(wwtpYearlyConcentrationTimeSeries, time);
                    var positiveVolumeSamples = dailyVolumeSamples.Where(e => e.Value > 0).ToArray();
                    if (fallbackSample != null && positiveVolumeSamples.Any()) {
                        return InfluxDataSampleHelper.CreateRaw<double>(
                                 time,
                                  fallbackSample.Value * positiveVolumeSamples.Average(e => e.Value),
                                  fallbackSample.IsValid,
                                  fallbackSample.Quality);
                    }
                }
            }
            return InfluxDataSampleHelper.CreateMissing<double>(time);
        }
        
        /// <summary>
        /// Entry points that bind the weather flag for the periodic compute configuration.
        /// </summary>
        DataSample<double> ComputeYearlyDryWeatherMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context) {
            return ComputeYearlyWeatherMass(dataSamples, time, false);
        }

        DataSample<double> ComputeYearlyWetWeatherMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context) {
            return ComputeYearlyWeatherMass(dataSamples, time, true);
        }
        
        /// <summary>
        /// Same averaging as ComputeYearlyMass, but only over days whose weather matches
        /// wetWeather. Its no-data fallback is the same plant value, times the average positive
        /// volume of the days whose weather matches wetWeather.
        /// </summary>
        DataSample<double> ComputeYearlyWeatherMass(TimeSeriesInputsDataSamples dataSamples, DateTime time, bool wetWeather) {
            var concentrationSamples = dataSamples.GetNonMissingOrNull(RawDailyConcentrationTimeSeries);
            var dailyVolumeSamples = dataSamples.GetNonMissingOrNull(RegulatoryVolumeTimeSeries);
            // IsWetWeather takes an array and is called once for every concentration day.
            var weatherSamples = dataSamples.GetNonMissingOrNull(weatherContextForCompute)?.ToArray();

            // Missing weather makes the whole year missing, whereas ComputeMass decides day by
            // day.
            if (concentrationSamples == null || dailyVolumeSamples == null || weatherSamples == null) {
                return InfluxDataSampleHelper.CreateMissing<double>(time);
            }

            // Same half-open year window as in ComputeYearlyMass for concentrations and volumes.
            concentrationSamples = concentrationSamples.Where(sample => sample.Time >= time && sample.Time < time.AddYears(1)).ToArray();
            dailyVolumeSamples = dailyVolumeSamples.Where(sample => sample.Time >= time && sample.Time < time.AddYears(1)).ToArray();
            // Weather samples keep no lower bound, so the last sample before the year start stays
            // available to IsWetWeather's carry-over check on the first day.
            weatherSamples = weatherSamples.Where(sample => sample.Time <= time.AddYears(1)).ToArray();

            int nbSum = 0;
            double sumMass = 0;
            foreach (var concentrationSample in concentrationSamples) {
                // Days are classified by the concentration sample's timestamp, and only days
                // matching wetWeather contribute.
                bool isWetWeather = IsWetWeather(weatherSamples, concentrationSample.Time);
                if (isWetWeather == wetWeather) {
                    // Same one-volume-per-timestamp requirement as in ComputeYearlyMass.
                    var volumeSample = dailyVolumeSamples.SingleOrDefault(e => e.Time == concentrationSample.Time);
                    if (volumeSample != null && volumeSample.Value > 0) {
                        var currentTotalMass = concentrationSample.Value * volumeSample.Value;
                        sumMass += currentTotalMass;
                        nbSum++;
                    }
                }
            }
            // As in ComputeYearlyMass, validity and quality cover every concentration and volume
            // sample of the year, regardless of weather.
            if (nbSum > 0) {
                List<DataSample<double>> availableSamples = new List<DataSample<double>>(concentrationSamples);
                availableSamples.AddRange(dailyVolumeSamples);

                if (availableSamples.Count == 0) {
                    return InfluxDataSampleHelper.CreateMissing<double>(time);
                }

                var validity = ComputeMethodHelper.GetMergedValidity(availableSamples);
                var quality = ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(availableSamples);
                return InfluxDataSampleHelper.CreateRaw<double>(time, sumMass / nbSum, validity, quality);
            } else {
                if (wwtpYearlyConcentrationTimeSeries != null) {
                    var fallbackSample = dataSamples.GetNonMissingOrNull(wwtpYearlyConcentrationTimeSeries, time);
                    // Fallback volumes are restricted to positive days of the requested weather.
                    // For example, plant concentration 15 with dry days of 100 and 300 gives 3000
                    // for the dry year.
                    var positiveVolumeSamples = dailyVolumeSamples.Where(e => e.Value > 0 && IsWetWeather(weatherSamples, e.Time) == wetWeather).ToArray();
                    if (fallbackSample != null && positiveVolumeSamples.Any()) {
                        return InfluxDataSampleHelper.CreateRaw<double>(
                                 time,
                                  fallbackSample.Value * positiveVolumeSamples.Average(e => e.Value),
                                  fallbackSample.IsValid,
                                  fallbackSample.Quality);
                    }
                }
            }
            return InfluxDataSampleHelper.CreateMissing<double>(time);
        }

        /// <summary>
        /// The total, dry and wet yearly concentrations all go through ComputeYearConcentration
        /// with the mass and volume series of the same kind.
        /// </summary>
        DataSample<double> ComputeYearlyConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context) {
            return ComputeYearConcentration(dataSamples, time, YearlyMassTimeSeries, RegulatoryVolumeTimeSeries);
        }

        DataSample<double> ComputeYearlyDryWeatherConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context) {
            return ComputeYearConcentration(dataSamples, time, YearlyDryWeatherMassTimeSeries, RegulatoryDryWeatherVolumeTimeSeries);
        }

        DataSample<double> ComputeYearlyWetWeatherConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IPeriodicComputeContext context) {
            return ComputeYearConcentration(dataSamples, time, YearlyWetWeatherMassTimeSeries, RegulatoryWetWeatherVolumeTimeSeries);
        }

        /// <summary>
        /// The daily concentrations call ComputeConcentration without passing a fallback series.
        /// </summary>
        DataSample<double> ComputeDailyConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context) {
            return ComputeConcentration(dataSamples, time, DailyMassTimeSeries, RegulatoryVolumeTimeSeries);
        }

        DataSample<double> ComputeDailyDryWeatherConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context) {
            return ComputeConcentration(dataSamples, time, DailyDryWeatherMassTimeSeries, RegulatoryDryWeatherVolumeTimeSeries);
        }

        DataSample<double> ComputeDailyWetWeatherConcentration(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context) {
            return ComputeConcentration(dataSamples, time, DailyWetWeatherMassTimeSeries, RegulatoryWetWeatherVolumeTimeSeries);
        }
        
        /// <summary>
        /// A day is wet when any valid, non-missing sample inside [time, time + 1 day) equals 1,
        /// or, failing that, when the latest sample before time equals 1. Example: a 1 late on the
        /// previous evening with no sample during the day makes the day wet.
        /// </summary>
        bool IsWetWeather(DataSample<double>[] samples, DateTime time) {
            var isValidSamples = samples.Where(sample => sample.IsValidAndNotMissing()); ;

            var start = time;
            var end = time.AddDays(1);
            // Wet weather is signalled by a value of exactly 1; any other value counts as dry.
            var result = isValidSamples.Where(sample => sample.Time >= start && sample.Time < end).Any(sample => sample.Value == 1);

            if (!result) {
                // LastOrDefault takes the last match in array order, so this is the latest earlier
                // sample only when the samples are sorted by time.
                var firstSampleOfTheDay = isValidSamples.LastOrDefault(sample => sample.Time <= start);
                // A sample exactly at start was already covered by the in-day test. Only a
                // strictly earlier sample carries wet weather into the day, and a non-1 sample at
                // start ends the carry-over.
                if (firstSampleOfTheDay != null && firstSampleOfTheDay.Time < start) {
                    if (firstSampleOfTheDay.Value == 1) {
                        return true;
                    }
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Builds the regulatory tag from the pollutant and lets the subclass find the matching
        /// mapping for this entity's Id.
        /// </summary>
        private AttachedEntityMapping GetPollutantMapping(IEnumerable<IEntityBase> entities) {
            string tagName = Pollutant.GetRegulatoryTag();
            
            return GetSpecificPollutantMapping(entities, tagName, Id);
        }
    }
#pragma warning restore 618
}
