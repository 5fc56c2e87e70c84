// Stand-in for the platform (FendaVia.Em2s): the time helper MonitoringHelper calls (its sample check is in FendaVia.Influx/Ecp.cs).
namespace FendaVia.Em2s
{
    public static partial class DateTimeHelper
    {
        /// <summary>The earliest time, in UTC.</summary>
        public static DateTime UtcMinValue => DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
    }
}
