/*
 * Configures and runs an obstruction check for one level meter. It holds persisted thresholds, a
 * reference to the meter, a Compute entry point, and lifecycle hooks for four hourly series
 * attached to that meter. Compute finds the meter's rain area through the hierarchy service and
 * requires that area to have a weather series. It then hands the model itself to an
 * ObstructionComputationRun for the requested interval in UTC. Saving the model creates the
 * attached series keyed by tag constants, and the accessors find them by the same tags. Deleting
 * the model removes attached series matched by tag and owner before the base deletion runs.
 */
using FendaVia.Em2s;

using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Core;
using FendaVia.Influx.Entities;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.ServiceModel.Publication;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Influx.Entities.Models;

namespace FendaVia.Influx.Monitoring.Obstruction
{
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
    [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                     nameof(ObstructionResourcesUI.BlockageModel))]
    public class ObstructionModel : Model, IPeriodComputeModel
    {
        #region Constructor

        /// <summary>
        /// A new model starts enabled, with gaps of up to one hour, 61 days of history, occurrence
        /// bounds 1 to 10 and level bounds 0 to 1; PipeDiameter gets no default and stays 0 until
        /// it is configured.
        /// </summary>
        public ObstructionModel()
        {
            Enable = true;
            // The reference is created empty so the LevelMeter property can read and write its
            // Instance without a null check on the reference itself.
            LevelMeterReference = new EntityReference<SensorWithLevel>();
            MaxAllowedGap = TimeSpan.FromHours(1);
            LoadingMaxRatio = 0.9;
            DryWeatherMaxLevelRatio = 1.8;
            WetWeatherMaxLevelRatio = 2.2;
            HistoricComputeDepthDays = 61;
            Occurences = new ConfigurationConditionBetween { Minimum = 1, Maximum = 10 };
            LevelLimits = new ConfigurationConditionBetween { Minimum = 0, Maximum = 1 };
        }

        #endregion Constructor

        #region ObstructionParameters

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                         nameof(ObstructionResourcesUI.Enable))]
        public bool Enable { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                         nameof(ObstructionResourcesUI.MaxAllowedGap))]
        public TimeSpan MaxAllowedGap { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                         nameof(ObstructionResourcesUI.HistoricComputeDepthDays))]
        [PositiveValue(false)]
        public Int32 HistoricComputeDepthDays { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                         nameof(ObstructionResourcesUI.Occurrences))]
        public ConfigurationConditionBetween Occurences { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                         nameof(ObstructionResourcesUI.LevelLimits))]
        public ConfigurationConditionBetween LevelLimits { get; set; }

        [DataMember]
        [Required]
        [ConfigurationPersistable]
        [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                         nameof(ObstructionResourcesUI.PipeDiameter))]
        [PositiveValue(false)]
        public Double PipeDiameter { get; set; }

        [DataMember]
        [Required]
        [ConfigurationPersistable]
        [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                         nameof(ObstructionResourcesUI.WetWeatherMaxLevelRatio))]
        [PositiveValue(false)]
        public Double WetWeatherMaxLevelRatio { get; set; }

        [DataMember]
        [Required]
        [ConfigurationPersistable]
        [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                         nameof(ObstructionResourcesUI.DryWeatherMaxLevelRatio))]
        [PositiveValue(false)]
        public Double DryWeatherMaxLevelRatio { get; set; }

        [DataMember]
        [Required]
        [ConfigurationPersistable]
        [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                        nameof(ObstructionResourcesUI.LoadingMaxRatio))]
        [PositiveValue(false)]
        public Double LoadingMaxRatio { get; set; }
        #endregion ObstructionParameters

        #region EntityLinks
        /// <summary>
        /// Not serialized itself; it reads and writes the entity held by LevelMeterReference, which
        /// is what gets persisted.
        /// </summary>
        public SensorWithLevel LevelMeter
        {
            get => LevelMeterReference.Instance;
            set => LevelMeterReference.Instance = value;
        }

        /// <summary>
        /// Serialized under the name LevelMeter, so stored configurations show the meter under the
        /// public property's name. Its Id is what the save and delete hooks use to reload the
        /// meter.
        /// </summary>
        [DataMember(Name = nameof(LevelMeter))]
        [RequiredEntityReference]
        [ConfigurationPersistable]
        [LocalizableDisplayNameAttribute(typeof(ObstructionResourcesUI),
                                         nameof(ObstructionResourcesUI.LevelMeter))]
        private EntityReference<SensorWithLevel> LevelMeterReference { get; set; }

        #endregion EntityLinks

        #region Methods

        /// <summary>
        /// Static, so every model instance writes to the same trace source.
        /// </summary>
        private static readonly TraceSource TraceSource = Consts.CreateTraceSource();

        /// <summary>
        /// Holds the class name and, through new, hides a base member of the same name.
        /// </summary>
        public new const string ObstructionModelCreator = nameof(ObstructionModel);

        public void Compute(InfluxPeriodInterval computationInterval,
                            IInfluxTaskExecutionContext context,
                            TaskProgress task)
        {
            // Both bounds are converted to UTC before they are reported, logged or passed to the
            // computation run, so the whole run works in UTC.
            var start = computationInterval.StartTime.ToUniversalTime();
            var end = computationInterval.EndTime.ToUniversalTime();

            task.ReportOperation(ObstructionResourcesUI.StartOfBlockageModelExecution.FormatCurrentUICulture(Name,
                                                                                                             start,
                                                                                                             end));
            // The scope wraps the whole run, but SaveExecutionTime is reached only after a
            // completed computation, so the early returns below record no execution time.
            using (var performanceTimeSeriesScope = new PerformanceTimeSeriesScope(PerformanceTimeSeries))
            {
                TraceSource.TraceInformation(ObstructionResourcesUI.StartOfBlockageModelExecution.FormatCurrentUICulture(Name,
                                                                                                                       start,
                                                                                                                       end));

                var hierarchyService = context.ServiceProvider.GetService<IHierarchyService>();

                // The nearest RainArea ancestor in the default hierarchy provides the weather
                // series, so a meter outside any rain area cannot be processed.
                var rainArea = hierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(LevelMeter);
                // A missing rain area ends the run after logging two errors, without throwing, so
                // the task finishes and computes nothing.
                if (rainArea == null)
                {
                    TraceSource.TraceError(ObstructionResourcesUI.LevelMeterNotInCatchment.FormatCurrentUICulture(LevelMeter.Name));
                    TraceSource.TraceError(ObstructionResourcesUI.EndOfBlockageModelExecution.FormatCurrentUICulture(Name));
                    return;
                }

                // Same early exit, with the same two-error pattern, when the rain area has no
                // weather series.
                if (rainArea.GetWeatherTimeSeries() == null)
                {
                    TraceSource.TraceError(ObstructionResourcesUI.NoWeatherTypeTimeSeries.FormatCurrentUICulture(rainArea.Name));
                    TraceSource.TraceError(ObstructionResourcesUI.EndOfBlockageModelExecution.FormatCurrentUICulture(Name));
                    return;
                }
                // The run takes the model itself as its parameter source, plus the dispatcher
                // factory and cancellation token from the task context.
                var computationRun = new ObstructionComputationRun(this,
                                                                   hierarchyService,
                                                                   context.ComputeDispatcherFactory,
                                                                   context.CancellationToken);


                computationRun.Compute(start, end, task);

                TraceSource.TraceInformation(ObstructionResourcesUI.EndOfBlockageModelExecution.FormatCurrentUICulture(Name));
                performanceTimeSeriesScope.SaveExecutionTime();
            }
        }

        #region Time series accessors
        /// <summary>
        /// Each accessor looks up a series attached to LevelMeter by its tag; OnSaveInfluxEntity
        /// creates these series under the same tags.
        /// </summary>
        public ScalarTimeSeries GetHourlyOverloadStateTimeSeries()
            => LevelMeter.GetAttachedScalarTimeSeries(HourlyOverloadStateTimeSeriesTag);

        public ScalarTimeSeries GetHourlyObstructionStateTimeSeries()
            => LevelMeter.GetAttachedScalarTimeSeries(HourlyObstructionStateTimeSeriesTag);

        public ScalarTimeSeries GetHourlyDryWeatherLevelTimeSeries()
            => LevelMeter.GetAttachedScalarTimeSeries(HourlyDryWeatherLevelTimeSeriesTag);

        public ScalarTimeSeries GetHourlyMeanLevelTimeSeries()
            => LevelMeter.GetAttachedScalarTimeSeries(HourlyMeanLevelTimeSeriesTag);
        
        /// <summary>
        /// These tags link the accessors, the save hook and the delete hook; changing a value would
        /// stop existing series from being found by tag.
        /// </summary>
        internal const string HourlyObstructionStateTimeSeriesTag = "HourlyObstructionStateTimeSeries";

        internal const string HourlyDryWeatherLevelTimeSeriesTag = "HourlyDryWeatherLevelTimeSeries";

        internal const string HourlyMeanLevelTimeSeriesTag = "HourlyMeanLevelTimeSeries";

        internal const string HourlyOverloadStateTimeSeriesTag = "HourlyOverloadStateTimeSeries";
        #endregion Time series accessors

        /// <summary>
        /// Purges the obstruction-state, dry-weather, mean-level and overload-state
        /// series.
        /// </summary>
        public override IEnumerable<ITimeSeriesBase> GetAdditionalTimeSeriesToPurge(IExecutionEntityStore entityStore)
        {
            // Builds a new list on each call; entityStore is not used, because each series is
            // resolved through LevelMeter.
            return new List<ITimeSeriesBase>
            {
                GetHourlyObstructionStateTimeSeries(),
                GetHourlyDryWeatherLevelTimeSeries(),
                GetHourlyMeanLevelTimeSeries(),
                GetHourlyOverloadStateTimeSeries()
            };
        }

        public override IReadOnlyList<ITimeSeriesBase> GetOutputTimeSeries(IExecutionEntityStore entityStore)
        {
            // Returns a new empty list; the attached hourly series are reported only through
            // GetAdditionalTimeSeriesToPurge.
            return new List<ITimeSeriesBase>();
        }

        protected override void OnValidate(IConfigurationVersionObjectValidationContext context)
        {
            // Base validation runs first. The height check applies only when a level meter is set,
            // so a missing meter raises no error from this method, while a meter without
            // HeightTimeSeries adds one Error entry naming the meter.
            base.OnValidate(context);
            if (LevelMeter != null && LevelMeter.HeightTimeSeries == null)
            {
                var message = ObstructionResourcesUI.MissingHeightTimeSeriesErrorMessage.FormatCurrentCulture(LevelMeter.Name);
                context.AddError(new ObjectValidationError(ObjectValidationErrorType.Error, message));
            }
        }

        protected override void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
        {
            base.OnSaveInfluxEntity(context);

            var repo = context.Repository;

            // Series are created only when the reference carries an id, and the meter is reloaded
            // from the save context's repository by that id rather than taken from LevelMeter.
            if (LevelMeterReference.Id.HasValue)
            {
                var levelMeter = repo.Get<SensorWithLevel>(LevelMeterReference.Id.Value);

                // Get-or-create keeps repeated saves from duplicating the series. Quantity and
                // model source are assigned only when not already configured, with the quantity
                // passed as a lambda rather than a value; both level series use the liquid or
                // discharge level quantity.
                context.GetOrCreateAttachedSeries(levelMeter,
                HourlyDryWeatherLevelTimeSeriesTag,
            ObstructionResourcesUI.HourlyDryWeatherLevelTimeSeries)
                    .AssignStandardQuantityIfNotConfigured(() => context.GetStandardQuantity(StandardQuantities.LiquidOrDischargeLevel))
                    .AssignModelSourceIfNotConfigured();


                context.GetOrCreateAttachedSeries(levelMeter,
                HourlyMeanLevelTimeSeriesTag,
            ObstructionResourcesUI.HourlyMeanLevelTimeSeries)
                .AssignStandardQuantityIfNotConfigured(() => context.GetStandardQuantity(StandardQuantities.LiquidOrDischargeLevel))
                .AssignModelSourceIfNotConfigured();

                // The two state series use the Score10 quantity instead of a level quantity.
                context.GetOrCreateAttachedSeries(levelMeter,
                HourlyObstructionStateTimeSeriesTag,
            ObstructionResourcesUI.HourlyBlockageTimeSeries)
                .AssignStandardQuantityIfNotConfigured(() => context.GetStandardQuantity(StandardQuantities.Score10))
                .AssignModelSourceIfNotConfigured();

                context.GetOrCreateAttachedSeries(levelMeter,
                HourlyOverloadStateTimeSeriesTag,
            ObstructionResourcesUI.OverloadStateTimeSeries)
                .AssignStandardQuantityIfNotConfigured(() => context.GetStandardQuantity(StandardQuantities.Score10))
                .AssignModelSourceIfNotConfigured();
            }
        }

        protected override void OnDeleteEntity(IConfigurationRepository repository)
        {
            // Nothing is removed when the reference has no id or the meter is no longer in the
            // repository; the base deletion still runs.
            if (LevelMeterReference.Id.HasValue)
            {
                var levelMeter = repository.Get<SensorWithLevel>(LevelMeterReference.Id.Value);
                if (levelMeter != null)
                {
                    var attachedSeries = repository.GetAttachedEntities(levelMeter);

                    // SingleOrDefault throws if more than one attached series matches both the tag
                    // and the owner; no match gives null, and the delete is skipped.
                    var timeSeriesDry = attachedSeries
                                        .SingleOrDefault(s => s.Tag == HourlyDryWeatherLevelTimeSeriesTag
                                                              && s.OwnerEntity == levelMeter);
                    if (timeSeriesDry != null)
                    {

                        repository.Delete(timeSeriesDry);
                    }

                    var timeSeriesMean = attachedSeries
                                        .SingleOrDefault(s => s.Tag == HourlyMeanLevelTimeSeriesTag
                                                              && s.OwnerEntity == levelMeter);
                    if (timeSeriesMean != null)
                    {

                        repository.Delete(timeSeriesMean);
                    }
                    var timeSeriesObstruction = attachedSeries
                                        .SingleOrDefault(s => s.Tag == HourlyObstructionStateTimeSeriesTag
                                                              && s.OwnerEntity == levelMeter);
                    if (timeSeriesObstruction != null)
                    {

                        repository.Delete(timeSeriesObstruction);
                    }
                }
            }
            // Base deletion runs last, after the attached series have been removed.
            base.OnDeleteEntity(repository);
        }
        #endregion Methods
    }
}
