/*
 * Sets up derived series on catchments and catchment collections when they are saved. Each OnSave
 * gets or creates a drain flow series under DrainFlowTag and, only when that call returns a
 * series, an hourly drain volume series under DrainVolume1hTag whose compute method integrates
 * that flow series. Quantity and compute method are passed as lambdas to the IfNotConfigured
 * helpers, so the lookup or aggregation object is built only if the helper calls it. The two
 * getters read the same tags, so they find what OnSave attached.
 */
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.General
{
	internal static class CatchmentExtensions
	{
		public const string DrainFlowTag = "DrainFlow";
		public const string DrainVolume1hTag = "DrainVolume1h";

		public const string CatchmentExtenstionsCreator = "MonitoringCatchment";

		/// <summary>
		/// Looks the series up by DrainFlowTag on the entity; returns null when nothing is attached
		/// under that tag.
		/// </summary>
		public static ScalarTimeSeries? GetDrainFlowTimeSeries(IInfluxEntity entity)
		{
			return entity.GetAttachedScalarTimeSeries(DrainFlowTag);
		}

		public static ScalarTimeSeries? GetDrainVolumeTimeSeries(this IInfluxEntity entity)
		{
            return entity.GetAttachedScalarTimeSeries(DrainVolume1hTag);
        }

		/// <summary>
		/// The volume series depends on the flow series: it is set up only after the flow series
		/// exists and takes it as its aggregation input.
		/// </summary>
		public static void OnSave(Catchment entity, IInfluxEntitySaveChangesContext context)
        {
            var drainFlowSerie = context.GetOrCreateAttachedSeries(entity, DrainFlowTag, GeneralResources.DrainFlow)
	            .AssignStandardQuantityIfNotConfigured(() =>
	            {
		            return context.GetStandardQuantity(StandardQuantities.MassFlowRate);
	            });

            // When no flow series comes back, no volume series is created, since its compute
            // method would have no input.
            if (drainFlowSerie != null)
            {
	            context.GetOrCreateAttachedSeries(entity, DrainVolume1hTag, GeneralResources.DrainVolume1h)
		            .AssignStandardQuantityIfNotConfigured(() =>
		            {
			            return context.GetStandardQuantity(StandardQuantities.Volume);
		            })
		            .AssignComputeMethodIfNotConfigured(() =>
		            {
			            // The integral of the flow series over each hour gives the volume drained
			            // in that hour.
			            return new PeriodicAggregation
			            {
				            AggregationFunction = PeriodicAggregationFunction.Integration,
				            ComputePeriod = TimeSpan.FromHours(1),
				            InputTimeSeries = drainFlowSerie
			            };
		            });
            }
        }

        /// <summary>
        /// Same flow-then-volume sequence as the Catchment overload, with one extra step that
        /// disables the collection's flow series.
        /// </summary>
        public static void OnSave(CatchmentCollection entity, IInfluxEntitySaveChangesContext context)
        {
	        var drainFlowSerie = context.GetOrCreateAttachedSeries(entity, DrainFlowTag, GeneralResources.DrainFlow)
		        .AssignStandardQuantityIfNotConfigured(() =>
		        {
			        return context.GetStandardQuantity(StandardQuantities.MassFlowRate);
		        });

	        if (drainFlowSerie != null)
	        {
		        // The Catchment overload has no such step; even when disabled here, the flow
		        // series is still the input of the hourly volume series below.
		        drainFlowSerie.DisableTimeSeriesIfNotConfigured();

                context.GetOrCreateAttachedSeries(entity, DrainVolume1hTag, GeneralResources.DrainVolume1h)
			        .AssignStandardQuantityIfNotConfigured(() =>
			        {
				        return context.GetStandardQuantity(StandardQuantities.Volume);
			        })
			        .AssignComputeMethodIfNotConfigured(() =>
			        {
				        return new PeriodicAggregation
				        {
					        AggregationFunction = PeriodicAggregationFunction.Integration,
					        ComputePeriod = TimeSpan.FromHours(1),
					        InputTimeSeries = drainFlowSerie
				        };
			        });
	        }
        }
    }
}
