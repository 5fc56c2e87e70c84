/*
 * Carries the start, end, incident type, event series ids and comments, which are set through
 * object initializers.
 */
using System;
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.Sandre
{
    public record CreateStructureEventQuery
    {
        public DateTime Start { get; init; }
        public DateTime End { get; init; }
        public int IncidentType { get; init; }
        /// <summary>
        /// Only the list reference is init-only, so items can still be added or removed afterwards.
        /// </summary>
        public List<Guid> EventSeriesIds { get; init; }
        public string Comments { get; init; }
    }
}
