/*
 * Computes spillover flow and volume results for each collection-system area and saves them.
 * GetDependencies walks every collection system, gathers the weir time series each computation
 * type reads, and keeps them in the shared dependencies field and TargetAreaIds; it must run
 * before ComputeSeriesAsync, which reads that field. ComputeSeriesAsync loads inputs for the
 * change set and computes one flow result per query. It then computes observed volumes, then
 * forecast volumes paired with their observed counterparts, and saves all flow results before all
 * volume results. Progress is reported in five bands of 20 percent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.SewageDischarge.Entities;
using Lordetro.Em2s.Application.TimeSeries;

// ReSharper disable AccessToModifiedClosure
namespace FendaVia.Influx.Monitoring.SewageDischarge.Execute;

public class AreaSpilloverModelExecutor
{
    /// <summary>
    /// Supplies the forecast horizon, the dispatcher name and the per-weir-type enable flags.
    /// </summary>
    private readonly AreaSpilloverModel model;
    /// <summary>
    /// Filled by GetDependencies and read by ComputeSeriesAsync, both for the input factory and for
    /// the on-demand observed flow queries.
    /// </summary>
    private readonly AreaSpilloverComputationDependencies dependencies = new();

    /// <summary>
    /// Rebuilt on every GetDependencies call with the id of each collection system visited,
    /// including those that end up with no dependencies.
    /// </summary>
    internal List<Guid> TargetAreaIds { get; private set; } = new();

    internal AreaSpilloverModelExecutor(AreaSpilloverModel model) => this.model = model;

    /// <summary>
    /// Clears both collections first, so repeated calls replace earlier results instead of adding
    /// to them.
    /// </summary>
    internal IEnumerable<ScalarTimeSeries> GetDependencies(IEntityStore entityStore, IHierarchyService hierarchyService)
    {
        var influxSettingsService = entityStore.GetService<IInfluxSettingsService>();

        TargetAreaIds.Clear();
        dependencies.Clear();

        // Each collection system is handled as an area, and its dependencies are keyed by that
        // area's id.
        foreach (var collectionSystem in entityStore.GetEntities<CollectionSystemBase>())
        {
            TargetAreaIds.Add(collectionSystem.Id);
            foreach (var spilloverComputationDependency in GetAreaSpilloverComputationDependencies(collectionSystem, hierarchyService, influxSettingsService))
            {
                dependencies.Add(spilloverComputationDependency.AreaId, spilloverComputationDependency.Type, spilloverComputationDependency.TimeSeries);
            }
        }

        return dependencies.GetAllDependenciesTimeSeries();
    }

    /// <summary>
    /// Relies on the dependencies collected by a prior GetDependencies call; with an empty set, the
    /// input factory receives no dependency series.
    /// </summary>
    internal async Task ComputeSeriesAsync(TimeSeriesTrackerChangeSet changeSet, IInfluxTaskExecutionContext context)
    {
        ILogger<AreaSpilloverModel> logger = context.ServiceProvider.GetService<ILogger<AreaSpilloverModel>>();
        IExecutionEntityStore entityStore = context.ServiceProvider.GetService<IExecutionEntityStore>();
        Stopwatch timer = Stopwatch.StartNew();

        // Builds the shared computation input and the list of flow queries from the changed series
        // and the collected dependencies.
        var computationInputFactory = new AreaSpilloverComputationInputFactory(changeSet, dependencies, model.ForecastHorizon, context.ServiceProvider.GetService<ITimeService>());
        (var computationInput, var computeQueries) = await computationInputFactory.LoadComputationInputAsync(context, context.CancellationToken).ConfigureAwait(false);
        context.CancellationToken.ThrowIfCancellationRequested();
        // Holds the timer reading after the previous step, so each log line shows only that step's
        // duration; the first line therefore reports the whole input-loading time.
        long allPreviousStepsElapsedMs = 0;
        logger.LogInformation($"Flow computation queries determined : {computeQueries.Count} queries in {timer.ElapsedMilliseconds - allPreviousStepsElapsedMs} ms");
        allPreviousStepsElapsedMs = timer.ElapsedMilliseconds;

        AreaSpilloverComputeResultSaver resultsSaver = new(entityStore);
        List<AreaSpilloverComputeResultBase> flowResults = new();
        for (var i = 0; i < computeQueries.Count; i++)
        {
            context.CancellationToken.ThrowIfCancellationRequested();

            AreaSpilloverComputeQuery query = computeQueries[i];

            flowResults.Add(await ComputeFlowAsync(query, computationInput, context.CancellationToken).ConfigureAwait(false));
            logger.LogInformation($"Flow query computed : {query.AreaId} - {query.Type} for {query.StartTime} to {query.EndTime} in {timer.ElapsedMilliseconds - allPreviousStepsElapsedMs} ms");
            allPreviousStepsElapsedMs = timer.ElapsedMilliseconds;
            // Flow queries fill the 0 to 20 band; with 4 queries the reports are 5, 10, 15 and 20.
            // With no queries the loop body never runs, so the division is never reached.
            context.Progress.ReportProgress((i + 1) * 20.0 / computeQueries.Count);
        }

        List<AreaSpilloverComputeResultBase> volumeResults = new();
        // Splits flow results by their runtime type; observed and forecast results take different
        // volume paths below.
        var flowResultObs = flowResults.OfType<AreaSpilloverObservedComputeResult>().ToList();
        var flowResultModel = flowResults.OfType<AreaSpilloverForecastComputeResult>().ToList();

        for (var i = 0; i < flowResultObs.Count; i++)
        {
            context.CancellationToken.ThrowIfCancellationRequested();

            AreaSpilloverObservedComputeResult flowResult = flowResultObs[i];
            // A flow result with no samples gets no volume result, but progress still advances for
            // it.
            if (flowResult.Samples.Any())
            {
                volumeResults.Add(await ComputeVolumeObsAsync(flowResult, context.CancellationToken).ConfigureAwait(false));
                logger.LogInformation($"Obs volume computed : {flowResult.AreaId} - {flowResult.Type} for {flowResult.Start} to {flowResult.End} in {timer.ElapsedMilliseconds - allPreviousStepsElapsedMs} ms");
                allPreviousStepsElapsedMs = timer.ElapsedMilliseconds;
            }

            context.Progress.ReportProgress(20.0 + (i + 1) * 20.0 / flowResultObs.Count);
        }

        for (var i = 0; i < flowResultModel.Count; i++)
        {
            context.CancellationToken.ThrowIfCancellationRequested();

            AreaSpilloverForecastComputeResult flowResult = flowResultModel[i];
            // The dictionary indexer throws if a forecast type has no mapped observed type.
            var correspondingObservedType = Constants.ModelTypeToObsType[flowResult.Type];
            // SingleOrDefault throws if more than one observed result matches the same area and
            // type.
            var correspondingObservedResult = flowResultObs.SingleOrDefault(result => result.Type == correspondingObservedType && result.AreaId == flowResult.AreaId);

            // When no observed flow was computed for this area and type, one is computed here over
            // the forecast's own interval from that type's dependencies. It only feeds the volume
            // model and is not added to flowResults, so it is never saved.
            if (correspondingObservedResult == null)
            {
                correspondingObservedResult = await new AreaSpilloverSpilledFlowComputer(computationInput).ComputeAsync(
                                                  new AreaSpilloverComputeQuery(new IntervalTime(flowResult.Start, flowResult.End), dependencies.GetDependencies(flowResult.AreaId, correspondingObservedType).SelectNonNull())
                                                  {
                                                      AreaId = flowResult.AreaId,
                                                      Type = correspondingObservedType
                                                  },
                                                  context.CancellationToken).ConfigureAwait(false);
            }

            // A forecast result with no forecast samples gets no volume result, though the
            // observed flow above may still have been computed.
            if (flowResult.ForecastDataSamples.Any())
            {
                volumeResults.Add(await ComputeVolumeModelAsync(flowResult, correspondingObservedResult, entityStore, context.CancellationToken).ConfigureAwait(false));
                logger.LogInformation($"Model volume computed : {flowResult.AreaId} - {flowResult.Type} for {flowResult.Start} to {flowResult.End} in {timer.ElapsedMilliseconds - allPreviousStepsElapsedMs} ms");
                allPreviousStepsElapsedMs = timer.ElapsedMilliseconds;
            }

            context.Progress.ReportProgress(40.0 + (i + 1) * 20.0 / flowResultModel.Count);
        }

        // One dispatcher serves every save and is disposed once all flow and volume results are
        // written.
        using (var dispatcher = context.ComputeDispatcherFactory.Create(model.Name, false))
        {
            // Flow results are saved before any volume result, filling the 60 to 80 band.
            for (var i = 0; i < flowResults.Count; i++)
            {
                context.CancellationToken.ThrowIfCancellationRequested();
                await resultsSaver.SaveResultAsync(flowResults[i], dispatcher).ConfigureAwait(false);
                logger.LogInformation($"Flow result save: {flowResults[i].AreaId} - {flowResults[i].Type} for {flowResults[i].Start} to {flowResults[i].End} in {timer.ElapsedMilliseconds - allPreviousStepsElapsedMs} ms");
                allPreviousStepsElapsedMs = timer.ElapsedMilliseconds;
                context.Progress.ReportProgress(60.0 + (i + 1) * 20.0 / flowResults.Count);
            }

            for (var i = 0; i < volumeResults.Count; i++)
            {
                context.CancellationToken.ThrowIfCancellationRequested();
                await resultsSaver.SaveResultAsync(volumeResults[i], dispatcher).ConfigureAwait(false);
                logger.LogInformation($"Volume result save: {volumeResults[i].AreaId} - {volumeResults[i].Type} for {volumeResults[i].Start} to {volumeResults[i].End} in {timer.ElapsedMilliseconds - allPreviousStepsElapsedMs} ms");
                allPreviousStepsElapsedMs = timer.ElapsedMilliseconds;
                context.Progress.ReportProgress(80.0 + (i + 1) * 20.0 / volumeResults.Count);
            }
        }

        // Reports completion explicitly, since an empty list in any band skips that band's
        // reports.
        context.Progress.ReportProgress(100);
    }

    /// <summary>
    /// Looks up the volume computation type for the flow type; the indexer throws for an unmapped
    /// type.
    /// </summary>
    private async Task<AreaSpilloverObservedComputeResult> ComputeVolumeObsAsync(AreaSpilloverComputeResultBase result, CancellationToken cancellationToken)
    {
        var volumeCompType = Constants.ComputationTypeToVolumeComputationType[result.Type];
        var computer = new AreaSpilloverVolumeComputer();
        return await computer.ComputeAsync(result, volumeCompType, cancellationToken);
    }

    /// <summary>
    /// Unlike the observed path, the volume model also needs the matching observed flow, the
    /// forecast horizon and the entity store.
    /// </summary>
    private Task<AreaSpilloverForecastComputeResult> ComputeVolumeModelAsync(AreaSpilloverForecastComputeResult result, AreaSpilloverObservedComputeResult correspondingObservedResult, IExecutionEntityStore entityStore, CancellationToken cancellationToken)
    {
        var volumeCompType = Constants.ComputationTypeToVolumeComputationType[result.Type];
        var computer = new AreaSpilloverVolumeModelComputer(model.ForecastHorizon, entityStore);
        return computer.ComputeAsync(result, correspondingObservedResult, volumeCompType, cancellationToken);
    }

    /// <summary>
    /// Picks the computer by membership in the observed or forecast type sets; the observed set is
    /// checked first, so a type in both is treated as observed.
    /// </summary>
    private async Task<AreaSpilloverComputeResultBase> ComputeFlowAsync(AreaSpilloverComputeQuery query, AreaSpilloverComputationInput computationInput, CancellationToken cancellationToken)
    {
        if (Constants.ObsComputationTypes.Contains(query.Type))
        {
            AreaSpilloverSpilledFlowComputer computer = new AreaSpilloverSpilledFlowComputer(computationInput);
            return await computer.ComputeAsync(query, cancellationToken).ConfigureAwait(false);
        }

        if (Constants.ForecastComputationTypes.Contains(query.Type))
        {
            AreaSpilloverSpilledFlowModelComputer computer = new AreaSpilloverSpilledFlowModelComputer(computationInput);
            return await computer.ComputeAsync(query, cancellationToken).ConfigureAwait(false);
        }

        // A query type in neither set fails the whole run here, before any result is saved.
        throw new NotImplementedException("Flow Computer for type " + query.Type + " is not implemented");
    }

    /// <summary>
    /// Only descendant weirs flagged for overflow calculation count. The same weir list is filtered
    /// three times, once for each weir type with its own pair of model flags.
    /// </summary>
    private IEnumerable<AreaSpilloverComputationDependency> GetAreaSpilloverComputationDependencies(Area area, IHierarchyService hierarchyService, IInfluxSettingsService influxSettingsService)
    {
        List<AreaSpilloverComputationDependency> dependencies = new();

        IEnumerable<Weir> allDescendantsWeirForArea = hierarchyService.GetDescendantsUsingDefaultHierarchy<Weir>(area.Id)
                                                                      .SelectNonNull()
                                                                      .Where(weir => weir.IncludeInOverflowCalculation);
        // Read per area, so different areas may differ in whether model flow can be used when
        // measured flow is absent.
        bool useVirtualWeir = influxSettingsService.UseVirtualWeirForAreaIndicatorsInSettings(area);

        dependencies.AddRange(GetSpilloverComputationDependenciesForWeirType(allDescendantsWeirForArea, area.Id, WeirType.Collector, useVirtualWeir, model.SewerNetworkFlowAndVolumeComputationEnabled, model.SewerNetworkModelOnlyFlowAndVolumeComputationEnabled));
        dependencies.AddRange(GetSpilloverComputationDependenciesForWeirType(allDescendantsWeirForArea, area.Id, WeirType.StormWater, useVirtualWeir, model.StormWaterFlowAndVolumeComputationEnabled, model.StormWaterModelOnlyFlowAndVolumeComputationEnabled));
        dependencies.AddRange(GetSpilloverComputationDependenciesForWeirType(allDescendantsWeirForArea, area.Id, WeirType.WaterResource, useVirtualWeir, model.WaterResourceFlowAndVolumeComputationEnabled, model.WaterResourceModelOnlyFlowAndVolumeComputationEnabled));

        // Distinct uses record value equality, so entries with the same area, type and series
        // collapse into one.
        return dependencies.Distinct();
    }

    /// <summary>
    /// Returns nothing when both flags are off. When both are on, each weir contributes both its
    /// observed-and-model set and its model-only set.
    /// </summary>
    private IEnumerable<AreaSpilloverComputationDependency> GetSpilloverComputationDependenciesForWeirType(IEnumerable<Weir> allDescendantsWeirForArea, Guid areaId, WeirType weirType, bool useVirtualWeir, bool flowAndVolumeComputationEnabled, bool modelOnlyFlowAndVolumeComputationEnabled)
    {
        List<AreaSpilloverComputationDependency> dependencies = new();
        if (flowAndVolumeComputationEnabled || modelOnlyFlowAndVolumeComputationEnabled)
        {
            foreach (Weir weir in allDescendantsWeirForArea.Where(weir => weir.Type == weirType))
            {
                if (flowAndVolumeComputationEnabled)
                {
                    dependencies.AddRange(GetWeirSpilloverComputationDependencies(weir, areaId, useVirtualWeir));
                }

                if (modelOnlyFlowAndVolumeComputationEnabled)
                {
                    dependencies.AddRange(GetWeirModelSpilloverComputationDependencies(weir, areaId));
                }
            }
        }

        return dependencies;
    }

    /// <summary>
    /// With measured flow, the measured series goes under the observed type and the model series,
    /// if any, under the model type. Without measured flow, the model series is used only when the
    /// area setting allows it, and then it is registered under both types.
    /// </summary>
    private IEnumerable<AreaSpilloverComputationDependency> GetWeirSpilloverComputationDependencies(Weir weir, Guid areaId, bool useVirtualWeir)
    {
        List<AreaSpilloverComputationDependency> dependencies = new();
        if (weir.FlowTimeSeries != null)
        {
            dependencies.Add(new AreaSpilloverComputationDependency { AreaId = areaId, TimeSeries = weir.FlowTimeSeries, Type = Constants.ComputationTypeForWeirType[weir.Type] });
            if (weir.ModelFlowTimeSeries != null)
            {
                dependencies.Add(new AreaSpilloverComputationDependency { AreaId = areaId, TimeSeries = weir.ModelFlowTimeSeries, Type = Constants.ModelComputationTypeForWeirType[weir.Type] });
            }
        }
        else
        {
            // Example: a weir with no measured flow but a model series, with the setting on,
            // yields two entries that share that model series, one for each type.
            if (useVirtualWeir && weir.ModelFlowTimeSeries != null)
            {
                dependencies.Add(new AreaSpilloverComputationDependency { AreaId = areaId, TimeSeries = weir.ModelFlowTimeSeries, Type = Constants.ComputationTypeForWeirType[weir.Type] });
                dependencies.Add(new AreaSpilloverComputationDependency { AreaId = areaId, TimeSeries = weir.ModelFlowTimeSeries, Type = Constants.ModelComputationTypeForWeirType[weir.Type] });
            }
        }

        return dependencies;
    }

    /// <summary>
    /// Uses a separate pair of type maps, so model-only entries never clash with the types produced
    /// by GetWeirSpilloverComputationDependencies; a weir without a model series adds nothing.
    /// </summary>
    private IEnumerable<AreaSpilloverComputationDependency> GetWeirModelSpilloverComputationDependencies(Weir weir, Guid areaId)
    {
        List<AreaSpilloverComputationDependency> dependencies = new();
        if (weir.ModelFlowTimeSeries != null)
        {
            dependencies.Add(new AreaSpilloverComputationDependency { AreaId = areaId, TimeSeries = weir.ModelFlowTimeSeries, Type = Constants.ComputationModelTypeForWeirType[weir.Type] });
            dependencies.Add(new AreaSpilloverComputationDependency { AreaId = areaId, TimeSeries = weir.ModelFlowTimeSeries, Type = Constants.ModelComputationModelTypeForWeirType[weir.Type] });
        }

        return dependencies;
    }

    /// <summary>
    /// A record, so equality covers the series together with the inherited members, which is what
    /// the Distinct in GetAreaSpilloverComputationDependencies depends on.
    /// </summary>
    internal sealed record AreaSpilloverComputationDependency : AreaSpilloverComputationBase
    {
        public ScalarTimeSeries TimeSeries { get; init; }
    }
}
