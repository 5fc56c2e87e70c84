/*
 * Holds the regulatory-report settings attached to a collection sewage system: an enable flag,
 * weather-context and event time series, a treatment plant, per-overflow extensions and a
 * pollutant list. Each link is persisted through a reference wrapper, and a public property
 * exposes the resolved instance. Validate reports configuration errors only when reporting is
 * enabled, and it hands each overflow the system-level pollutant collection for its own checks. On
 * save, when enabled, it fills a missing weather series from an attached mapping, then creates
 * regulatory information on each overflow and on the plant, using pollutants resolved once from
 * the repository.
 */
using System.Diagnostics;
using System.Runtime.Serialization;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.RegulatoryReport.EntitiesExtension;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s;
using System.Linq;
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.RegulatoryReport.Entities
{
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "CollectionSewageSystemRegulatoryProperties")]
    [DataContract(Namespace = "http://schemas.example/influx/1.0.0/monitoring")]
    public class CollectionSewageSystemRegulatoryProperties : InfluxAttachedProperty<CollectionSewageSystem>, ISewageSystemInformationHolder, IWeatherInformationHolder, IContextualValidatableObject
    {
        static readonly TraceSource traceSource = Consts.CreateTraceSource();

        /// <summary>
        /// Creates every wrapper and list up front, so the property getters, Validate and the save
        /// path can dereference them without null checks; reporting starts disabled.
        /// </summary>
        public CollectionSewageSystemRegulatoryProperties()
        {
            Enable = false;
            Overflows = new List<SewerOverflowBaseExtension>();
            WeatherContextTimeSeriesReference = new ScalarTimeSeriesReference();
            EventTimeSeriesReference = new ScalarTimeSeriesReference();
            PollutantsCollection = new EntityCollection<RegulatoryPollutant>();
            WasteWaterTreatmentPlantReference = new EntityReference<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>();

        }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), "Enable")]
        public bool Enable { get; set; }

        /// <summary>
        /// Serialized under the public property's name, so stored data is keyed as
        /// WasteWaterTreatmentPlant while the wrapper itself stays internal.
        /// </summary>
        [DataMember(Name = nameof(WasteWaterTreatmentPlant))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), "WasteWaterTreatmentPlant")]
        internal EntityReference<FendaVia.Influx.Entities.WasteWaterTreatmentPlant> WasteWaterTreatmentPlantReference { get; set; }

        /// <summary>
        /// Private wrapper persisted under the name of the public WeatherContextTimeSeries
        /// property, which reads and writes its Instance.
        /// </summary>
        [DataMember(Name = nameof(WeatherContextTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), "WeatherContextTimeSeries")]
        ScalarTimeSeriesReference WeatherContextTimeSeriesReference { get; set; }

        [ShowTimeSeriesInHierarchy]
        public ScalarTimeSeries WeatherContextTimeSeries
        {
            get => WeatherContextTimeSeriesReference.Instance;
            set => WeatherContextTimeSeriesReference.Instance = value;
        }

        [DataMember(Name = nameof(EventTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), "EventTimeSeries")]
        ScalarTimeSeriesReference EventTimeSeriesReference { get; set; }

        [ShowTimeSeriesInHierarchy]
        public ScalarTimeSeries EventTimeSeries
        {
            get => EventTimeSeriesReference.Instance;
            set => EventTimeSeriesReference.Instance = value;
        }

        public FendaVia.Influx.Entities.WasteWaterTreatmentPlant WasteWaterTreatmentPlant
        {
            get => WasteWaterTreatmentPlantReference.Instance;
            set => WasteWaterTreatmentPlantReference.Instance = value;
        }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), "Overflows")]
        public List<SewerOverflowBaseExtension> Overflows { get; set; }

        [DataMember(Name = nameof(Pollutants))]
        [ConfigurationPersistable]        
        [LocalizableDisplayName(typeof(RegulatoryReportResources), "Pollutants")]
        EntityCollection<RegulatoryPollutant> PollutantsCollection { get; set; }

        /// <summary>
        /// Returns the wrapper's own list, so items added through this property land in the
        /// persisted collection.
        /// </summary>
        public IList<RegulatoryPollutant> Pollutants => PollutantsCollection.Collection;

        public void Validate(IObjectValidationContext context)
        {
            if(Enable)
            {
                // Tests the stored Id rather than the resolved instance.
                if (!WeatherContextTimeSeriesReference.Id.HasValue)
                {
                    context.AddError(new ObjectValidationError(ObjectValidationErrorType.InvalidProperty, RegulatoryReportResources.WeatherContextRequired));
                }
                // A plant is required only when at least one pollutant is configured; with an
                // empty list, a missing plant is accepted.
                if (Pollutants.Count > 0)
                {
                    if (!WasteWaterTreatmentPlantReference.Id.HasValue)
                    {
                        context.AddError(new ObjectValidationError(ObjectValidationErrorType.InvalidProperty, RegulatoryReportResources.WWTPRequired));
                    }
                }
                foreach (var overflow in Overflows)
                {
                    // Each overflow checks its override pollutants against this system-level
                    // collection.
                    overflow.Validate(context, PollutantsCollection);
                }
            }
        }

        protected override void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
        {
            base.OnSaveInfluxEntity(context);

            if (Enable)
            {
                // With no weather series configured, takes the attached mapping tagged
                // "WetWeather"; it stays null when no mapping has that tag, and SingleOrDefault
                // throws when more than one does.
                if(!WeatherContextTimeSeriesReference.Id.HasValue)
                {
                    var mappigs = context.GetAttachedScalarTimeSeriesMapping(Entity);
                    WeatherContextTimeSeries = mappigs.SingleOrDefault(mapping => mapping.Tag == "WetWeather")?.TimeSeries;
                }
                // When there is neither a plant reference nor any overflow, nothing further is
                // created.
                if (!WasteWaterTreatmentPlantReference.Id.HasValue && Overflows.Count == 0) return;

                var repo = context.Repository;

                // Resolved once, then shared by the overflow loop and the plant below.
                var pollutants = repo.GetRepositoryEntities(PollutantsCollection);

                foreach (var overflow in Overflows)
                {
                    var dbOverflow = overflow.GetOverflow(context.Repository);
                    // The override path needs both the flag and at least one listed pollutant;
                    // otherwise the overflow falls back to the system-level list.
                    var overridePollutant = overflow.Pollutants is not null && overflow.Pollutants.Any();

                    if (overflow.OverrideConfiguration && overridePollutant)
                    {
                        var overflowPollutants = overflow.GetPollutants(repo);

                        // Overrides must be a subset of the system pollutants. Example: with
                        // system pollutants {1,2}, an override of {2} is accepted. An override of
                        // {3} only traces an error and skips that overflow, and saving goes on
                        // with the next one.
                        if (overflowPollutants.All(op => pollutants.Any(p => p.Id == op.Id)))
                        {
                            dbOverflow.GetOrCreateRegulatoryInformation(context, overflowPollutants);
                        }
                        else
                        {
                            traceSource.TraceError(string.Format(RegulatoryReportResources.OverflowPollutantsMustBeValid, dbOverflow.Name));
                        }
                    }
                    else
                    {
                        dbOverflow.GetOrCreateRegulatoryInformation(context, pollutants);
                    }
                   
                }

                if (WasteWaterTreatmentPlantReference.Id.HasValue)
                {
                    // Uses the already-attached instance if there is one, otherwise loads the
                    // plant by Id; if nothing is found, the null-conditional skips creation.
                    var wwtp = WasteWaterTreatmentPlant ?? repo.Get<FendaVia.Influx.Entities.WasteWaterTreatmentPlant>(WasteWaterTreatmentPlantReference.Id.Value);
                    wwtp?.GetOrCreateRegulatoryInformation(context, pollutants);
                }

            }

        }
    }
}
