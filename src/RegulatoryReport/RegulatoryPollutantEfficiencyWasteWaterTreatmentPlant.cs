/*
 * Computes a daily removal efficiency for one pollutant at the waste water treatment plant that is
 * this entity's parent, published as a computed scalar time series. During validation and
 * dependency setup it looks up, by tag, the pollutant entities attached to the plant for each flow
 * type (inflow, outflow, bypass, external inflow, upstream overflows) and keeps them in fields.
 * Dependency setup registers their daily mass, volume and concentration series, plus the plant's
 * available capacity, as inputs of the efficiency series. ComputeEfficiency later reads those same
 * series at each requested time. Because only OnInitializeDependencies sets the owner, every
 * computed value is missing until that call has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.RegulatoryReport
{
    using WasteWaterTreatmentPlant = FendaVia.Influx.Entities.WasteWaterTreatmentPlant;
    /// <summary>
    /// Regulatory report pollutant efficiency for waste water treatment plant.
    /// </summary>
    [DataContract(Namespace = "http://schemas.vendor.example/influx/1.0.0/monitoring")]
    [LocalizableDisplayName(typeof(RegulatoryReportResources), "RegulatoryFlowmeter")]
    public class RegulatoryPollutantEfficiencyWasteWaterTreatmentPlant : InfluxEntity
    {
        #region Private fields

        /// <summary>
        /// Per-flow-type pollutant entities for this pollutant; each stays null when the plant has
        /// no flows of that type or no mapping with the matching tag exists.
        /// </summary>
        private RegulatoryPollutantWasteWaterTreatmentPlant inflow;
        private RegulatoryPollutantWasteWaterTreatmentPlant outflow;
        private RegulatoryPollutantWasteWaterTreatmentPlant bypass;
        private RegulatoryPollutantWasteWaterTreatmentPlant externalInflow;
        private RegulatoryPollutantWasteWaterTreatmentPlant upStreamOverflows;

        /// <summary>
        /// Parent plant, set only in OnInitializeDependencies; ComputeEfficiency returns missing
        /// while it is null.
        /// </summary>
        private WasteWaterTreatmentPlant owner;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="RegulatoryPollutantEfficiencyWasteWaterTreatmentPlant" /> class.
        /// </summary>
        public RegulatoryPollutantEfficiencyWasteWaterTreatmentPlant()
        {
            // The pollutant is persisted through this reference, and the Pollutant property reads
            // and writes its Instance.
            PollutantReference = new EntityReference<RegulatoryPollutant>();
            EfficiencyTimeSeriesReference = new ScalarTimeSeriesReference(true);

            // The efficiency series has no stored data: each value is produced on demand by
            // ComputeEfficiency, which reads the inputs registered in OnInitializeDependencies.
            EfficiencyTimeSeries = new ScalarTimeSeries(new CodedInstantComputeMethod<double>(ComputeEfficiency));
        }

        #endregion

        #region Public properties

        /// <summary>Gets efficiency time series for treatment plant efficiency calculation for pollutant.</summary>
        /// <value>Time series of efficiency for treatment plant efficiency calculation for pollutant.</value>
        public ScalarTimeSeries EfficiencyTimeSeries
        {
            // Backed by the persisted reference, so assigning a series here is what gets
            // serialized as "EfficiencyTimeSeries".
            get => EfficiencyTimeSeriesReference.Instance;
            set => EfficiencyTimeSeriesReference.Instance = value;
        }

        /// <summary>
        /// Gets or sets the pollutant.
        /// </summary>
        /// <value>The pollutant.</value>
        public RegulatoryPollutant Pollutant { get => PollutantReference.Instance; set => PollutantReference.Instance = value; }

        #endregion

        #region Persisted only properties

        /// <summary>
        /// Gets or sets the parameter reference.
        /// </summary>
        /// <value>The parameter reference.</value>
        [DataMember(Name = "Pollutant")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), "Pollutant")]
        private EntityReference<RegulatoryPollutant> PollutantReference { get; set; }

        /// <summary>Gets or sets the efficiency time series reference.</summary>
        /// <value>The efficiency time series reference.</value>
        [DataMember(Name = "EfficiencyTimeSeries")]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(RegulatoryReportResources), "EfficiencyTimeSeries")]
        [RequiredEntityReference]
        [StandardInfluxQuantity(StandardQuantities.FlowConcentration)]
        private ScalarTimeSeriesReference EfficiencyTimeSeriesReference { get; set; }
        #endregion

        #region Validation

        /// <inheritdoc />
        protected override void OnValidate(IObjectValidationContext context)
        {
            base.OnValidate(context);
            // The efficiency series reference is marked required, so a null reference is reported
            // here.
            context.CheckEntityReferenceIsNotNull(this, EfficiencyTimeSeriesReference);
        }

        /// <summary>
        /// Method to allow objects to validate sets of object i.e from the store.
        /// </summary>
        /// <param name="context">Context for the validation</param>
        protected override void OnValidate(IConfigurationVersionObjectValidationContext context)
        {
            base.OnValidate(context);

            // Without a treatment plant parent the flow lookups below cannot run, so validation
            // stops after this error.
            if (Parent is not WasteWaterTreatmentPlant treatmentPlant)
            {
                context.AddError(StringHelper.FormatCurrentUICulture(RegulatoryReportResources.MissingTreatmentPlant, Name));
                return;
            }

            // Only an info message, because ComputeEfficiency treats a missing capacity as a
            // missing result rather than a failure.
            if (treatmentPlant.AvailableCapacityTimeSeries == null)
            {
                context.AddError(new ObjectValidationError(ObjectValidationErrorType.Info, RegulatoryReportResources.ReferenceFlowSeriesNeeded));
            }

            // The per-flow mappings are keyed by pollutant, so they are only looked up when a
            // pollutant is set.
            if (Pollutant == null)
            {
                context.AddError(new ObjectValidationError(ObjectValidationErrorType.Info, RegulatoryReportResources.PolluantNotDefined));
            }
            else
            {
                this.ExtractInputOutputsFromConfiguration(context.EntityStore, treatmentPlant);
            }

            // Efficiency needs a load entering the plant (inflow or external inflow) and a load
            // leaving it (outflow or bypass); for example, a configuration with only an inflow and
            // a bypass passes this check.
            if (((inflow == null) && (externalInflow == null)) || ((outflow == null) && (bypass == null)))
            {
                context.AddError(new ObjectValidationError(ObjectValidationErrorType.Info, RegulatoryReportResources.AtLeastOnInputOneOutputRequired));
            }
        }
        #endregion

        #region Dependencies
        /// <inheritdoc />
        protected override void OnInitializeDependencies(IReadOnlyCollection<EntityBase> entities, ITimeSeriesDependencies dependencies)
        {
            base.OnInitializeDependencies(entities, dependencies);

            // The plant is kept in a field because ComputeEfficiency reads its available capacity
            // series at each time.
            owner =  Parent as WasteWaterTreatmentPlant;
            if (owner == null)
            {
                throw new System.NotSupportedException($"No treatment plant was found for entity \"{Name}\" and tag \"RegulatoryReports\"");
            }

            // Fills the flow fields that ComputeEfficiency relies on, using the full entity set of
            // this configuration.
            this.ExtractInputOutputsFromConfiguration(entities, owner);

            // These are the series that ComputeEfficiency reads, so the two lists must change
            // together. An entry is null when its flow type has no mapping.
            List<ScalarTimeSeries> timeSeriesList = new List<ScalarTimeSeries>()
                {
                    inflow?.DailyMassTimeSeries,
                    outflow?.DailyMassTimeSeries,
                    bypass?.DailyMassTimeSeries,
                    externalInflow?.DailyMassTimeSeries,
                    upStreamOverflows?.DailyMassTimeSeries,
                    upStreamOverflows?.DailyVolumeTimeSeries,
                    inflow?.DailyVolumeTimeSeries,
                    inflow?.DailyConcentrationTimeSeries,
                    owner.AvailableCapacityTimeSeries
                };

            if (timeSeriesList.Count > 0)
            {
                dependencies.RegisterNonNullTimeSeries(
                    EfficiencyTimeSeries,
                    timeSeriesList.ToArray());
                return;
            }

            EfficiencyTimeSeries.IsDisabled = true;
        }
        #endregion

        #region Aggregation methods

        /// <summary>
        /// Extract inputs and outputs from regulatory reports for pollutant.
        /// </summary>
        /// <param name="entities">Entities in configuration</param>
        /// <param name="owner">Treatment plant</param>
        private void ExtractInputOutputsFromConfiguration(IReadOnlyCollection<IEntityBase> entities, WasteWaterTreatmentPlant owner)
        {
            // A null plant leaves all flow fields unchanged.
            if (owner == null)
            {
                return;
            }

            // A flow type is looked up only when the plant has flows of that type. Otherwise the
            // field keeps whatever value it already had.
            if(owner.Inflows.Count > 0)
            {
                // GetPollutantMapping uses SingleOrDefault, so two matching mappings for one flow
                // type throw instead of one being chosen.
                inflow = this.GetPollutantMapping(entities.OfType<EntityBase>(), owner, FlowType.Inflow, Pollutant);
            }

            if (owner.Outflows.Count > 0)
            {
                outflow = this.GetPollutantMapping(entities.OfType<EntityBase>(), owner, FlowType.Outflow, Pollutant);
            }

            if (owner.ByPasses.Count > 0)
            {
                bypass = this.GetPollutantMapping(entities.OfType<EntityBase>(), owner, FlowType.ByPass, Pollutant);
            }

            if (owner.ExternalInflows.Count > 0)
            {
                externalInflow = this.GetPollutantMapping(entities.OfType<EntityBase>(), owner, FlowType.ExternalInflow, Pollutant);
            }

            if (owner.UpStreamOverflows.Count > 0)
            {
                upStreamOverflows = this.GetPollutantMapping(entities.OfType<EntityBase>(), owner, FlowType.UpstreamOverflow, Pollutant);
            }
        }

        /// <summary>
        /// Computes the efficiency.
        /// </summary>
        /// <param name="dataSamples">The time series input data samples.</param>
        /// <param name="time">The time at which a value is requested.</param>
        /// <param name="context">Context for the computation</param>
        /// <returns>
        /// Data sample for the aggregation between  start time and end time, or <see langword="null" /> if data samples
        /// are missing.
        /// </returns>
        private DataSample<double> ComputeEfficiency(TimeSeriesInputsDataSamples dataSamples, DateTime time, IInstantComputeContext context)
        {
            // Inflow and outflow loads are the only mandatory terms of the ratio below. Without
            // them, or before dependency setup has set the owner, the sample is marked missing.
            if ((inflow == null) || (outflow == null) || (owner == null))
            {
                return InfluxDataSampleHelper.CreateMissing<double>(time);
            }

            var availableCapacity = dataSamples.GetNonMissingOrNull(owner.AvailableCapacityTimeSeries, time);
            var waterInflow = dataSamples.GetNonMissingOrNull(inflow.DailyVolumeTimeSeries, time);

            // Capacity and inflow volume decide how the upstream overflow load is counted, so
            // neither of them may be absent.
            if((availableCapacity == null) || availableCapacity.IsMissing || waterInflow == null || waterInflow.IsMissing)
            {
                return InfluxDataSampleHelper.CreateMissing<double>(time);
            }

            // Available capacity is turned from a per-second rate into a daily volume. For
            // example, 0.5 per second gives 0.5 × 86400 = 43200 per day.
            var currentDayCapacity = availableCapacity.Value * 3600 * 24;
            var upStreamOverflowVolume = dataSamples.GetNonMissingOrNull(upStreamOverflows?.DailyVolumeTimeSeries, time);
            // An absent or missing upstream overflow volume counts as zero, so it never blocks the
            // result.
            var upStreamOverflowVolumeValue = (upStreamOverflowVolume == null) || (upStreamOverflowVolume.IsMissing) ? 0 : upStreamOverflowVolume.Value;

            //Loads
            var inflowLoad = dataSamples.GetNonMissingOrNull(inflow.DailyMassTimeSeries, time);
            var outflowLoad = dataSamples.GetNonMissingOrNull(outflow.DailyMassTimeSeries, time);

            // The two mandatory loads are added even when null, so that the null check below turns
            // any gap in them into a missing result. Optional terms are added only when present.
            var validitySources = new List<DataSample<double>>() { inflowLoad, outflowLoad };

            var bypassLoad = dataSamples.GetNonMissingOrNull(bypass?.DailyMassTimeSeries, time);

            // Bypass and external inflow are optional: when absent they add 0 to the ratio and
            // take no part in validity or quality.
            var bypassLoadValue = 0d;
            if (bypassLoad.IsValidAndNotMissing())
            {
                bypassLoadValue = bypassLoad.Value;
                validitySources.Add(bypassLoad);
            }

            var externalInflowLoad = dataSamples.GetNonMissingOrNull(externalInflow?.DailyMassTimeSeries, time);
            var externalInflowLoadValue = 0d;
            if (externalInflowLoad.IsValidAndNotMissing())
            {
                externalInflowLoadValue = externalInflowLoad.Value;
                validitySources.Add(externalInflowLoad);
            }

            var overflowLoadValue = 0d;
            // If the upstream overflow volume would have fit into the remaining capacity, its full
            // measured load counts as a load the plant should have treated. For example, a
            // capacity of 1000 with an inflow of 700 and an overflow of 200 gives 900 ≤ 1000.
            if (upStreamOverflowVolumeValue + waterInflow.Value <= currentDayCapacity)
            {
                var overflowLoad = dataSamples.GetNonMissingOrNull(upStreamOverflows?.DailyMassTimeSeries, time);
                if (overflowLoad.IsValidAndNotMissing())
                {
                    overflowLoadValue = overflowLoad.Value;
                    validitySources.Add(overflowLoad);
                }
            }
            else if (waterInflow.Value < currentDayCapacity)
            {
                var concentrationInflow = dataSamples.GetNonMissingOrNull(inflow.DailyConcentrationTimeSeries, time);

                if (concentrationInflow.IsValidAndNotMissing())
                {
                    overflowLoadValue = (currentDayCapacity - waterInflow.Value) * concentrationInflow.Value;
                    validitySources.Add(concentrationInflow);
                }
            }

            // Only the mandatory inflow and outflow loads can be null at this point, since the
            // optional samples were added only when valid.
            if (validitySources.Any(sample => sample == null))
            {
                return InfluxDataSampleHelper.CreateMissing<double>(time);
            }

            // The efficiency is one minus the fraction of load that leaves. For example, with an
            // inflow of 100, an outflow of 10, a bypass of 5, an overflow of 20 and no external
            // inflow, the result is 1 − 35/120 ≈ 0.708.
            var value = 1 - ((outflowLoad.Value + overflowLoadValue + bypassLoadValue) / (inflowLoad.Value + overflowLoadValue + externalInflowLoadValue));

            // Validity and quality are merged only from the samples that fed the formula, so
            // unused optional series do not degrade the result.
            var validity = ComputeMethodHelper.GetMergedValidity(validitySources);
            var quality = ComputeMethodHelper.ComputeDefaultDataSampleQualityMethod(validitySources.ToArray());
            return InfluxDataSampleHelper.CreateRaw(time, value, validity, quality);
        }

        /// <summary>
        /// Gets the regulatory report waste water mapping.
        /// </summary>
        /// <param name="entities">Entities in configuration</param>
        /// <param name="owner">Owner for regulatory report</param>
        /// <param name="flowType">Flow type</param>
        /// <param name="pollutant">Pollutant</param>
        /// <returns>Regulatory reporting mapping</returns>
        private RegulatoryPollutantWasteWaterTreatmentPlant GetPollutantMapping(IEnumerable<EntityBase> entities, EntityBase owner, FlowType flowType, RegulatoryPollutant pollutant)
        {
            // Mappings are found by a tag built from the flow type and the pollutant, so each pair
            // has its own mapping per plant.
            var tag = RegulatorEntityExtension.GetWWTPRegulatoryPollutantWithFlowTypeTag(flowType, pollutant);

            // Besides the tag, the mapping must be owned by this plant. SingleOrDefault returns
            // null when nothing matches and throws on duplicates.
            return entities.OfType<AttachedEntityMapping<RegulatoryPollutantWasteWaterTreatmentPlant>>().SingleOrDefault(mapping => mapping.Tag == tag && mapping.OwnerEntity == owner)?.AttachedEntity as RegulatoryPollutantWasteWaterTreatmentPlant;
        }

        /// <summary>
        /// Gets the <see cref="WasteWaterTreatmentPlant"/> mapping.
        /// </summary>
        /// <param name="entities">Candidate entities</param>
        /// <returns>Matching mapping</returns>
        private AttachedEntityMapping<WasteWaterTreatmentPlant> GetMapping(IEnumerable<EntityBase> entities) =>
            entities.OfType<AttachedEntityMapping<WasteWaterTreatmentPlant>>().SingleOrDefault(mapping => (mapping.AttachedEntityId == Id) && (mapping.Tag == RegulatorEntityExtension.RegulatoryTag));
    }
    #endregion
}
