// Stand-in for the platform (Influx.Extensions): the rounding helpers the Operations indicators call.
namespace Influx.Extensions
{
    public static partial class RoundingExtensions
    {
        /// <summary>The time rounded down to a whole number of steps (a day step gives midnight).</summary>
        public static DateTime RoundDate(this DateTime time, TimeSpan step) => new(time.Ticks - (time.Ticks % step.Ticks), time.Kind);

        /// <summary>The value rounded to the number of decimals.</summary>
        public static double Round(this double value, int decimals) => Math.Round(value, decimals);
    }
}
