/*
 * Defines three pump event kinds (dry-weather abnormal start count, dry-weather abnormal
 * functioning time and abnormal flow) and wires their detection for each pump when the execution
 * store is set up. InitializeEventDependencies walks every pumping station, finds the enclosing
 * rain area, checks the global and per-pump settings, and then registers a detection method for
 * each event kind whose input series exist. Detection runs in PumpEventDetectionHelper, fed with
 * the pump's attached series, the rain area's "WetWeather" series and the pump's expected ranges.
 * PopulateEntityDetails builds the event detail chart: the matching indicator or series, the
 * expected range as thresholds, and the daily rain on a secondary axis.
 */
using Influx.AspNetCore.Core.HelpersClient;
using FendaVia.Em2s;
using FendaVia.Em2s.Communications;
using FendaVia.Em2s.Core;
using FendaVia.Em2s.Core.Common;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Entities.Models;
using FendaVia.Influx.Events;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.StandardIndicators;
using FendaVia.Influx.TimeSeries;
using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Water.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace FendaVia.Influx.Monitoring.Events
{
	public class PumpEvent : IEntityEventFactory
	{
		/// <summary>
		/// Created and registered when the class is first used, so every pump shares these
		/// definition instances; PopulateEntityDetails tells events apart by comparing against them
		/// by reference.
		/// </summary>
		public static readonly EventDefinition DryWeatherAbnormalPumpStart = EventDefinition.Create(
			id: new Guid("EA413E5C-7D29-41A8-B986-ACB884334F73"),
			type: StandardEventTypes.DECANTING_INDICATION,
			name: LocalizableString.FromResource(() => EventsResourcesUI.DryWeatherAbnormalPumpStart),
			quantificationMethod: StandardEventQuantificationMethods.Count,
			occurrenceQuantificationMethod: StandardEventOccurrenceQuantificationMethods.Count)
			.WithSeverityMethod(StandardEventSeverityMethods.Critical)
			.Register();

		public static readonly EventDefinition DryWeatherAbnormalPumpFunctioningTime = EventDefinition.Create(
			id: new Guid("683F7698-AFD9-40FE-A102-750A504B79DA"),
			type: StandardEventTypes.DECANTING_INDICATION,
			name: LocalizableString.FromResource(() => EventsResourcesUI.DryWeatherAbnormalPumpFunctioningTime),
			quantificationMethod: StandardEventQuantificationMethods.Count,
			occurrenceQuantificationMethod: StandardEventOccurrenceQuantificationMethods.Count)
			.WithSeverityMethod(StandardEventSeverityMethods.Critical)
			.Register();

		/// <summary>
		/// Unlike the two dry-weather events, this one is rated Warning rather than Critical.
		/// </summary>
		public static readonly EventDefinition AbnormalPumpFlow = EventDefinition.Create(
			id: new Guid("D982F356-8D54-4EA1-9CA3-A7F62510F280"),
			type: StandardEventTypes.DECANTING_INDICATION,
			name: LocalizableString.FromResource(() => EventsResourcesUI.AbnormalPumpFlow),
			quantificationMethod: StandardEventQuantificationMethods.Count,
			occurrenceQuantificationMethod: StandardEventOccurrenceQuantificationMethods.Count)
			.WithSeverityMethod(StandardEventSeverityMethods.Warning)
			.Register();

		private static readonly TraceSource TraceSource = Consts.CreateTraceSource();

		/// <inheritdoc/>
		public void InitializeEventDependencies(IExecutionEntityStore store, IEntityEventDependencies dependencies)
		{

			// All three event kinds share the same details builder, which picks the chart content
			// from the event's definition.
			dependencies.RegisterEventDetailsContent<Pump>(DryWeatherAbnormalPumpStart, PopulateEntityDetails);
			dependencies.RegisterEventDetailsContent<Pump>(DryWeatherAbnormalPumpFunctioningTime, PopulateEntityDetails);
			dependencies.RegisterEventDetailsContent<Pump>(AbnormalPumpFlow, PopulateEntityDetails);

			// Materialized once so the model list is not re-enumerated for every pump of every
			// station.
			var pumpingModels = store.Entities.OfType<PumpingFlowEstimationModel>().ToList();

			foreach (var station in store.Entities.OfType<IPumpingStation>())
			{
				// A station whose pump list is null or empty is skipped.
				var pumps = station.Pumps?.Select(p => p as Pump);
				if (pumps?.Any() == true)
				{
					IntializeEntityEventDependencies(pumps, station, pumpingModels, dependencies);
				}
			}
		}

		private void IntializeEntityEventDependencies(IEnumerable<Pump> pumps, IPumpingStation station, IEnumerable<PumpingFlowEstimationModel> pumpingModels, IEntityEventDependencies dependencies)
		{
			var rainArea = dependencies.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(station);
			// Without an enclosing rain area there is no weather series, so the station is logged
			// and none of its pumps get events, including the flow event.
			if (rainArea == null)
			{
				TraceSource.TraceWarning(MonitoringResources.EntityNotInsideCatchment.FormatCurrentCulture(station));
				return;
			}

			foreach (var pump in pumps)
			{
				var pumpEventSettings = pump.GetAttachedProperty<PumpEventSettings>();
				var setting = dependencies.SettingsService.GetSettingUsingDefaultHierarchy<PumpEventGlobalSettings>(pump);
				
				// Both the inherited global switch and the pump's own switch must be on, and both
				// daily expectations must be set; this gate also applies to the flow event,
				// although flow detection does not read those expectations.
				if (setting?.EnableEventComputation == true && pumpEventSettings?.EnableEventComputation == true
					&& pumpEventSettings.ExpectedDailyStart != null && pumpEventSettings.ExpectedDailyFunctioningTimeInHours != null)
				{
					// Looked up once per qualifying pump; when the rain area lacks it, only the
					// two dry-weather events are skipped.
					var weatherSerie = rainArea.GetAttachedScalarTimeSeries("WetWeather");
					if (weatherSerie != null)
					{
						RegisterDryWeatherAbnormalPumpStartEvent(pump, weatherSerie, setting, pumpEventSettings, dependencies);
						RegisterDryWeatherAbnormalPumpFunctioningTimeEvent(pump, weatherSerie, setting, pumpEventSettings, dependencies);
					}
					RegisterAbnormalPumpFlowEvent(pump, pumpingModels, setting, pumpEventSettings, dependencies);
				}
			}
		}

		private void RegisterDryWeatherAbnormalPumpStartEvent(Pump pump, ScalarTimeSeries weatherSerie, PumpEventGlobalSettings setting, PumpEventSettings pumpEventSettings, IEntityEventDependencies dependencies)
		{
			ScalarTimeSeries numberOfStart24h = pump.GetAttachedScalarTimeSeries("NumberOfStart24h");
			ScalarTimeSeries numberOfStart1h = pump.GetAttachedScalarTimeSeries("NumberOfStart1h");
			// Only the 24-hour series must exist. It is handed to the registration together with
			// the weather series, while the detection lambda reads the 1-hour count, which may be
			// null here.
			if (numberOfStart24h != null)
			{
				var ts = new List<ScalarTimeSeries>() { numberOfStart24h, weatherSerie };

				// The final false argument is passed identically by both dry-weather
				// registrations. Minimal detection duration and auto-close duration come from the
				// global settings.
				dependencies.RegisterEventMethod(
						pump,
						DryWeatherAbnormalPumpStart,
						(_, context) => PumpEventDetectionHelper.DetectAbnormalPumpNumberOfStartsEvents(context, numberOfStart1h, weatherSerie, pumpEventSettings.ExpectedDailyStart, false),
						ts.ToArray())
					.SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
					.SetCloseDuration(setting.AutoCloseDuration);
			}
		}

		private void RegisterDryWeatherAbnormalPumpFunctioningTimeEvent(Pump pump, ScalarTimeSeries weatherSerie, PumpEventGlobalSettings setting, PumpEventSettings pumpEventSettings, IEntityEventDependencies dependencies)
		{
			ScalarTimeSeries functioningTime24h = pump.GetAttachedScalarTimeSeries("FunctioningTime24h");
			ScalarTimeSeries functioningTime1h = pump.GetAttachedScalarTimeSeries("FunctioningTime1h");
			// Same pattern as the start event: the 24-hour series gates registration and the
			// 1-hour series is what the detection lambda reads.
			if (functioningTime24h != null)
			{
				var ts = new List<ScalarTimeSeries>() { functioningTime24h, weatherSerie };

				dependencies.RegisterEventMethod(
						pump,
						DryWeatherAbnormalPumpFunctioningTime,
						(_, context) => PumpEventDetectionHelper.DetectAbnormalPumpFunctionningTimeEvents(context, functioningTime1h, weatherSerie, pumpEventSettings.ExpectedDailyFunctioningTimeInHours, false),
						ts.ToArray())
					.SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
					.SetCloseDuration(setting.AutoCloseDuration);
			}
		}

		private void RegisterAbnormalPumpFlowEvent(Pump pump, IEnumerable<PumpingFlowEstimationModel> pumpingModels, PumpEventGlobalSettings setting, PumpEventSettings pumpEventSettings, IEntityEventDependencies dependencies)
		{
			// A flow event is registered only when at least one flow estimation model lists this
			// pump.
			if (pumpingModels.Any(model => model.Pumps.Contains(pump)))
			{
				var estimatedFlow = pump.GetAttachedScalarTimeSeries("Estimated Flow");
				// A zero or negative capacity would make the scaled flow thresholds meaningless,
				// so no flow alarm is registered for it, nor for a pump without the series.
				if (estimatedFlow != null && pump.MaxFlowCapacity > 0)
				{
					// The registration supplies the entity to the lambda, and the only series
					// handed over is the estimated flow.
					dependencies.RegisterEventMethod(
						pump,
						AbnormalPumpFlow,
						(entity, context) => PumpEventDetectionHelper.DetectAbnormalPumpFlowEvents(context, entity, pumpEventSettings.NominalFlowRange),
						estimatedFlow)
					.SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
					.SetCloseDuration(setting.AutoCloseDuration);
				}
			}
		}

		private void PopulateEntityDetails(Pump entity, Event evt, EntityDetails entityDetails)
		{

			var chart = entityDetails.MainChart;
			var pumpEventSettings = entity.GetAttachedProperty<PumpEventSettings>();
			// The bounds are evaluated at the event's start time, so time-varying expectations
			// show the range that applied then. They come from the start-count expectation
			// whatever the event kind, and when either is missing the method returns before adding
			// any chart content or rain.
			double? min = pumpEventSettings.ExpectedDailyStart.GetMinimum(evt.StartTime);
			double? max = pumpEventSettings.ExpectedDailyStart.GetMaximum(evt.StartTime);
			if (min == null || max == null)
			{
				return;
			}
			// Reference comparison against the static definitions; an event of another definition
			// gets no pump annotation but still gets the rain series.
			if (evt.Definition == DryWeatherAbnormalPumpStart)
			{
				AddDryWeatherAbnormalPumpStartChartAnnotation(entity, chart, pumpEventSettings, min, max);
			}
			else if (evt.Definition == DryWeatherAbnormalPumpFunctioningTime)
			{
				AddDryWeatherAbnormalPumpFunctioningTimeChartAnnotation(entity, chart, pumpEventSettings);
			}
			else if (evt.Definition == AbnormalPumpFlow)
			{
				AddAbnormalPumpFlowChartAnnotation(entity, chart, pumpEventSettings);
			}

			// The rain area is resolved again through the pump's own service, not the one used at
			// registration, and shown as daily totals on the secondary axis.
			var rainArea = entity.GetService<IHierarchyService>().GetFirstAncestorUsingDefaultHierarchy<RainArea>(entity);
			chart.AddRainInSecondaryAxis(rainArea, RainIndicatorPeriod.Day);
		}

		private static void AddAbnormalPumpFlowChartAnnotation(Pump entity, Chart chart, PumpEventSettings pumpEventSettings)
		{
			var group = chart
				.CreateGroup()
				.AddAttachedScalarTimeSeries(entity, "Estimated Flow", null, ChartSerieType.Area, "");

			if (pumpEventSettings.NominalFlowRange is PumpEventStaticConditionBetween conditionBetween)
			{
				// Static flow bounds are fractions of the pump's capacity. For example, with
				// capacity 200 and a range of 0.5 to 0.9, the band drawn spans 100 to 180.
				conditionBetween.AddRangeAnnotationToChartGroup(group, min => entity.MaxFlowCapacity * min, max => entity.MaxFlowCapacity * max, string.Empty);
			}
			// A range can be static or dynamic; a dynamic range is drawn as its min and max
			// threshold series instead of a fixed band.
			if (pumpEventSettings.NominalFlowRange is PumpEventDynamicConditionBetween conditionBetweenDynamic)
			{
				conditionBetweenDynamic.AddMinAndMaxTimeSeriesThresholdToChartGroup(group);
			}

			var maxFlow = entity.MaxFlowCapacity;
			// A dotted green line marks full capacity above the estimated flow area.
			group.AddLineAnnotation(maxFlow, string.Empty, "green", dashStyle: DashStyle.Dot);
		}

		private static void AddDryWeatherAbnormalPumpFunctioningTimeChartAnnotation(Pump entity, Chart chart, PumpEventSettings pumpEventSettings)
		{
			var group = chart
				.CreateGroup()
				.AddIndicator(PumpIndicators.PumpingFunctioningTimeIndicator, entity);
			if (pumpEventSettings.ExpectedDailyFunctioningTimeInHours is PumpEventStaticConditionBetween settingBetween)
			{
				// Expected hours are multiplied by 3600 to seconds, so 2 to 6 hours becomes a band
				// from 7200 to 21600, with the pump's name as the line label.
				settingBetween.AddRangeAnnotationWithLinesToChartGroup(group, min => 3600 * min, max => 3600 * max, lineName: entity.Name);
			}
			if (pumpEventSettings.ExpectedDailyFunctioningTimeInHours is PumpEventDynamicConditionBetween settingBetweenDynamic)
			{
				settingBetweenDynamic.AddMinAndMaxTimeSeriesThresholdToChartGroup(group);
			}
		}

		private static void AddDryWeatherAbnormalPumpStartChartAnnotation(Pump entity, Chart chart, PumpEventSettings pumpEventSettings, double? min, double? max)
		{
			var group = chart
				.CreateGroup()
				.AddIndicator(PumpIndicators.PumpingNumberStartsIndicator, entity);
			if (pumpEventSettings.ExpectedDailyStart is PumpEventStaticConditionBetween setting)
			{
				// The static case draws the min and max already evaluated at the event start
				// rather than querying the condition again.
				group.AddRangeAnnotation(min, max, "", Consts.GreenHexCode);
			}
			if (pumpEventSettings.ExpectedDailyStart is PumpEventDynamicConditionBetween settingBetweenDynamic)
			{
				settingBetweenDynamic.AddMinAndMaxTimeSeriesThresholdToChartGroup(group);
			}
		}
	}
}
