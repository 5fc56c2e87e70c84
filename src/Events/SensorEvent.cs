/*
 * Registers threshold events for flow meters, level meters (level and height), retention tanks and
 * storage tanks. At initialization each entity's sensor event settings and thresholds are read.
 * Where computation is enabled and at least one threshold generates events, an instant method is
 * registered over the matching time series. At each evaluated time, DetectSensorEvent returns the
 * measured value tagged with the level of the first matching threshold, or an empty point. The
 * nested severity method then turns the levels gathered over an event's points into Critical,
 * Warning or Information.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Influx.Contracts;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Em2s.Extensibility;
using FendaVia.Em2s.Utilities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Events;
using FendaVia.Influx.Hierarchies;

namespace FendaVia.Influx.Monitoring.Events
{
	/// <summary>
	/// Events of This module
	/// </summary>
	public class SensorEvent : IEntityEventFactory
	{
		/// <summary> Flux Threshold event definition </summary>
		static readonly EventDefinition FlowThresholdEventDefinition = EventDefinition
			.Create(new Guid("FB7234EF-463C-4B4D-9449-FB5BC47A6A07"), EventCategory.Hydraulics
				, StandardEventTypes.SensorFlowThreshold,
				LocalizableString.FromResource(() => EventsResourcesUI.FlowThreshold), StandardEventQuantificationMethods.Max,
				 StandardEventOccurrenceQuantificationMethods.Max)
			.WithSeverityMethod(new SensorThresholdSeverity())
			.WithQuantificationUnit(StandardQuantities.VolumeFlow)
			.Register();

		/// <summary> Level  Threshold event definition </summary>
		static readonly EventDefinition LevelThresholdEventDefinition = EventDefinition
			.Create(new Guid("51BD84D7-BBA9-42EC-A0E7-CD3CC1288C30"), EventCategory.Hydraulics
				, StandardEventTypes.SensorLevelThreshold,
				LocalizableString.FromResource(() => EventsResourcesUI.LevelThreshold), StandardEventQuantificationMethods.Max,
				StandardEventOccurrenceQuantificationMethods.Max)
			.WithSeverityMethod(new SensorThresholdSeverity())
			.WithQuantificationUnit(StandardQuantities.Length)
			.Register();


		/// <summary> Height Threshold event definition </summary>
		static readonly EventDefinition HeightThresholdEventDefinition = EventDefinition
			.Create(new Guid("768D32A4-E5ED-4FB5-A606-6320DEE3349E"), EventCategory.Hydraulics
				, StandardEventTypes.SensorHeightThreshold,
				LocalizableString.FromResource(() => EventsResourcesUI.HeightThreshold), StandardEventQuantificationMethods.Max,
				StandardEventOccurrenceQuantificationMethods.Max)
			.WithSeverityMethod(new SensorThresholdSeverity())
			.WithQuantificationUnit(StandardQuantities.Length)
			.Register();

		/// <summary> Volume Threshold event definition </summary>
		static readonly EventDefinition VolumeThresholdEventDefinition = EventDefinition
			.Create(new Guid("921617BE-D62D-4A1C-968A-EF6414521DB1"), EventCategory.Hydraulics
				, StandardEventTypes.SensorVolumeThreshold,
				LocalizableString.FromResource(() => EventsResourcesUI.VolumeThreshold), StandardEventQuantificationMethods.Max,
				StandardEventOccurrenceQuantificationMethods.Max)
			.WithSeverityMethod(new SensorThresholdSeverity())
			.WithQuantificationUnit(StandardQuantities.Volume)
			.Register();


		/// <inheritdoc />
		public void InitializeEventDependencies(IExecutionEntityStore store, IEntityEventDependencies dependencies)
		{
			// In this method, details content is registered only for the flow definition; the
			// level, height and volume definitions get none.
			dependencies.RegisterEventDetailsContent<FlowMeter>(FlowThresholdEventDefinition, (entity, _, content) => entity.BuildGeneralTab(content.MainChart, store.GetService<IHierarchyService>()));

			foreach (var sensor in store.Entities.OfType<FlowMeter>())
			{
				// Settings are resolved per entity through the default hierarchy; a null setting
				// fails the next check and the sensor is skipped.
				var setting = dependencies.SettingsService.GetSettingUsingDefaultHierarchy<SensorEventGlobalSettings>(sensor);
				if (setting?.EnableEventComputation != true)
					continue;

				// The negated lifted comparison is true both when the list is null and when it is
				// empty, since null > 0 evaluates to false.
				if (!(sensor.FlowThresholds?.Count > 0) || sensor.FlowTimeSeries == null)
					continue;

				// A sensor whose thresholds all have GenerateEvent false registers nothing, so no
				// detection ever runs for it.
				if (!sensor.FlowThresholds.Any(t => t.GenerateEvent))
					continue;

				// The lambda captures the foreach variable, which is fresh on each iteration, so
				// each registration reads its own sensor's thresholds and series. The detection
				// and close durations come from the resolved setting; its constructor sets them to
				// zero and one hour.
				dependencies.RegisterEventInstantMethod(sensor, FlowThresholdEventDefinition,
					(_, context) => DetectSensorEvent(context, sensor.FlowThresholds, sensor.FlowTimeSeries),
					sensor.FlowTimeSeries).SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
						.SetCloseDuration(setting.AutoCloseDuration);
			}

			// A level meter can register two independent events from the same setting, and each is
			// checked on its own, so a meter with only height thresholds still gets the height
			// event.
			foreach (var sensor in store.Entities.OfType<LevelMeter>())
			{
				var setting = dependencies.SettingsService.GetSettingUsingDefaultHierarchy<SensorEventGlobalSettings>(sensor);

				// Level treatment
				if (setting?.EnableEventComputation == true)
				{
					if (sensor.LevelThresholds?.Count > 0 && sensor.LevelTimeSeries != null)
					{
						if (sensor.LevelThresholds.Any(t => t.GenerateEvent))
						{
							dependencies.RegisterEventInstantMethod(sensor, LevelThresholdEventDefinition,
									(_, context) => DetectSensorEvent(context, sensor.LevelThresholds, sensor.LevelTimeSeries),
									sensor.LevelTimeSeries).SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
								.SetCloseDuration(setting.AutoCloseDuration);
						}

					}
				}

				// Height treatment
				if (setting?.EnableEventComputation == true)
				{
					if (sensor.HeightThresholds?.Count > 0 && sensor.HeightTimeSeries != null)
					{
						if (sensor.HeightThresholds.Any(t => t.GenerateEvent))
						{
							dependencies.RegisterEventInstantMethod(sensor, HeightThresholdEventDefinition,
									(_, context) => DetectSensorEvent(context, sensor.HeightThresholds, sensor.HeightTimeSeries),
									sensor.HeightTimeSeries).SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
								.SetCloseDuration(setting.AutoCloseDuration);
						}
					}
				}
			}


			// Retention tanks and storage tanks run identical loops and both feed
			// VolumeThresholdEventDefinition.
			foreach (var sensor in store.Entities.OfType<RetentionTank>())
			{
				var setting = dependencies.SettingsService.GetSettingUsingDefaultHierarchy<SensorEventGlobalSettings>(sensor);
				if (setting?.EnableEventComputation != true)
					continue;

				if (!(sensor.VolumeThresholds?.Count > 0) || sensor.VolumeTimeSeries == null)
					continue;

				if (!sensor.VolumeThresholds.Any(t => t.GenerateEvent))
					continue;

				dependencies.RegisterEventInstantMethod(sensor, VolumeThresholdEventDefinition,
					(_, context) => DetectSensorEvent(context, sensor.VolumeThresholds, sensor.VolumeTimeSeries),
					sensor.VolumeTimeSeries).SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
						.SetCloseDuration(setting.AutoCloseDuration);

			}
			foreach (var sensor in store.Entities.OfType<StorageTank>())
			{
				var setting = dependencies.SettingsService.GetSettingUsingDefaultHierarchy<SensorEventGlobalSettings>(sensor);
				if (setting?.EnableEventComputation != true)
					continue;

				if (!(sensor.VolumeThresholds?.Count > 0) || sensor.VolumeTimeSeries == null)
					continue;

				if (!sensor.VolumeThresholds.Any(t => t.GenerateEvent))
					continue;

				dependencies.RegisterEventInstantMethod(sensor, VolumeThresholdEventDefinition,
					(_, context) => DetectSensorEvent(context, sensor.VolumeThresholds, sensor.VolumeTimeSeries),
					sensor.VolumeTimeSeries).SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
						.SetCloseDuration(setting.AutoCloseDuration);

			}
		}
		/// <summary>
		/// Thresholds and their conditions are scanned in list order, and the first verified
		/// condition wins. If a Warning threshold is listed before an Alert threshold and the value
		/// satisfies both, the point carries Warning.
		/// </summary>
		private EventData DetectSensorEvent(EntityEventInstantDataComputeContext context, IList<SensorThreshold> thresholds, ScalarTimeSeries timeSeries)
		{
			var flow = context.Get(timeSeries);
			// Invalid or missing samples fall through to an empty point instead of producing data.
			if (flow.IsValidAndNotMissing())
			{
				foreach (var threshold in thresholds.Where(t => t.GenerateEvent))
				{
					foreach (var condition in threshold.Conditions)
					{
						if (condition.IsConditionVerified(flow.Value))
						{
							var eventData = EventData.Create(context.Time, flow.Value);
							// The threshold level is stored as contextual data so that
							// SensorThresholdSeverity can read it back when grading the event.
							eventData.ContextualData = threshold.Level;

							return eventData;
						}
					}
				}
			}
			// An empty point at the same time is returned when no condition holds or the sample is
			// unusable.
			return EventData.CreateEmpty(context.Time);
		}


		/// <summary>
		/// Grades an event from the threshold levels recorded on its points.
		/// </summary>
		class SensorThresholdSeverity : IEventSeverityMethod
		{
			public EventSeverity Compute(Event @event, IReadOnlyList<EventData> eventData)
			{
				// Empty points are dropped, and OfType discards contextual data that is not a
				// ThresholdLevel. Levels Warning, Alert, Warning give Critical, because Alert is
				// checked first.
				var values = eventData.Where(e => !e.IsEmpty).Select(e => e.ContextualData).OfType<ThresholdLevel>().ToList();
				if (values.Contains(ThresholdLevel.Alert))
					return EventSeverity.Critical;
				if (values.Contains(ThresholdLevel.Warning))
					return EventSeverity.Warning;

				// the threshold do not manage alert level or warning
				return EventSeverity.Information;
			}
		}
	}
}
