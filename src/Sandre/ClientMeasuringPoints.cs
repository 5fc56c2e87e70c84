/*
 * Wraps a settable list of client measuring points in one container.
 */
using System.Collections.Generic;

namespace FendaVia.Influx.Monitoring.Sandre
{
    public class ClientMeasuringPoints
    {
        public List<ClientMeasuringPoint> MeasuringPoints { get; set; }
    }
}
