/*
 * Schedules obstruction model computations by mapping time series changes to the enabled models
 * that depend on them. At module start, RegisterTrackerDepencies fills the dependencies map from
 * each model's level-meter height series and the weather series of its first RainArea ancestor,
 * then registers those series with the tracker. GetComputeItemsFromTracker reads that map, so
 * registration must run before tracker changes can produce any work. User runs instead take the
 * models picked in ObstructionRunUserParameters, whose default list is built from the same map.
 */
using System.Diagnostics;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Entities.Models;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Execution.TasksManagement;
using FendaVia.Influx.Hierarchies;

namespace FendaVia.Influx.Monitoring.Obstruction;
public class ObstructionScheduler : MultiModelScheduler, ITask, ITaskWithUserOptions
{
    /// <summary>
    /// Maps each tracked series to the models that read it; every registered model sits under two
    /// keys, or twice in one list when its height and weather series are the same.
    /// </summary>
    internal Dictionary<TimeSeriesBase, List<ObstructionModel>> dependencies = [];
    private static readonly TraceSource TraceSource = Consts.CreateTraceSource();

    public ObstructionScheduler(ITimeSeriesTrackerManager tracker, ObstructionComputationSettings settings)
        : base(tracker, settings, new Guid("52A4F35A-26D5-47AE-A0A9-5E0C2DE9F148"))
    {
    }

    public TaskUserParameters GetUserRunDefaultOptions()
    {
        // Distinct keeps a model listed under both of its series from being offered twice.
        var items = dependencies.Values.SelectMany(models => models).Distinct().Select(model => new ModelUserParameter(model)).OrderBy(model => model.Name).ToCollection();
        return new ObstructionRunUserParameters
        {
            Start = DateTimeHelper.UtcNowInSeconds.AddDays(-1).Date,
            End = DateTimeHelper.UtcNowInSeconds.Date,
            Models = items
        };
    }

    public override PeriodicModelComputationItem[] GetComputeItemsFromTracker(IInfluxTaskExecutionContext context, TimeSeriesTrackerChangeSet? changeSet)
    {
        if (changeSet == null || changeSet.Changes.Count == 0)
        {
            return [];
        }

        // Each change fans out to every model depending on its series, and grouping per model
        // merges the windows into one span. A model hit by changes over 01:00–02:00 and
        // 05:00–06:00 is computed once, over 01:00–06:00.
        return
             (from change in changeSet.Changes
              join dependency in dependencies on change.TimeSeries equals dependency.Key
              from model in dependency.Value
              select new { model, change.StartTime, change.EndTime })
             .GroupBy(e => e.model)
             .Select(item => new PeriodicModelComputationItem(item.Key, item.Min(e => e.StartTime), item.Max(e => e.EndTime)))
             .ToArray();
    }

    public override PeriodicModelComputationItem[] GetUserComputeItems(IInfluxTaskExecutionContext context)
    {
        if (context.Parameters is not ObstructionRunUserParameters userParameter)
        {
            return [];
        }
        // Only enabled models in the store whose Id the user picked are kept, and all of them
        // share the user's Start and End.
        return
            context
                .EntityStore
                .Entities
                .OfType<ObstructionModel>()
                .Where(model => model.Enable)
                .Join(
                    userParameter.Models,
                    entity => entity.Id,
                    userParamModel => userParamModel.Id,
                    (entity, userParamModel) => new PeriodicModelComputationItem(entity, userParameter.Start, userParameter.End))
                .Distinct()
                .ToArray();
    }

    internal void RegisterTrackerDepencies(IExecutionApplicationModuleStartedContext context)
    {
        var models = context
            .EntityStore
            .GetEntities<ObstructionModel>()
            .Where(model => model.Enable);

        var hierarchyService = context.GetService<IHierarchyService>();

        foreach (var model in models)
        {
            var rainArea = hierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(model.LevelMeter);
            var weatherTimeSeries = rainArea?.GetWeatherTimeSeries();
            // A model without a rain area or weather series is left out of the map, so tracker
            // changes never schedule it, and an error is traced instead.
            if (rainArea != null && weatherTimeSeries != null)
            {
                foreach (var ts in new ScalarTimeSeries?[] { model.LevelMeter.HeightTimeSeries, weatherTimeSeries })
                {
                    if (!dependencies.ContainsKey(ts))
                    {
                        dependencies.Add(ts, []);
                    }
                    dependencies[ts].Add(model);
                }
            }
            else
            {
                TraceSource.TraceError(ObstructionResourcesUI.MissingWeatherTypeOnLevelMeter.FormatCurrentUICulture(model.LevelMeter.Name));
            }
        }

        Tracker.RegisterDependencies(SchedulerId, dependencies.Keys, false);
    }
}
