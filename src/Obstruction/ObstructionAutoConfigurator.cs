/*
 * Brings a configuration version up to date for the blockage module. It fills in missing
 * quantities on the level series of sensors used by blockage models, and it adds the blockage and
 * overload event types when they are absent. Configure runs three independent steps against the
 * same context. Each step only adds or updates what is missing, so running it again on a
 * configured version adds nothing further.
 */
using System;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.AutoConfigurators;
using FendaVia.Influx.Configuration;
using FendaVia.Em2s.Tagging;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring;
using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Shared;

namespace FendaVia.Influx.Monitoring.Obstruction
{
	/// <summary>
	/// Configurateur de base du module "Influx.Monitoring.Extends"
	/// </summary>
	public class ObstructionAutoConfigurator : IConfigurationVersionAutoConfigurator
    {
      /// <summary>
      /// Automatic version configuration the provided context.
      /// </summary>
      /// <param name="context">The environment.</param>
      public void Configure(IAutoConfigurationVersionContext context)
      {
        AssignStandardQuantityIfNotConfigured(context);
        CreateEventTypeIfNotExist( context, ObstructionEvent.EventTypeId, ObstructionResourcesUI.EventTypeBlockage );
        CreateEventTypeIfNotExist( context, OverloadEvent.EventTypeId, ObstructionResourcesUI.EventTypeOverload );
      }

			private static void CreateEventTypeIfNotExist(IAutoConfigurationVersionContext context, Guid eventTypeId,
				string eventTypeName)
			{
				// SingleOrDefault returns null when no entity has this id and throws if more than
				// one does.
				var eventType = context.Entities.SingleOrDefault(entity => entity.Id == eventTypeId);
				if (eventType == null)
				{
					eventType = new StandardEventType
					{
						Id = eventTypeId,
						Name = eventTypeName,
						Quantity = StandardQuantities.Count
					};
					// The type is added only when the id is unknown; an existing entity with the
					// same id is left as is, whatever its name.
					context.AddEntity(eventType);
				}
			}

			private static void AssignStandardQuantityIfNotConfigured(IAutoConfigurationVersionContext context)
			{
					var obstructionsModels = context.Entities.OfType<ObstructionModel>().ToList();
					// The water column height quantity is looked up only when at least one
					// blockage model exists.
					if (obstructionsModels.Any())
					{
						var waterColumnHeightQuantity = context.GetQuantity(StandardQuantities.WaterColumnHeight);
						obstructionsModels.ForEach(model =>
						{
							// Models whose level meter id matches no SensorWithLevel in the
							// context are skipped.
							var levelMeter = context.Entities.OfType<SensorWithLevel>().FirstOrDefault(e => e.Id == model.LevelMeter.Id);
							if (levelMeter != null)
							{
								UpdateScalarTimeSeriesQuantity(context, levelMeter, "HourlyDryWeatherLevelTimeSeries",
									waterColumnHeightQuantity);
								UpdateScalarTimeSeriesQuantity(context, levelMeter, "HourlyMeanLevelTimeSeries",
									waterColumnHeightQuantity);
							}
						});
					}
			}

			private static void UpdateScalarTimeSeriesQuantity(IAutoConfigurationVersionContext context,
				SensorWithLevel entity, string tag, StandardQuantity quantity)
			{
				var series = context.GetAttachedSeries(entity, tag);
				// A missing series is skipped, and a series that already carries a quantity is
				// left untouched; only an assigned series is marked as updated.
				if (series != null && series.Quantity == null)
				{
					series.AssignStandardQuantityIfNotConfigured(() => quantity);
					context.UpdateEntity(series);
				}
			}
		}
}
