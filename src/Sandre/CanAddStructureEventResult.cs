using System;
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.Sandre;

/// <summary>
/// The event series that already hold valid samples in the requested period; events can be added only when there
/// is none.
/// </summary>
public class CanAddStructureEventResult
{
    public List<Guid> ConflictEventSeriesIds { get; } = new List<Guid>();

    public bool CanAdd => ConflictEventSeriesIds.Count == 0;
}
