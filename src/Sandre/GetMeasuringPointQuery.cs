/*
 * Positional record holding a single entity Guid, compared by value.
 */
using System;

namespace FendaVia.Influx.Monitoring.Sandre
{
    public record GetMeasuringPointQuery(Guid EntityId);
}
