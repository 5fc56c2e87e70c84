using System;

namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <summary>
    /// Addresses the structure event to delete: its event series and the day of the event.
    /// </summary>
    public record DeleteStructureEventQuery
    {
        public Guid EventTimeSeriesId { get; init; }

        public DateTime Date { get; init; }
    }
}
