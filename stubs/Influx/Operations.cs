// Stand-in for the platform (Influx.Extensions): the rounding helper the Operations indicators call (dates are rounded
// by FendaVia.Influx.TimeSeries.DateTimeExtensions.RoundDate).
namespace Influx.Extensions
{
    public static partial class RoundingExtensions
    {
        /// <summary>The value rounded to the number of decimals.</summary>
        public static double Round(this double value, int decimals) => Math.Round(value, decimals);
    }
}
