/*
 * Immutable record pairing one entity identifier with a start-end time window.
 */
namespace FendaVia.Influx.Monitoring.Sandre;

public record StructureEventsContext
{
    public DateTime Start { get; init; }
    public DateTime End { get; init; }
    public Guid EntityId { get; init; }
}
