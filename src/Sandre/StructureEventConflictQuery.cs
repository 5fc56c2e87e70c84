/*
 * Immutable record pairing a start-end time window with event series identifiers; EventSeriesIds
 * stays null unless set at initialization.
 */
namespace FendaVia.Influx.Monitoring.Sandre;

public record StructureEventConflictQuery
{
    public DateTime Start { get; init; }

    public DateTime End { get; init; }
    public List<Guid> EventSeriesIds { get; init; } = null!;
}
