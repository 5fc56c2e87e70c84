/*
 * Holds a settable list of event series ids marked as conflicting.
 */
using System;
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.Sandre
{
    public class ClientStructureEventConflicts
    {
        public List<Guid> ConflictEventSeriesIds { get; set; }
    }
}
