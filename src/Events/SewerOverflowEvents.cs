/*
 * Registers dry-weather and wet-weather overflow events for each sewer overflow entity that sits
 * inside a rain area. Each overflow is paired with its rain area's "WetWeather" series. At each
 * time a point is produced when the overflow flag is 1 and the weather flag matches the event
 * kind. The point carries the flow, which the definitions sum and integrate into a volume. Both
 * definitions share one details view showing overflow, flow, rain and discharged volume.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using Influx.Contracts;
using FendaVia.Em2s;
using FendaVia.Em2s.Extensibility;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.Utilities;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Events;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;

namespace FendaVia.Influx.Monitoring.Events
{
	/// <summary>
	/// Events of This module
	/// </summary>
	public class SewerOverflowEvents : IEntityEventFactory
	{
		/// <summary> Sewer overflow dry weather event definition </summary>
		static readonly EventDefinition DryWeatherOverflowValue = EventDefinition
			.Create(new Guid("D1288755-B39A-46AA-B649-63E87CD8A504"), EventCategory.Hydraulics
				, StandardEventTypes.OverflowDryWeather,
				LocalizableString.FromResource(() => EventsResourcesUI.DryWeatherOverflow), StandardEventQuantificationMethods.Sum,
				StandardEventOccurrenceQuantificationMethods.Integral)
			.WithSeverityMethod(StandardEventSeverityMethods.Critical)
			.WithQuantificationUnit(StandardQuantities.Volume)
			.Register();

		/// <summary> Sewer overflow dry weather event </summary>
		public static EventDefinition DryWeatherOverflow => DryWeatherOverflowValue;

		/// <summary> Sewer overflow wet weather event definition </summary>
		static readonly EventDefinition WetWeatherOverflowValue = EventDefinition
			.Create(new Guid("4B0094FA-8944-4331-8F18-971802DF1255"), EventCategory.Hydraulics
				, StandardEventTypes.OverflowWetWeather,
				LocalizableString.FromResource(() => EventsResourcesUI.WetWeatherOverflow), StandardEventQuantificationMethods.Sum,
				StandardEventOccurrenceQuantificationMethods.Integral)
			.WithSeverityMethod(StandardEventSeverityMethods.Warning)
			.WithQuantificationUnit(StandardQuantities.Volume)
			.Register();

		/// <summary> Sewer overflow wet weather event </summary>
		public static EventDefinition WetWeatherOverflow => WetWeatherOverflowValue;

		/// <summary> Default trace source </summary>
		static readonly TraceSource TraceSource = Consts.CreateTraceSource();

		/// <inheritdoc />
		public void InitializeEventDependencies(IExecutionEntityStore store, IEntityEventDependencies dependencies)
		{
			// Both definitions get the same details content; the rain area is looked up again
			// through the entity's own hierarchy service when the content is built.
			dependencies.RegisterEventDetailsContent<SewerOverflowBase>(DryWeatherOverflowValue,
				(entity, _, content) =>
				{
					var node = entity.GetService<IHierarchyService>()
						.GetFirstAncestorUsingDefaultHierarchy<RainArea>(entity);
					content.MainChart.AddTimeSeries(entity.OverflowTimeSeries).AddTimeSeries(entity.FlowTimeSeries)
						.AddRainInSecondaryAxis(node)
						.AddIndicator(nameof(DescribedString.DischargedVolume), entity);
				});

			dependencies.RegisterEventDetailsContent<SewerOverflowBase>(WetWeatherOverflowValue,
				(entity, _, content) =>
				{
					var node = entity.GetService<IHierarchyService>()
						.GetFirstAncestorUsingDefaultHierarchy<RainArea>(entity);
					content.MainChart.AddTimeSeries(entity.OverflowTimeSeries).AddTimeSeries(entity.FlowTimeSeries)
						.AddRainInSecondaryAxis(node)
						.AddIndicator(nameof(DescribedString.DischargedVolume), entity);
				});

			// Get all the influx object that defines overflow with a sensor overflow serie
			foreach (var sewerOverflow in store.Entities.OfType<SewerOverflowBase>())
			{
				// An overflow with no rain area ancestor gets a warning trace and registers no
				// event of either kind.
				var rainArea = dependencies.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(sewerOverflow);
				if (rainArea is null)
				{
					TraceSource.TraceWarning(MonitoringResources.EntityNotInsideCatchment.FormatCurrentCulture(sewerOverflow));
					continue;
				}

				// The weather flag series is found by name; if the rain area has none, the entity
				// silently gets no events.
				var weatherSerie = rainArea.GetAttachedScalarTimeSeries("WetWeather");
                var setting = dependencies.SettingsService.GetSettingUsingDefaultHierarchy<SewerOverflowEventsSettings>(sewerOverflow);

				if (weatherSerie != null && setting?.EnableEventComputation == true)
				{
					// These series are handed to the engine with the method; flow is added only
					// when present, because DetectOverflowEvents reads it only in that case.
					var series = new List<ScalarTimeSeries>
					{
						sewerOverflow.OverflowTimeSeries,
						weatherSerie
					};
					if (sewerOverflow.FlowTimeSeries is not null)
						series.Add(sewerOverflow.FlowTimeSeries);
					// The dry and wet registrations share the same series, settings and durations
					// and differ only in the wetWeather flag passed to the detector.
					dependencies.RegisterEventInstantMethod(sewerOverflow, DryWeatherOverflowValue,
						(entity, context) => DetectOverflowEvents(entity, context, false, weatherSerie),
						series.ToArray()).SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
						.SetCloseDuration(setting.AutoCloseDuration);
					// This definition has its own wet weather event type, GUID,
					// label and Warning severity.
					dependencies.RegisterEventInstantMethod(sewerOverflow, WetWeatherOverflowValue,
						(entity, context) => DetectOverflowEvents(entity, context, true, weatherSerie),
						series.ToArray()).SetMinimalDetectionDuration(setting.MinimalDetectionDuration)
						.SetCloseDuration(setting.AutoCloseDuration);
				}
			}
		}

		/// <summary>
		/// With overflow 1 and weather 0, the dry call returns the flow and the wet call returns
		/// empty; with weather 1 the reverse holds. At any time at most one of the two events gets
		/// a non-empty point.
		/// </summary>
		private EventData DetectOverflowEvents(SewerOverflowBase entity, EntityEventInstantDataComputeContext context,
			bool wetWeather, ScalarTimeSeries weatherSerie)
		{
			var overflowValue = context.Get(entity.OverflowTimeSeries);
			var weatherValue = context.Get(weatherSerie);

			// Exact comparisons are used, so a flag such as 0.5 yields an empty point for both
			// events.
			if (overflowValue.IsValidAndNotMissing() && weatherValue.IsValidAndNotMissing() &&
				//If the overflow value is equal to 1 and the weather value is equal to 1 (wet weather) the event is valid (and conversely for dry weather)
				overflowValue.Value == 1 && ((wetWeather && weatherValue.Value == 1) || (!wetWeather && weatherValue.Value == 0)))
			{
				// A missing or invalid flow still records the overflow, but with value 0, so it
				// adds nothing to the summed volume.
				var flowValue = 0.0;
				if (entity.FlowTimeSeries is not null)
				{
					var flow = context.Get(entity.FlowTimeSeries);
					if (flow.IsValidAndNotMissing())
						flowValue = flow.Value;

				}
				return EventData.Create(context.Time, flowValue);
			}

			return EventData.CreateEmpty(context.Time);
		}
	}
}
