/*
 * Holds a start, an end and a list of event series ids.
 */
using System;
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.Sandre;

public record CanAddStructureEventContext(DateTime Start, DateTime End, List<Guid> EventSeriesIds)
{
    /// <summary>
    /// Redeclared so that only code in this assembly can replace the list after construction.
    /// </summary>
    public List<Guid> EventSeriesIds { get; internal set; } = EventSeriesIds;
}
