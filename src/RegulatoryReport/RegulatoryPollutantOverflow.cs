/*
 * Exposes the regulatory overflow linked to the parent sewer overflow as the volume and weather
 * series of a pollutant attached entity. The linked overflow is found through a mapping that is
 * owned by the parent and carries the regulatory tag. Both dependency initialization and
 * simulation initialization resolve it, and each throws if no such mapping exists. The overridden
 * series properties read that resolved overflow, so they can be used only after one of these
 * initialization steps has run.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Monitoring.RegulatoryReport
{
    /// <summary>
    /// Regulatory report pollutant overflow.
    /// </summary>
    [DataContract(Namespace = "http://schemas.vendor.example/influx/1.0.0/monitoring")]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "RegulatoryPollutantOverflow")]
    public class RegulatoryPollutantOverflow : RegulatoryPollutantAttachedEntity<SewerOverflowBase>
    {
        #region Private fields

        private static readonly TraceSource TraceSource = Consts.CreateTraceSource();

        /// <summary>
        /// Set only by the initialization methods; the series overrides dereference it directly.
        /// </summary>
        private RegulatoryOverflow regulatoryOverflow;

        #endregion

        #region Public implementations
        /// <inheritdoc />
        public override ScalarTimeSeries RegulatoryDryWeatherVolumeTimeSeries => regulatoryOverflow.DryWeatherOverflowVolumeTimeSeries;

        /// <inheritdoc />
        public override ScalarTimeSeries RegulatoryWetWeatherVolumeTimeSeries => regulatoryOverflow.WetWeatherOverflowVolumeTimeSeries;

        /// <inheritdoc />
        public override ScalarTimeSeries RegulatoryVolumeTimeSeries => regulatoryOverflow.OverflowVolumeTimeSeries;

        /// <inheritdoc />
        public override ScalarTimeSeries WeatherSeries => regulatoryOverflow.WeatherContextTimeSeries;
        #endregion

        #region Initialization
        /// <inheritdoc />
        protected override AttachedEntityMapping GetSpecificPollutantMapping(IEnumerable<IEntityBase> entities, string tagRegex, System.Guid id)
        {
            // Matches on exact tag equality and on this entity's Id. SingleOrDefault returns null
            // when nothing matches and throws on duplicates.
            return entities.OfType<AttachedEntityMapping<RegulatoryPollutantOverflow>>().SingleOrDefault(mapping => mapping.Tag == tagRegex && mapping.AttachedEntityId == Id);
        }

        #endregion

        #region Dependencies
        /// <inheritdoc />
        protected override void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesDependencies dependencies)
        {
            var mapping = this.GetMapping(entities);
            if (mapping == null)
            {
               throw new System.NotSupportedException($"No attached entity was found for entity \"{Name}\" and tag \"RegulatoryReports\"");
            }

            // The overflow is resolved before the base call, so the series overrides can be used
            // from that point on.
            regulatoryOverflow = mapping.Entity;
            base.OnInitializeDependencies(entities, dependencies);
        }
        #endregion

        #region Simulation
        /// <inheritdoc />
        protected override void OnInitializeSimulation(SimulationInitializationContext context)
        {
            // Here the base runs first and the overflow is resolved afterwards, from the
            // simulation's entity store.
            base.OnInitializeSimulation(context);
            var mapping = this.GetMapping(context.EntityStore.Entities);
            if (mapping == null)
            {
                throw new System.NotSupportedException($"No attached entity was found for entity \"{Name}\" and tag \"RegulatoryReports\"");
            }

            regulatoryOverflow = mapping.Entity;
        }
        #endregion

        #region Validation

        /// <inheritdoc />
        protected override void OnValidate(IObjectValidationContext context)
        {
            base.OnValidate(context);
        }
        #endregion

        #region Aggregation methods

        /// <summary>
        /// Gets the <see cref="RegulatoryOverflow"/> mapping.
        /// </summary>
        /// <param name="entities">Candidate entities</param>
        /// <returns>Matching mapping</returns>
        private AttachedEntityMapping<RegulatoryOverflow> GetMapping(IEnumerable<EntityBase> entities) =>
            entities.OfType<AttachedEntityMapping<RegulatoryOverflow>>().SingleOrDefault(mapping => (mapping.OwnerEntity == Parent) && (mapping.Tag == RegulatorEntityExtension.RegulatoryTag));
        #endregion
    }
}
