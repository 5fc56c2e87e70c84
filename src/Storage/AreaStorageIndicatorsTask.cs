/*
 * Computes storage indicators per area from the volume series of the storage tanks under each
 * collection system, as an incremental task driven by a time series change tracker.
 * GetDependencies walks the hierarchy, stores area, series, threshold and type entries in the
 * computationDependencies field, and returns the distinct volume series. RegisterToTracker hands
 * those series to the tracker under the task's fixed id. ExecuteAsync reads the tracker's changes
 * for that id, builds one query per affected area and type from the stored entries, runs the
 * observed or forecast computer for each query, saves each result and then commits the change set.
 * Queries come only from the field, so if GetDependencies has not run on this instance, none are
 * built.
 */
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Em2s.Core.Common;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using Lordetro.Em2s.Application.TimeSeries;

namespace FendaVia.Influx.Monitoring.Storage;

[DataContract(Namespace = "http://schemas.vendor.example/influx/1.0.0/monitoring")]
[LocalizableDisplayName(typeof(StorageResources), nameof(StorageResources.AreaIndicatorsTask))]
internal class AreaStorageIndicatorsTask : ITask
{
    /// <summary>
    /// Used both as a dependency Type and as a query Type; ComputeAsync picks the computer by
    /// comparing against these two values.
    /// </summary>
    internal const string AreaIndicatorsObserved = nameof(AreaIndicatorsObserved);

    internal const string AreaIndicatorsForecast = nameof(AreaIndicatorsForecast);

    private readonly AreaStorageIndicatorsForecastComputer forecastComputer;

    /// <summary>
    /// Dependencies are registered and changes are read under this id, so both sides must use the
    /// same value.
    /// </summary>
    private readonly Guid id = Guid.Parse("310389E9-09D0-4FB6-83ED-48A885FD1101");

    private readonly AreaStorageIndicatorsComputer observedComputer = new();

    /// <summary>
    /// Replaced on every GetDependencies call and read when turning tracker changes into queries.
    /// </summary>
    private List<AreaIndicatorsComputationDependency> computationDependencies = new();

    public AreaStorageIndicatorsTask(TimeSpan forecastHorizon)
    {
        this.forecastComputer = new AreaStorageIndicatorsForecastComputer(forecastHorizon);
    }

    public void RegisterToTracker(ITimeSeriesTrackerManager tracker, IEntityStore entityStore)
    {
        tracker.RegisterDependencies(this.id, this.GetDependencies(entityStore), true);
    }

    public void Execute(IInfluxTaskExecutionContext context)
    {
        // Blocks the calling thread until the asynchronous run finishes.
        this.ExecuteAsync(context).GetAwaiter().GetResult();
    }

    public async Task ExecuteAsync(IInfluxTaskExecutionContext context)
    {
        // Returns before reading the tracker, so nothing is computed or committed.
        if (context.CancellationToken.IsCancellationRequested)
        {
            return;
        }

        var tracker = context.ServiceProvider.GetService<ITimeSeriesTrackerManager>();
        // Null when the tracker reports no changes; in that case nothing is computed or committed.
        var changeSet = this.GetRecomputeSeriesTrackerChangeSet(tracker);
        if (changeSet != null)
        {
            // The dispatcher is disposed before the commit. If computing throws, for example on
            // cancellation, CommitChangeSet is never reached.
            using (var dispatcher = context.ComputeDispatcherFactory.Create("Storage area indicators computation", false))
            {
                await this.ComputeSeriesAsync(changeSet, dispatcher, context).ConfigureAwait(false);
            }

            tracker.CommitChangeSet(changeSet);
        }
    }

    public IEnumerable<ScalarTimeSeries> GetDependencies(IEntityStore entityStore)
    {
        var settingsService = entityStore.GetService<IInfluxSettingsService>();
        var hierarchyService = entityStore.GetService<IHierarchyService>();
        var distributionPipelineCollectionSystems = new List<IArea>();
        // Only CollectionSystemBase entities are treated as areas.
        distributionPipelineCollectionSystems.AddRange(entityStore.GetEntities<CollectionSystemBase>());
        var dependencies = new List<AreaIndicatorsComputationDependency>();
        foreach (var area in distributionPipelineCollectionSystems)
        {
            // A tank that sits under several areas produces entries for each of those areas.
            var storageTanks = hierarchyService.GetDescendantsUsingDefaultHierarchyAndRightsFilter<StorageTank>(area.Id);
            foreach (var storageTank in storageTanks)
            {
                var indicators = storageTank.GetAttachedProperty<StorageTankCoreIndicatorProperties>();
                // A tank without the attached indicator properties gets a threshold of 0.
                var thresholdPercentage = indicators?.Threshold ?? default;

                dependencies.AddRange(
                    GetDependenciesFromStorageTank(storageTank, area, thresholdPercentage, settingsService));
            }
        }

        // Dependencies are rebuilt on each call, and Distinct drops repeated entries. Record
        // equality compares area, series, threshold and type.
        this.computationDependencies = dependencies.Distinct().ToList();
        // A series used by more than one entry, such as a model series that feeds both forecast
        // and observed, is returned only once.
        return this.computationDependencies.Select(dependency => dependency.VolumeSeries).Distinct();
    }

    /// <summary>
    /// With a measured volume series, the tank adds an observed entry for that series and, if a
    /// model series exists, a forecast entry for the model series. Without a measured series, the
    /// model series gives a forecast entry. It also gives an observed entry when the area is an
    /// InfluxEntity whose settings enable the virtual tank. A tank with neither series adds
    /// nothing.
    /// </summary>
    private static IEnumerable<AreaIndicatorsComputationDependency> GetDependenciesFromStorageTank(
        StorageTank storageTank,
        IArea area,
        double threshold,
        IInfluxSettingsService influxSettingsService)
    {
        var dependencies = new List<AreaIndicatorsComputationDependency>();

        if (storageTank.VolumeTimeSeries == null)
        {
            if (storageTank.ModelVolumeTimeSeries != null)
            {
                dependencies.Add(new AreaIndicatorsComputationDependency(
                    area,
                    storageTank.ModelVolumeTimeSeries,
                    threshold,
                    AreaIndicatorsForecast));

                // An area that is not an InfluxEntity never gets the virtual observed entry.
                if (area is InfluxEntity influxArea
                    && influxSettingsService.UseVirtualStorageTankForAreaIndicatorsInSettings(influxArea))
                {
                    dependencies.Add(new AreaIndicatorsComputationDependency(
                        area,
                        storageTank.ModelVolumeTimeSeries,
                        threshold,
                        AreaIndicatorsObserved));
                }
            }
        }
        else
        {
            dependencies.Add(
                new AreaIndicatorsComputationDependency(
                    area,
                    storageTank.VolumeTimeSeries,
                    threshold,
                    AreaIndicatorsObserved));
            if (storageTank.ModelVolumeTimeSeries != null)
            {
                dependencies.Add(new AreaIndicatorsComputationDependency(
                    area,
                    storageTank.ModelVolumeTimeSeries,
                    threshold,
                    AreaIndicatorsForecast));
            }
        }

        return dependencies;
    }

    private async Task ComputeSeriesAsync(
        TimeSeriesTrackerChangeSet changeSet,
        IComputeDispatcher dispatcher,
        IInfluxTaskExecutionContext context)
    {
        var computeQueries = await this
            .GetComputeQueriesFromTrackerChangesAsync(
                changeSet,
                context.ServiceProvider.GetService<ITimeService>(),
                context.CancellationToken)
            .ConfigureAwait(false);

        var computeQueriesArray = computeQueries.ToArray();
        // Checked after the queries are built, so a cancellation at this point saves no result.
        context.CancellationToken.ThrowIfCancellationRequested();

        for (var index = 0; index < computeQueriesArray.Length; index++)
        {
            var query = computeQueriesArray[index];
            // Queries run one at a time, and each result is saved before the next query starts.
            var result = await this.ComputeAsync(query, context.CancellationToken).ConfigureAwait(false);
            await AreaStorageIndicatorsComputeResultSaver.SaveResultAsync(result, dispatcher, context.CancellationToken)
                .ConfigureAwait(false);

            // With 4 queries, the reported progress is 25, 50, 75 and 100. With 0 queries the loop
            // body never runs, so there is no division.
            context.Progress.ReportProgress((index + 1) * 100.0 / computeQueriesArray.Length);
        }
    }

    private async Task<AreaStorageIndicatorsComputeResultBase> ComputeAsync(
        AreaStorageIndicatorsComputeQuery query,
        CancellationToken cancellationToken)
    {
        if (query.Type == AreaIndicatorsObserved)
        {
            // Only the observed path clears attached series before computing; the forecast path
            // does not.
            await AreaStorageIndicatorsComputeResultSaver.CleanObservedAttachedTimeSeries(query, cancellationToken)
                .ConfigureAwait(false);
            return await this.observedComputer
                .ComputeAsync(query, cancellationToken)
                .ConfigureAwait(false);
        }

        if (query.Type == AreaIndicatorsForecast)
        {
            return await this.forecastComputer
                .ComputeAsync(query, cancellationToken)
                .ConfigureAwait(false);
        }

        // GetDependenciesFromStorageTank only produces the two known types, so this line is
        // reached only for a query whose type is neither of them.
        throw new NotImplementedException(
            $"Area storage indicators computer for type {query.Type} is not implemented");
    }

    private async Task<IEnumerable<AreaStorageIndicatorsComputeQuery>> GetComputeQueriesFromTrackerChangesAsync(
        TimeSeriesTrackerChangeSet changeSet,
        ITimeService timeService,
        CancellationToken cancellationToken)
    {
        // A single interval taken from the change set is shared by every query.
        var computeInterval = await changeSet.GetExtendedComputeIntervalTimeAsync(timeService, cancellationToken)
            .ConfigureAwait(false);

        // Changes with no time series are skipped.
        var impactedSeries = changeSet.Changes
            .SelectNonNull(change => change.TimeSeries)
            .Distinct();

        var impactedItems = this.computationDependencies
            .Where(dependency => impactedSeries.Contains(dependency.VolumeSeries));

        // Built in two passes. The first pass marks each area and type pair that has at least one
        // changed series. The second pass collects every series of a marked pair, changed or not,
        // so that the computation covers all tanks of that area and type. Example: area A has
        // observed tanks T1 and T2, and only T1 changed; the result is one observed query for A
        // holding both T1 and T2.
        var resultIndex = new Dictionary<IArea, Dictionary<string, List<ScalarTimeSeriesWithThreshold>>>();
        var size = 0;
        foreach (var dependency in impactedItems)
        {
            if (!resultIndex.ContainsKey(dependency.Area))
            {
                resultIndex.Add(
                    dependency.Area,
                    new Dictionary<string, List<ScalarTimeSeriesWithThreshold>>());
            }

            if (!resultIndex[dependency.Area].ContainsKey(dependency.Type))
            {
                resultIndex[dependency.Area].Add(dependency.Type, new List<ScalarTimeSeriesWithThreshold>());
                // Counts the distinct area and type pairs, which become the capacity of the result
                // list.
                size++;
            }
        }

        foreach (var dependency in this.computationDependencies)
        {
            if (!resultIndex.ContainsKey(dependency.Area)
                || !resultIndex[dependency.Area].ContainsKey(dependency.Type))
            {
                continue;
            }

            resultIndex[dependency.Area][dependency.Type]
                .Add(new ScalarTimeSeriesWithThreshold(dependency.VolumeSeries, dependency.Threshold));
        }

        var result = new List<AreaStorageIndicatorsComputeQuery>(size);
        foreach (var area in resultIndex.Keys)
        {
            foreach (var type in resultIndex[area].Keys)
            {
                result.Add(new AreaStorageIndicatorsComputeQuery(
                    area,
                    resultIndex[area][type],
                    type,
                    computeInterval.Start!.Value,
                    computeInterval.End!.Value));
            }
        }

        return result;
    }

    private TimeSeriesTrackerChangeSet GetRecomputeSeriesTrackerChangeSet(ITimeSeriesTrackerManager tracker)
    {
        var changeSet = tracker.GetChanges(this.id);
        // An empty change set is treated like no change set.
        return changeSet != null && changeSet.Changes.Count != 0 ? changeSet : null;
    }

    /// <summary>
    /// Area and Type group the entries into queries, and VolumeSeries is matched against the
    /// changed series. Record equality over all four values is what lets Distinct remove duplicate
    /// entries.
    /// </summary>
    private record AreaIndicatorsComputationDependency(
        IArea Area,
        ScalarTimeSeries VolumeSeries,
        double Threshold,
        string Type);
}
