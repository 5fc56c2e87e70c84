/*
 * Detects pumping stations with too few available pumps. A static event definition is created
 * once, and InitializeEventDependencies registers a details chart for it. For every station in the
 * store, it then registers an instant detection, but only when the global and per-station settings
 * both enable computation, a RainArea ancestor exists and the station has pumps. Each evaluation
 * counts the pumps whose availability sample equals 1 and raises an event carrying that count when
 * it fails the station's MinimumAvailablePumps condition.
 */
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Events;
using FendaVia.Influx.TimeSeries;
using FendaVia.TimeSeries;

using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Water.Entities;

using System;
using System.Linq;

namespace FendaVia.Influx.Monitoring.Events {
  public class PumpingStationEvent : IEntityEventFactory {

    /// <summary>
    /// Built in a static field initializer, so the definition with its fixed Guid, critical
    /// severity and count quantification is created once when the class is first used.
    /// </summary>
    private static readonly EventDefinition UnavailablePumpingStation =
      EventDefinition.Create(new Guid("6D4DBD1D-760B-4B6E-A78B-509D82270F37"), EventCategory.Quantity, StandardEventTypes.PumpingStationUnavailable,
        Em2s.LocalizableString.FromResource(() => EventsResourcesUI.UnavailablePumpingStation),
        StandardEventQuantificationMethods.Count, StandardEventOccurrenceQuantificationMethods.Count)
        .WithSeverityMethod(StandardEventSeverityMethods.Critical)
        .Register();

    public void InitializeEventDependencies(Execution.IExecutionEntityStore store, IEntityEventDependencies dependencies) {

      // The details view shows one chart group per pump, holding its run and availability series.
      dependencies.RegisterEventDetailsContent<IPumpingStation>(
        UnavailablePumpingStation, (entity, unavailabilityEvent, content) => {
          foreach (var pump in from p in entity.Pumps select p as Pump) {
            content.MainChart.CreateGroup(pump.Name)
            .AddTimeSeries(pump.RunTimeSeries)
            .AddTimeSeries(pump.AvailabilityTimeSeries);
          }
        });

      foreach (var station in store.Entities.OfType<IPumpingStation>()) {

        // The area is only tested for null below, so a station without a RainArea ancestor gets no
        // detection.
        var area = dependencies.HierarchyService.GetFirstAncestorUsingDefaultHierarchy<RainArea>(station);

        var settings = station.GetAttachedProperty<PumpingStationEventSettings>();
        var globalSetting = dependencies.SettingsService.GetSettingUsingDefaultHierarchy<PumpingStationEventGlobalSettings>(station);
        // Null settings on either side count as disabled because of the == true comparisons.
        if (globalSetting?.EnableEventComputation == true && settings?.EnableEventComputation == true) {
          var pumps = station.Pumps?.Select(p => p as Pump).ToList();
          if (area != null && pumps != null && pumps.Any()) {
            // The availability series are passed as data sources for the instant method; the
            // detector reads the same series through context.Get.
            var dataSources = pumps.Select(pump => pump.AvailabilityTimeSeries).ToArray();
            dependencies.RegisterEventInstantMethod(station, UnavailablePumpingStation, (_, context) => {
              return DetectUnavailablePumpingStationEvent(context, station, settings.MinimumAvailablePumps);
            }, dataSources)
              .SetMinimalDetectionDuration(globalSetting.MinimalDetectionDuration)
              .SetCloseDuration(globalSetting.AutoCloseDuration);
          }
        }
      }
    }

    /// <summary>
    /// If any pump lacks an availability series, no count is attempted and an empty entry is
    /// returned. For example, three pumps reading 1, 0 and missing give a count of 1, which becomes
    /// the event value if it fails the condition.
    /// </summary>
    private EventData DetectUnavailablePumpingStationEvent(EntityEventInstantDataComputeContext context, IPumpingStation station, ConfigurationConditionGreater condition) {

      double availableCount = 0;
      var pumps = (from p in station.Pumps select p as Pump).ToList();

      if (pumps.All(p => p.AvailabilityTimeSeries != null)) {

        foreach (var pump in pumps) {
          var sample = context.Get(pump.AvailabilityTimeSeries);
          if (sample.IsValidAndNotMissing() && sample.Value == 1) {
            availableCount++;
          }
        }
        var dataSample = InfluxDataSampleHelper.CreateRaw(context.Time, availableCount);
        if (!condition.IsConditionVerified(dataSample.Value)) {
          return EventData.Create(dataSample.Time, dataSample.Value);
        }
      }
      return EventData.CreateEmpty(context.Time);
    }
  }
}
