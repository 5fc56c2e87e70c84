/*
 * Writes area spillover computation results into the scalar time series attached to an area's
 * entity, and tells a compute dispatcher what was written. A computation type string is mapped to
 * a tag, and the tag selects the attached series; a type without an entry in the map fails at
 * lookup. Observed samples are trimmed to the result's period. For observed flow or volume types,
 * the series' data over that period is deleted first so the new samples replace it. Forecast
 * samples are then saved one forecast at a time, and nothing is written when the area has no
 * series for the tag.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData;
using FendaVia.Influx.Execution;
using Lordetro.Em2s.Application.TimeSeries;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

/// <summary>
/// A class that store results for <see cref="AreaSpilloverComputeAction"/> 
/// </summary>
internal class AreaSpilloverComputeResultSaver
{
    /// <summary>
    /// Keys are the identifier names of the Constants members (through nameof), not their values,
    /// so a result's Type must equal such a name. Each type and its "Model"-suffixed variant share
    /// one tag: StormWaterSpilledFlowType and StormWaterSpilledFlowModelType both select
    /// StormWaterSpilledFlowTag, so they read and write the same series.
    /// </summary>
    private static readonly Dictionary<string,string> TagForComputationType = new()
    {
        { nameof(Constants.StormWaterSpilledFlowType), CollectionSystemAutoConfigurator.StormWaterSpilledFlowTag },
        { nameof(Constants.StormWaterSpilledFlowModelType), CollectionSystemAutoConfigurator.StormWaterSpilledFlowTag },
        { nameof(Constants.StormWaterModelSpilledFlowType), CollectionSystemAutoConfigurator.StormWaterModelSpilledFlowTag },
        { nameof(Constants.StormWaterModelSpilledFlowModelType), CollectionSystemAutoConfigurator.StormWaterModelSpilledFlowTag },
        { nameof(Constants.SewerNetworkSpilledFlowType), CollectionSystemAutoConfigurator.SewerNetworkSpilledFlowTag },
        { nameof(Constants.SewerNetworkSpilledFlowModelType), CollectionSystemAutoConfigurator.SewerNetworkSpilledFlowTag },
        { nameof(Constants.SewerNetworkModelSpilledFlowType), CollectionSystemAutoConfigurator.SewerNetworkModelSpilledFlowTag },
        { nameof(Constants.SewerNetworkModelSpilledFlowModelType), CollectionSystemAutoConfigurator.SewerNetworkModelSpilledFlowTag },
        { nameof(Constants.WaterResourceSpilledFlowType), CollectionSystemAutoConfigurator.WaterResourceSpilledflowTag },
        { nameof(Constants.WaterResourceSpilledFlowModelType), CollectionSystemAutoConfigurator.WaterResourceSpilledflowTag },
        { nameof(Constants.WaterResourceModelSpilledFlowType), CollectionSystemAutoConfigurator.WaterResourceModelSpilledflowTag },
        { nameof(Constants.WaterResourceModelSpilledFlowModelType), CollectionSystemAutoConfigurator.WaterResourceModelSpilledflowTag },
        { nameof(Constants.VolumeOfStormWaterSpilledFlowType), CollectionSystemAutoConfigurator.VolumeOfStormWaterSpilledFlowTag },
        { nameof(Constants.VolumeOfStormWaterSpilledFlowModelType), CollectionSystemAutoConfigurator.VolumeOfStormWaterSpilledFlowTag },
        { nameof(Constants.VolumeOfStormWaterModelSpilledFlowType), CollectionSystemAutoConfigurator.VolumeOfStormWaterModelSpilledFlowTag },
        { nameof(Constants.VolumeOfStormWaterModelSpilledFlowModelType), CollectionSystemAutoConfigurator.VolumeOfStormWaterModelSpilledFlowTag },
        { nameof(Constants.VolumeOfSewerNetworkSpilledFlowType), CollectionSystemAutoConfigurator.VolumeOfSewerNetworkSpilledFlowTag },
        { nameof(Constants.VolumeOfSewerNetworkSpilledFlowModelType), CollectionSystemAutoConfigurator.VolumeOfSewerNetworkSpilledFlowTag },
        { nameof(Constants.VolumeOfSewerNetworkModelSpilledFlowType), CollectionSystemAutoConfigurator.VolumeOfSewerNetworkModelSpilledFlowTag },
        { nameof(Constants.VolumeOfSewerNetworkModelSpilledFlowModelType), CollectionSystemAutoConfigurator.VolumeOfSewerNetworkModelSpilledFlowTag },
        { nameof(Constants.VolumeOfWaterResourceSpilledFlowType), CollectionSystemAutoConfigurator.VolumeOfWaterResourceSpilledflowTag },
        { nameof(Constants.VolumeOfWaterResourceSpilledFlowModelType), CollectionSystemAutoConfigurator.VolumeOfWaterResourceSpilledflowTag },
        { nameof(Constants.VolumeOfWaterResourceModelSpilledFlowType), CollectionSystemAutoConfigurator.VolumeOfWaterResourceModelSpilledflowTag },
        { nameof(Constants.VolumeOfWaterResourceModelSpilledFlowModelType), CollectionSystemAutoConfigurator.VolumeOfWaterResourceModelSpilledflowTag }
    };
    
    /// <summary>
    /// Resolves the InfluxEntity behind an area id; every clean and save method reaches the
    /// attached series through it.
    /// </summary>
    private readonly IExecutionEntityStore entityStore;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="entityStore">An <see cref="IExecutionEntityStore"/> instance.</param>
    public AreaSpilloverComputeResultSaver(IExecutionEntityStore entityStore)
    {
        this.entityStore = entityStore;
    }


    /// <summary>
    /// Get the tag associated to a given computation type.
    /// </summary>
    public static string GetTagFromComputationType(string computationType)
    {
        // Uses the dictionary indexer, so an unknown type throws instead of returning null.
        return TagForComputationType[computationType];
    }
    
    /// <summary>
    /// Clean the <see cref="ScalarTimeSeries"/> attached to the <see cref="Influx.InfluxEntity"/> of the <paramref name="result"/> if it exists.
    /// </summary>
    /// <param name="result">An <see cref="AreaSpilloverComputeResultBase"/> instance.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> instance.</param>
    /// <returns>A <see cref="Task"/> instance.</returns>
    public async Task CleanObservedAttachedTimeSeriesAsync(AreaSpilloverComputeResultBase result,CancellationToken cancellationToken)
    {
        ValidationHelper.IsNotNull(result);
        var entity = entityStore.GetEntity<InfluxEntity>(result.AreaId);
        // The tag lookup throws for a type missing from the map, before any entity data is
        // touched.
        var timeSeries = entity.GetAttachedScalarTimeSeries(TagForComputationType[result.Type]);
        if (timeSeries != null)
        {
            // Deletes only the samples between the result's Start and End, leaving data outside
            // that window untouched; when the area has no series under the tag, nothing happens.
            await timeSeries.DeleteDataSamplesAsync(new DataSamplesDeletionCriteria(result.Start,result.End), cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Performs the same deletion as CleanObservedAttachedTimeSeriesAsync, but takes the type and
    /// window from a query, using its StartTime and EndTime.
    /// </summary>
    public async Task CleanObservedAttachedTimeSeries(AreaSpilloverComputeQuery computeQuery, CancellationToken cancellationToken)
    {
        ValidationHelper.IsNotNull(computeQuery);
        var entity = entityStore.GetEntity<InfluxEntity>(computeQuery.AreaId);
        var timeSeries = entity.GetAttachedScalarTimeSeries(TagForComputationType[computeQuery.Type]);
        if (timeSeries != null)
        {
            await timeSeries.DeleteDataSamplesAsync(new DataSamplesDeletionCriteria(computeQuery.StartTime, computeQuery.EndTime), cancellationToken).ConfigureAwait(false);
        }
    }


    /// <summary>
    /// Saves the <see cref="AreaSpilloverComputeResultBase"/>.
    /// </summary>
    /// <param name="result">An <see cref="AreaSpilloverComputeResultBase"/> instance.</param>
    /// <param name="dispatcher">An <see cref="IComputeDispatcher"/> instance.</param>
    public async Task SaveResultAsync(AreaSpilloverComputeResultBase result, IComputeDispatcher dispatcher)
    {
        ValidationHelper.IsNotNull(result);
        ValidationHelper.IsNotNull(dispatcher);
        var entity = this.entityStore.GetEntity<InfluxEntity>(result.AreaId);
        // Can be null when the entity has no series for the tag; the observed path then saves
        // nothing, and the forecast branch checks for null before use.
        var timeSeries = entity.GetAttachedScalarTimeSeries(TagForComputationType[result.Type]);
        
        // Enregistrement de l'observation (à l'aplat)
        await SaveObsResultAsync(timeSeries,result,dispatcher).ConfigureAwait(false);
        
        // Gestion du résultat de prévision
        if (result is AreaSpilloverForecastComputeResult forecastResult && timeSeries != null)
        {
            // A forecast result for an area without an attached series is skipped, as the
            // observed path skips it.
            await SaveForecastResultAsync(timeSeries,forecastResult,dispatcher).ConfigureAwait(false);
        }
        

    }

    /// <summary>
    /// Saves each forecast in turn and reports it to the dispatcher with that forecast's time; a
    /// null ForecastDataSamples saves nothing. Unlike the observed path, the series' Source is not
    /// checked here.
    /// </summary>
    private static async Task SaveForecastResultAsync(ScalarTimeSeries timeSeries, AreaSpilloverForecastComputeResult result,
        IComputeDispatcher dispatcher)
    {
        // Enregistrement de la prévision
        if (result.ForecastDataSamples != null)
        {
            foreach (var forecast in result.ForecastDataSamples)
            {
                await timeSeries.SaveForecastDataSamplesAsync(forecast).ConfigureAwait(false);
                // Runs only after the save for this forecast completes, so a save that throws is
                // never reported and stops the remaining forecasts.
                dispatcher.AppendForecastCompute(forecast.DataSamples, forecast.Forecast.Time,timeSeries);
            }
        }
    }
    
    /// <summary>
    /// Returns an empty array when there are no samples, no attached series, or a series without a
    /// Source; otherwise it keeps the samples inside the period, with both ends inclusive. Example:
    /// for a period of 00:00–06:00, samples at 23:00 the day before, 00:00, 06:00 and 07:00 keep
    /// only 00:00 and 06:00.
    /// </summary>
    private static DataSample<double>[] GetObsSamplesToSave(AreaSpilloverComputeResultBase result, ScalarTimeSeries? attachedTimeSeries)
    {
        if (result.Samples == null || attachedTimeSeries == null || attachedTimeSeries.Source == null)
        {
            return [];
        }
        return result.Samples
            .Where(s => s.Time >= result.Start && s.Time <= result.End)
            .ToArray();
    }
    

    /// <summary>
    /// Receives a series that may be null; the empty array from GetObsSamplesToSave in that case
    /// keeps the series from being dereferenced.
    /// </summary>
    private async Task SaveObsResultAsync(ScalarTimeSeries attachedTimeSeries, AreaSpilloverComputeResultBase result,IComputeDispatcher dispatcher)
    {
        var samplesToSave = GetObsSamplesToSave(result,attachedTimeSeries);
        // An empty selection skips both cleaning and saving, so the existing data in the period
        // stays as it was.
        if (samplesToSave.Length > 0)
        {
            // For observed flow and volume types the period is cleared first, so the saved samples
            // replace the earlier values over the same window instead of mixing with them. Other
            // types, such as forecast ones, are appended without clearing. The deletion uses the
            // same Start and End as the sample filter.
            if (Constants.IsObservedVolumeComputationType(result.Type) || Constants.IsObservedFlowComputationType(result.Type))
            {
                // Passes CancellationToken.None because this save path takes no token of its own.
                await CleanObservedAttachedTimeSeriesAsync(result,CancellationToken.None).ConfigureAwait(false);
            }
            
            // Peu importe le type, il faut ajouter les données à sauvegarder !
            await attachedTimeSeries.SaveDataSamplesAsync(samplesToSave).ConfigureAwait(false);
            // Called after the save, so the dispatcher is only told of samples whose save
            // completed.
            dispatcher.AppendObservedCompute(samplesToSave,attachedTimeSeries);
        }
    }

}
