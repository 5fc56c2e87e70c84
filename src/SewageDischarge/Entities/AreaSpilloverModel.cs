/*
 * Defines a scheduled spillover model that computes spilled flow and volume series for target
 * areas, with the work done by an executor it owns. The scheduler calls Execute, which runs
 * ExecuteTask inside a wrapper that saves execution and fault series. ExecuteTask takes this
 * model's pending tracker change set and, only if there are changes, runs the executor's
 * asynchronous computation to completion, then commits the set. RegisterTrackerDependencies and
 * the change lookup share the model Id as their tracker key. Validation warns, without failing,
 * when all six computation flags are off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Influx.Entities.Models;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Execution.TasksManagement;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.SewageDischarge.Execute;

namespace FendaVia.Influx.Monitoring.SewageDischarge.Entities
{
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.AreaSpilloverModel))]
    public class AreaSpilloverModel : Model, IScheduledTask
    {
        /// <summary>
        /// Built in the constructor with a back-reference to this model. It supplies the target
        /// area ids, the tracker dependencies and the series computation.
        /// </summary>
        private readonly AreaSpilloverModelExecutor modelExecutor;

        public AreaSpilloverModel()
        {
            // Every instance gets this same fixed Id. Tracker dependencies are registered and
            // changes are read under it, so both sides must keep using the same key.
            Id = Guid.Parse("9977181E-B94B-406A-A34E-59C6FCD23C66");
            modelExecutor = new AreaSpilloverModelExecutor(this);
        }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.ForecastHorizon))]
        [PositiveValue(false)]
        public TimeSpan ForecastHorizon { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.InfluxScheduler))]
        [Required]
        public InfluxSchedulerConfiguration InfluxScheduler { get; set; }

        /// <summary>
        /// The six flags form pairs for sewer network, storm water and water resource: one measured
        /// flag and one model-only flag each. Each pair reuses the same two display-name resources.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.FlowAndVolumeComputationEnabled))]
        public bool SewerNetworkFlowAndVolumeComputationEnabled { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.ModelOnlyFlowAndVolumeComputationEnabled))]
        public bool SewerNetworkModelOnlyFlowAndVolumeComputationEnabled { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.FlowAndVolumeComputationEnabled))]
        public bool StormWaterFlowAndVolumeComputationEnabled { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.ModelOnlyFlowAndVolumeComputationEnabled))]
        public bool StormWaterModelOnlyFlowAndVolumeComputationEnabled { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.FlowAndVolumeComputationEnabled))]
        public bool WaterResourceFlowAndVolumeComputationEnabled { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(SewageDischargeResources), nameof(SewageDischargeResources.ModelOnlyFlowAndVolumeComputationEnabled))]
        public bool WaterResourceModelOnlyFlowAndVolumeComputationEnabled { get; set; }

        [ExcludeFromCodeCoverage]
        public override IReadOnlyList<ITimeSeriesBase> GetOutputTimeSeries(IExecutionEntityStore entityStore)
        {
            // Each target area can add up to twelve series: spilled flow and spilled volume,
            // measured and model, for each of the three network types.
            var outputSeries = new List<ITimeSeriesBase>();
            foreach (var targetAreaId in modelExecutor.TargetAreaIds)
            {
                var entity = entityStore.GetEntity<InfluxEntity>(targetAreaId);

                // Results are not checked here. Nulls are removed before returning, so an area
                // contributes only the series that come back non-null.
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.SewerNetworkSpilledFlowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.SewerNetworkModelSpilledFlowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.StormWaterSpilledFlowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.StormWaterModelSpilledFlowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.WaterResourceSpilledflowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.WaterResourceModelSpilledflowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.VolumeOfSewerNetworkSpilledFlowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.VolumeOfSewerNetworkModelSpilledFlowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.VolumeOfStormWaterSpilledFlowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.VolumeOfStormWaterModelSpilledFlowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.VolumeOfWaterResourceSpilledflowTag));
                outputSeries.Add(entity.GetAttachedScalarTimeSeries(CollectionSystemAutoConfigurator.VolumeOfWaterResourceModelSpilledflowTag));
            }
            // If no target areas exist, an empty read-only collection is returned.
            return outputSeries.Where(ts => ts != null).ToReadOnlyCollection();
        }

        [ExcludeFromCodeCoverage]
        public void RegisterTrackerDependencies(ITimeSeriesTrackerManager tracker, FendaVia.Em2s.Execution.IEntityStore entityStore, IHierarchyService hierarchyService)
        {
            // Registered under this model's Id, the same key GetRecomputeSeriesTrackerChangeSet
            // later reads changes from.
            tracker.RegisterDependencies(Id, modelExecutor.GetDependencies(entityStore, hierarchyService), true);
        }

        public void Execute(IInfluxTaskExecutionContext context)
        {
            // The lambda ignores its argument and passes the outer context to ExecuteTask.
            this.ExecuteModelAndSaveExecutionAndFaultTimeSeries(context, _ => ExecuteTask(context));
        }

        internal void ExecuteTask(IInfluxTaskExecutionContext context)
        {
            // Returning before the tracker is read means a cancelled run leaves pending changes
            // untouched and uncommitted.
            if (context.CancellationToken.IsCancellationRequested)
                return;

            var tracker = context.ServiceProvider.GetService<ITimeSeriesTrackerManager>();
            // A null result means nothing changed since the last commit, so neither computation
            // nor commit happens.
            var changeSet = GetRecomputeSeriesTrackerChangeSet(tracker);
            if (changeSet is not null)
            {
                // The asynchronous computation is blocked on until it finishes, because the
                // scheduler entry point is synchronous.
                AsyncHelper.RunSynchronously(() => modelExecutor.ComputeSeriesAsync(changeSet, context));

                // The commit comes only after the computation. If ComputeSeriesAsync throws, this
                // line is never reached and the change set stays uncommitted.
                tracker.CommitChangeSet(changeSet);
            }
        }

        protected override void OnValidate(IObjectValidationContext context)
        {
            base.OnValidate(context);

            // All six flags false gives a Warning, not an error, so the model still validates but
            // computes nothing flag-driven.
            if (!SewerNetworkFlowAndVolumeComputationEnabled &&
                !SewerNetworkModelOnlyFlowAndVolumeComputationEnabled &&
                !StormWaterFlowAndVolumeComputationEnabled &&
                !StormWaterModelOnlyFlowAndVolumeComputationEnabled &&
                !WaterResourceFlowAndVolumeComputationEnabled &&
                !WaterResourceModelOnlyFlowAndVolumeComputationEnabled)
            {
                context.AddError(new ObjectValidationError(ObjectValidationErrorType.Warning, SewageDischargeResources.WarningAreaSpilloverModelAllComputationOptionsFalse));
            }
        }

        /// <summary>
        /// Folds "no change record" and "empty change list" into one null result, so ExecuteTask
        /// needs a single check.
        /// </summary>
        private TimeSeriesTrackerChangeSet GetRecomputeSeriesTrackerChangeSet(ITimeSeriesTrackerManager tracker)
        {
            var changes = tracker.GetChanges(Id);
            // For example, a change set whose Changes list is empty returns null, just as a null
            // changes value does. A set with one change is returned as-is.
            if (changes is not null && changes.Changes.Any())
            {
                return changes;
            }
            return null;
        }
    }
}
