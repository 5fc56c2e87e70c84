/*
 * Wraps an optional array of structure events as a single record.
 */
namespace FendaVia.Influx.Monitoring.Sandre
{
    public record ClientStructureEvents
    {
        public ClientStructureEvent[]? Events { get; init; }
    }
}
