using System;
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.Sandre
{
    /// <summary>
    /// SeriesId may be a lazy sequence, so each enumeration can run it again.
    /// </summary>
    public record LockSeriesUpdateRequest 
    {
        /// <summary>
        /// Identifiants internes des séries de mesure à vérouiller
        /// </summary>
        public IEnumerable<Guid> SeriesId { get; init; }

        /// <summary>
        /// Période de verrouillage
        /// </summary>
        public DateTime LockTime { get; init; }

    }
}
