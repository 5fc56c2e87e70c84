/*
 * Defines the sewage-system entity that ties sewer overflows, regulatory pollutants, one
 * wastewater treatment plant and weather and event time series together. Most public properties
 * forward to reference or collection objects, which are the members actually serialized under the
 * public names. On save, each overflow and the plant are asked to get or create regulatory
 * information for the system's pollutants, or for an overflow's own valid pollutant subset.
 * Validation checks each overflow extension against the pollutant collection and rejects an
 * overflow or plant already claimed by another sewage system.
 */
namespace FendaVia.Influx.Monitoring.RegulatoryReport
{
    using FendaVia.Em2s;
    using FendaVia.Em2s.Configuration;
    using FendaVia.Em2s.TimeSeries;
    using FendaVia.Influx.DataLogger.Configuration;
    using FendaVia.Influx.Entities;
    using FendaVia.Influx.Monitoring.RegulatoryReport.Entities;
    using FendaVia.Influx.Monitoring.RegulatoryReport.EntitiesExtension;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Representation of a sewage system.
    /// </summary>
    [Obsolete]	
    [DataContract(Namespace = "http://schemas.vendor.example/influx/1.0.0/monitoring")]
    [LocalizableDisplayNameAttribute(typeof(RegulatoryReportResources), "SewageSystem")]
    public class SewageSystem : InfluxEntity,
        ISewageSystemInformationHolder,
        IWeatherInformationHolder,
        IContextualValidatableObject
    {
        /// <summary>
        /// Shared by all instances; used only to log an overflow whose overriding pollutants are
        /// not all part of this system's pollutants.
        /// </summary>
        private static readonly TraceSource traceSource = Consts.CreateTraceSource();
        #region Ctors/Dtors

        /// <summary>
        /// Constructor.
        /// </summary>
        public SewageSystem() : base()
        {
            // Every reference and collection is created up front because the forwarding properties
            // dereference them without null checks.
            this.WeatherContextTimeSeriesReference = new ScalarTimeSeriesReference();
            this.EventTimeSeriesReference = new ScalarTimeSeriesReference();
            this.Overflows = new List<SewerOverflowBaseExtension>();
            this.PollutantsCollection = new EntityCollection<RegulatoryPollutant>();
            this.WasteWaterTreatmentPlantReference = new EntityReference<WasteWaterTreatmentPlant>();
        }
        #endregion Ctors/Dtors

        #region Properties

        /// <summary>
        /// Weather time series.
        /// </summary>
        [ShowTimeSeriesInHierarchyAttribute]
        public ScalarTimeSeries WeatherContextTimeSeries
        {
            // Reads and writes go to the reference's Instance; the data contract stores the
            // reference under the name WeatherContextTimeSeries, not this property.
            get { return this.WeatherContextTimeSeriesReference.Instance; }
            set { this.WeatherContextTimeSeriesReference.Instance = value; }
        }

        /// <summary>
        /// The event time series for interruption.
        /// </summary>
        [ShowTimeSeriesInHierarchyAttribute]
        public ScalarTimeSeries EventTimeSeries
        {
            get { return this.EventTimeSeriesReference.Instance; }
            set { this.EventTimeSeriesReference.Instance = value; }
        }

        /// <summary>
        /// The wastewater treatment plant.
        /// </summary>
        public WasteWaterTreatmentPlant WasteWaterTreatmentPlant
        {
            get
            {
                return this.WasteWaterTreatmentPlantReference.Instance;
            }
            set
            {
                this.WasteWaterTreatmentPlantReference.Instance = value;
            }
        }

        /// <inheritdoc />
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(Overflows))]
        public List<SewerOverflowBaseExtension> Overflows { get; set; }

        /// <inheritdoc />    
        public IList<RegulatoryPollutant> Pollutants
        {
            // Returns the inner list of the entity collection, so callers edit the pollutants in
            // place; there is no setter.
            get { return this.PollutantsCollection.Collection; }
        }

        #endregion Properties

        #region Private Properties

        /// <summary>
        /// The reference to the wastewater treatment plant.
        /// </summary>
        [DataMember(Name = nameof(WasteWaterTreatmentPlant))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(WasteWaterTreatmentPlant))]
        [RequiredEntityReference]
        internal EntityReference<WasteWaterTreatmentPlant> WasteWaterTreatmentPlantReference { get; set; }

        /// <summary>
        /// The collection of pollutants.
        /// </summary>
        [DataMember(Name = nameof(Pollutants))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(Pollutants))]
        private EntityCollection<RegulatoryPollutant> PollutantsCollection { get; set; }

        /// <summary>
        /// The reference to the weather time series.
        /// </summary>
        [DataMember(Name = nameof(WeatherContextTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(WeatherContextTimeSeries))]
        [RequiredEntityReference]
        private ScalarTimeSeriesReference WeatherContextTimeSeriesReference { get; set; }

        /// <summary>
        /// The reference to the event interruption time series.
        /// </summary>
        [DataMember(Name = nameof(EventTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), nameof(EventTimeSeries))]
        private ScalarTimeSeriesReference EventTimeSeriesReference { get; set; }

        #endregion Private Properties

        #region Methods
        /// <inheritdoc cref="InfluxEntity.OnSaveInfluxEntity" />
        protected override void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
        {
            base.OnSaveInfluxEntity(context);

            // Resolved once through the repository and materialized, so the per-overflow Id
            // comparisons below do not re-run the query.
            var pollutants = context.Repository.GetRepositoryEntities(this.PollutantsCollection).ToArray();

            foreach (var overflowExtension in this.Overflows)
            {
                var overflow = overflowExtension.GetOverflow(context.Repository);
                // An override counts only when the flag is set and at least one pollutant is
                // listed; a null or empty list falls back to the system-wide pollutants.
                bool pollutantConfigured = overflowExtension.Pollutants != null && overflowExtension.Pollutants.Any();
                if (overflowExtension.OverrideConfiguration && pollutantConfigured)
                {
                    var overflowExtensionPollutants = overflowExtension.GetPollutants(context.Repository);

                    // Subset check by Id: with system pollutants {A, B}, an overflow listing {A}
                    // gets information for A only, while one listing {A, C} fails and gets no
                    // information at all.
                    if (overflowExtensionPollutants.All(op => pollutants.Any(p => p.Id == op.Id)))
                    {
                        overflow.GetOrCreateRegulatoryInformation(context, overflowExtensionPollutants);
                    }
                    else
                    {
                        // The failure is only traced; the save goes on with the remaining
                        // overflows and the plant.
                        traceSource.TraceError(string.Format(RegulatoryReportResources.OverflowPollutantsMustBeValid, overflow.Name));
                    }
                }
                else
                {
                    overflow.GetOrCreateRegulatoryInformation(context, pollutants);
                }
            }

            // The plant is fetched from the repository by Id rather than taken from the
            // reference's Instance; a missing reference or Id skips the plant entirely.
            var wwtp = this.WasteWaterTreatmentPlantReference?.Id != null ? context.Repository.Get<WasteWaterTreatmentPlant>(this.WasteWaterTreatmentPlantReference.Id.Value) : null;
            // The plant always receives the full system pollutant list, regardless of any overflow
            // overrides.
            wwtp?.GetOrCreateRegulatoryInformation(context, pollutants);
        }

        #endregion Methods

        #region Validation

        /// <inheritdoc/>
        public void Validate(IObjectValidationContext context)
        {
            // Each overflow extension validates itself against this system's pollutant collection,
            // which is where an invalid override would be reported.
            foreach (var overflow in this.Overflows)
            {
                overflow.Validate(context, this.PollutantsCollection);
            }
        }

        /// <inheritdoc />  
        protected override void OnValidate(IConfigurationVersionObjectValidationContext context)
        {
            // Any exception from either uniqueness check becomes a validation error on this
            // entity; if the first check throws, the plant check does not run.
            try
            {
                this.CheckSewerOverflowAssignationUnicity(context);
                this.CheckWasteWaterTreatmentPlantAssignationUnicity(context);
            }
            catch (Exception ex)
            {
                context.AddValidationExceptionError(this, ex);
            }
        }

        private void CheckSewerOverflowAssignationUnicity(IConfigurationVersionObjectValidationContext context)
        {
            // Other sewage systems are identified by Id, so this entity's own stored copy is never
            // compared with itself.
            var eligibleSewageSystems = from s in context.EntityStore.GetAll<SewageSystem>()
                                        where s.Id != this.Id
                                        select s;

            List<SewerOverflowBase> eligibleSewageSystemOverflows = new List<SewerOverflowBase>();
            // Collects the resolved overflows of every other system, matched against all overflows
            // in the entity store.
            eligibleSewageSystemOverflows.AddRange(eligibleSewageSystems.SelectMany(ess => ess.Overflows.GetOverflows(context.EntityStore.GetAll<SewerOverflowBase>())));

            // One error is added per overflow of this system whose Id appears in any other system,
            // even if several other systems list it.
            foreach (SewerOverflowBase overflow in this.Overflows.GetOverflows(context.EntityStore.GetAll<SewerOverflowBase>()).Where(o => eligibleSewageSystemOverflows.Any(e => e.Id == o.Id)))
            {
                context.AddError(new ObjectValidationError(
                    ObjectValidationErrorType.DataBaseError,
                    string.Format(RegulatoryReportResources.SewerOverflowDefinedInMultipleSewageSystems, $@"[{overflow.Name}]")));
            }
        }

        private void CheckWasteWaterTreatmentPlantAssignationUnicity(IConfigurationVersionObjectValidationContext context)
        {
            // A system without a plant has nothing to conflict with.
            if (this.WasteWaterTreatmentPlant == null)
            {
                return;
            }
            // Only other systems that have a plant are compared, by plant Id, so at most one error
            // results however many systems share the plant.
            bool alreadyExists = context.EntityStore.GetAll<SewageSystem>()
                                        .Where(s => s.Id != this.Id && s.WasteWaterTreatmentPlant != null)
                                        .Any(s => s.WasteWaterTreatmentPlant.Id == this.WasteWaterTreatmentPlant.Id);
            if (alreadyExists)
            {
                context.AddError(new ObjectValidationError(
                    ObjectValidationErrorType.DataBaseError,
                    string.Format(RegulatoryReportResources.WasteWaterTreatmentPlantDefinedInMultipleSewageSystems, $"[{this.WasteWaterTreatmentPlant.Name}]")));
            }
        }
        #endregion Validation
    }
}
