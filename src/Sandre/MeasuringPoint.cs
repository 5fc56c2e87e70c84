/*
 * Pairs a ScalarTimeSeries with an EntityBase; both properties have public setters.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Sandre
{
    public record MeasuringPoint
    {   
        public ScalarTimeSeries EventSeries { get; set; }
        public EntityBase Entity { get; set; }
    }
}
