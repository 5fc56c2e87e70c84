using System.Collections.Generic;
using System.Linq;

namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <summary>
    /// Turns the manager's results into what the Sandre web services send to the client.
    /// </summary>
    public static class SandreClientExtensions
    {
        /// <summary>
        /// One row per event, numbered from 1. A day holding more than one sample is flagged as an error, since a
        /// structure has at most one event a day.
        /// </summary>
        public static ClientStructureEvents ToClient(this StructureEvents structureEvents) => new()
        {
            Events = structureEvents.Events.Select((structureEvent, index) => new ClientStructureEvent
            {
                Id = index + 1,
                StructureName = structureEvent.StructureName,
                StructureFullName = structureEvent.StructureFullName,
                Start = structureEvent.Start,
                Event = structureEvent.Event,
                Comment = structureEvent.Comment,
                Status = structureEvent.NumberOfSamples > 1 ? SandreResource.StatusError : null,
                StatusIconClass = structureEvent.NumberOfSamples > 1 ? "fa fa-exclamation-triangle" : null,
                StatusIconColor = structureEvent.NumberOfSamples > 1 ? "red" : null,
                StatusIconTooltip = structureEvent.NumberOfSamples > 1 ? SandreResource.ErrorMultipleEventsOnSameDay : null,
                TimeSeriesId = structureEvent.TimeSeriesId,
            }).ToArray(),
        };

        public static ClientStructureEventConflicts ToClient(this CanAddStructureEventResult result) => new()
        {
            ConflictEventSeriesIds = result.ConflictEventSeriesIds.ToList(),
        };

        public static ClientMeasuringPoints ToClient(this List<MeasuringPoint> measuringPoints) => new()
        {
            MeasuringPoints = measuringPoints
                .Select(point => new ClientMeasuringPoint(point.EventSeries.Id, point.Entity.GetFullName(), point.Entity.Name))
                .ToList(),
        };
    }
}
