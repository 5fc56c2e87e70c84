/*
 * Immutable record pairing an event series identifier with a structure's full and short names.
 */
using System;

namespace FendaVia.Influx.Monitoring.Sandre
{
    public record ClientMeasuringPoint(Guid EventSeriesId, string StructureFullName, string StructureName);
}
