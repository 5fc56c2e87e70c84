using System;
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <summary>
    /// Init-only properties are fixed after the object initializer, but the list's contents are
    /// not.
    /// </summary>
    public record CreateStructureEventContext
    {
        /// <summary>
        /// Timestamp de début de l'évènement (UTC)
        /// </summary>
        public DateTime Start { get; init; }

        /// <summary>
        /// Timestamp de fin de l'évènement (UTC)
        /// </summary>
        public DateTime End { get; init; }

        /// <summary>
        /// Type d'évènement structurel
        /// </summary>
        public int IncidentType { get; init; }

        /// <summary>
        /// Commentaires
        /// </summary>
        public string Comments { get; init; }

        /// <summary>
        /// Null unless set when the object is created.
        /// </summary>
        public List<Guid> EventSeriesIds { get; init; }
    }
}
