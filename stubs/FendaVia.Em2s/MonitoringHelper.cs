// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.TimeSeries): the time and sample helpers MonitoringHelper calls.
namespace FendaVia.Em2s
{
    public static partial class DateTimeHelper
    {
        /// <summary>The earliest time, in UTC.</summary>
        public static DateTime UtcMinValue => DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
    }
}

namespace FendaVia.Em2s.TimeSeries
{
    public partial class DataSample<TValue>
    {
        public bool IsValidAndNotMissing() => this.IsValid && !this.IsMissing;
    }
}
