using System;

namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <summary>
    /// Nothing here enforces Start before End or DateTimeKind.Utc; the UTC notes are conventions.
    /// </summary>
    public record GetStructureEventsQuery 
    {
        /// <summary>
        /// Date de début (UTC)
        /// </summary>
        public DateTime Start { get; init; }

        /// <summary>
        /// Date de fin (UTC)
        /// </summary>
        public DateTime End { get; init; }

        /// <summary>
        /// Identifiant interne de l'organisme d'éxploitation
        /// </summary>
        public Guid EntityId { get; init; } = Guid.Empty;
    }
}
