/*
 * Writes computed area storage indicators into the area's attached scalar time series and reports
 * each write to the compute dispatcher. The public SaveResultAsync checks the runtime type of the
 * result and hands it to the observed-result or forecast-result overload. Both overloads look up
 * the series tagged for dynamic stored volume and for maximum stored volume, and skip a series
 * that is not attached. They also skip an indicator whose samples are null or empty.
 * CleanObservedAttachedTimeSeries deletes samples from the same two series between the query's
 * start and end.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData;
using FendaVia.Influx.Execution;

using Lordetro.Em2s.Application.TimeSeries;

namespace FendaVia.Influx.Monitoring.Storage;

internal static class AreaStorageIndicatorsComputeResultSaver
{
	public static async Task SaveResultsAsync(
		IEnumerable<AreaStorageIndicatorsComputeResultBase> results,
		IComputeDispatcher dispatcher,
		CancellationToken cancellationToken = default)
	{
		ValidationHelper.IsNotNull(results);
		ValidationHelper.IsNotNull(dispatcher);

		// Results are saved one after another, so an exception on one result stops the rest from
		// being saved.
		foreach (var result in results)
		{
			await SaveResultAsync(result, dispatcher, cancellationToken);
		}
	}

	public static async Task CleanObservedAttachedTimeSeries(
		AreaStorageIndicatorsComputeQuery query, CancellationToken cancellationToken)
	{
		// An area without the attached series has nothing to clean, so its deletion is skipped.
		var areaObservedDynamicStoredVolumeSerie = query.Area.GetAttachedScalarTimeSeries(AreaEntityAutoConfigurator.AreaDynamicStoredVolumeTag);
		if (areaObservedDynamicStoredVolumeSerie != null)
		{
			await areaObservedDynamicStoredVolumeSerie.DeleteDataSamplesAsync(new DataSamplesDeletionCriteria(query.Start, query.End), cancellationToken)
				.ConfigureAwait(false);
		}

		var areaObservedMaximumStoredVolumeSerie = query.Area.GetAttachedScalarTimeSeries(AreaEntityAutoConfigurator.AreaMaxStoredVolumeTag);
		if (areaObservedMaximumStoredVolumeSerie != null)
		{
			await areaObservedMaximumStoredVolumeSerie.DeleteDataSamplesAsync(new DataSamplesDeletionCriteria(query.Start, query.End), cancellationToken)
				.ConfigureAwait(false);
		}
	}

	public static async Task SaveResultAsync(
		AreaStorageIndicatorsComputeResultBase result,
		IComputeDispatcher dispatcher,
		CancellationToken cancellationToken = default)
	{
		ValidationHelper.IsNotNull(result);
		ValidationHelper.IsNotNull(dispatcher);

		// The type checks decide between plain observed samples and forecasts keyed by forecast
		// time.
		if (result is AreaStorageIndicatorsComputeResult areaStorageIndicators)
		{
			await SaveResultAsync(areaStorageIndicators, dispatcher, cancellationToken).ConfigureAwait(false);

		}
		else if (result is AreaStorageIndicatorsComputeForecastResult forecastArea)
		{
			await SaveResultAsync(forecastArea, dispatcher, cancellationToken).ConfigureAwait(false);
		}
		else
		{
			// Any other subclass of AreaStorageIndicatorsComputeResultBase fails here rather than
			// being silently ignored.
			throw new NotImplementedException($"{result.GetType()} type is not handled by {nameof(AreaStorageIndicatorsComputeResultSaver)}");
		}
	}

	private static async Task SaveResultAsync(
		AreaStorageIndicatorsComputeResult result,
		IComputeDispatcher dispatcher,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// The sample sequence is enumerated several times: by Any, by ToList and again by the
		// dispatcher. It therefore has to give the same items on each pass.
		if (result.DynamicStoredVolumeSamples != null && result.DynamicStoredVolumeSamples.Any())
		{
			// store area observed
			var areaDynamicStoredVolumeSerieObserved = result.Area.GetAttachedScalarTimeSeries(AreaEntityAutoConfigurator.AreaDynamicStoredVolumeTag);
			// Like the cleanup path, an area without the attached series is skipped.
			if (areaDynamicStoredVolumeSerieObserved != null)
			{
				await areaDynamicStoredVolumeSerieObserved.SaveDataSamplesAsync(result.DynamicStoredVolumeSamples.ToList(), cancellationToken)
					.ConfigureAwait(false);

				// The dispatcher is called only after the save has completed, so a save that
				// throws leaves the dispatcher without that batch.
				dispatcher.AppendObservedCompute(result.DynamicStoredVolumeSamples, areaDynamicStoredVolumeSerieObserved);
			}
		}

		if (result.MaximumStoredVolumeSamples != null && result.MaximumStoredVolumeSamples.Any())
		{
			// store area observed
			var areaMaximumStoredVolumeSerieObserved = result.Area.GetAttachedScalarTimeSeries(AreaEntityAutoConfigurator.AreaMaxStoredVolumeTag);
			if (areaMaximumStoredVolumeSerieObserved != null)
			{
				await areaMaximumStoredVolumeSerieObserved.SaveDataSamplesAsync(result.MaximumStoredVolumeSamples.ToList(), cancellationToken)
					.ConfigureAwait(false);

				dispatcher.AppendObservedCompute(result.MaximumStoredVolumeSamples, areaMaximumStoredVolumeSerieObserved);
			}
		}
	}

	private static async Task SaveResultAsync(
		AreaStorageIndicatorsComputeForecastResult result,
		IComputeDispatcher dispatcher,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		
		if (result.DynamicStoredVolumeForecastSamples != null && result.DynamicStoredVolumeForecastSamples.Any())
		{
			var areaDynamicStoredVolumeSerieObserved = result.Area.GetAttachedScalarTimeSeries(AreaEntityAutoConfigurator.AreaDynamicStoredVolumeTag);

			// The if statement guards only the loop. With no attached series, every forecast for
			// this indicator is dropped.
			if (areaDynamicStoredVolumeSerieObserved != null)
			foreach (var forecast in result.DynamicStoredVolumeForecastSamples)
			{
				// Each forecast is saved on its own, keeping its forecast time, so several
				// forecasts can be stored on one series.
				await areaDynamicStoredVolumeSerieObserved.SaveForecastDataSamplesAsync(forecast, cancellationToken)
					.ConfigureAwait(false);

				// The dispatcher gets the samples together with their forecast time, which tells
				// apart batches written to the same series.
				dispatcher.AppendForecastCompute(forecast.DataSamples, forecast.Forecast.Time, areaDynamicStoredVolumeSerieObserved);
			}
		}

		if (result.MaximumStoredVolumeForecastSamples != null && result.MaximumStoredVolumeForecastSamples.Any())
		{
			var areaMaximumStoredVolumeSerieObserved = result.Area.GetAttachedScalarTimeSeries(AreaEntityAutoConfigurator.AreaMaxStoredVolumeTag);

			if (areaMaximumStoredVolumeSerieObserved != null)
			foreach (var forecast in result.MaximumStoredVolumeForecastSamples)
			{
				await areaMaximumStoredVolumeSerieObserved.SaveForecastDataSamplesAsync(forecast, cancellationToken)
					.ConfigureAwait(false);

				dispatcher.AppendForecastCompute(forecast.DataSamples, forecast.Forecast.Time, areaMaximumStoredVolumeSerieObserved);
			}
		}
	}
}
