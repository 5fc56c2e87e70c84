// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.TimeSeries): the sample check MonitoringHelper calls.
namespace FendaVia.Em2s.TimeSeries
{
    public partial class DataSample<TValue>
    {
        public bool IsValidAndNotMissing() => this.IsValid && !this.IsMissing;
    }
}
