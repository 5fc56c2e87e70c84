/*
 * Registers a flooding event for each spillover whose settings enable it, and detects that event
 * one sample at a time. At initialization, settings for each Spillover in the store come from the
 * default settings hierarchy. Each enabled spillover gets an instant detection method bound to its
 * spillover time series, with minimal detection and auto-close durations taken from those same
 * settings. The detector reports an occurrence whenever the spillover sample is valid and equals
 * 1. Every registration uses the shared static Flooding definition.
 */
namespace FendaVia.Influx.Monitoring.Events;

using Influx.Entities;
using Influx.Events;
using Influx.Execution;
using Em2s;
using Em2s.TimeSeries;
using System;
using System.Collections.Generic;
using System.Linq;

public class FloodingEvent : IEntityEventFactory
{
    public void InitializeEventDependencies(IExecutionEntityStore store, IEntityEventDependencies dependencies)
    {
        foreach (var spillover in store.Entities.OfType<Spillover>())
        {
            var settings = dependencies.SettingsService.GetSettingUsingDefaultHierarchy<FloodingEventSettings>(spillover);
            // The null-conditional comparison skips both spillovers with no settings and
            // spillovers whose computation flag is false or null.
            if (settings?.EnableEventComputation != true)
            {
                continue;
            }
            List<ScalarTimeSeries> dependencyTimeSeries = new List<ScalarTimeSeries>()
            {
                spillover.SpilloverTimeSeries
            };

            dependencies.RegisterEventInstantMethod(spillover, Flooding,
                (entity, context) => DetectFloodingEvent(entity, context),
                dependencyTimeSeries.ToArray())
                .SetMinimalDetectionDuration(settings.MinimalDetectionDuration)
                .SetCloseDuration(settings.AutoCloseDuration);
        }
    }

    private EventData DetectFloodingEvent(Spillover spillover, EntityEventInstantDataComputeContext context)
    {
        var spilloverSample = context.Get(spillover.SpilloverTimeSeries);

        // Only an exact value of 1 counts; 0, any other value, or an invalid or missing sample
        // yields empty event data at that time.
        if (spilloverSample.IsValidAndNotMissing() && spilloverSample.Value == 1)
        {
            return EventData.Create(context.Time, 1d);
        }

        return EventData.CreateEmpty(context.Time);
    }
    public static readonly EventDefinition Flooding = EventDefinition.Create(new Guid("{48816E50-E250-4DD1-8162-4DDDA9ED4DF3}"),
        EventCategory.Dysfunction,
        StandardEventTypes.SpilloverInCaseOfRain,
        LocalizableString.FromResource(() => EventsResourcesUI.Flooding),
        StandardEventQuantificationMethods.Count,
        StandardEventOccurrenceQuantificationMethods.Count)
        .WithSeverityMethod(StandardEventSeverityMethods.Critical)
        .Register();
}
