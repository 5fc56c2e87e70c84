/*
 * Helpers for summing samples per local day and for looking up Sandre units in settings.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.Sandre.Entities
{
    public static class SandreExtensions
    {
        /// <summary>
        /// Null input stays null. Otherwise samples are summed per local day through
        /// AggregateDataSamples, and days without samples become 0 instead of missing.
        /// </summary>
        public static DataSample<double>[]? AggregateDailySumWithDefaultValue(this DataSample<double>[]? dataSamples, DateTime start, DateTime end, ITimeService timeService)
        {
            if (dataSamples == null)
            {
                return null;
            }
            return InfluxDataSampleHelper.ReplaceMissing(SandreDataSampleHelper.AggregateDataSamples(CreateFullDailyUTCIntervalsBasedOnLocalTime(start, end, timeService), dataSamples, AggregationFunction.Sum), 0d);
        }

        /// <summary>
        /// Both bounds must be UTC, and end must be later than start. The period is cut into
        /// one-day steps in local time and then converted back to UTC, so intervals follow local
        /// days rather than UTC days.
        /// </summary>
        public static ComputePeriod CreateFullDailyUTCIntervalsBasedOnLocalTime(this DateTime startUTC, DateTime endUTC, ITimeService timeService)
        {
            ValidationHelper.IsUtcDateTime(startUTC);
            ValidationHelper.IsUtcDateTime(endUTC);

            ValidationHelper.IsGreaterThan(endUTC, startUTC);

            DateTime localStartTime = timeService.ConvertTimeToLocal(startUTC);
            DateTime localEndTime = timeService.ConvertTimeToLocal(endUTC);

            return ComputePeriod.Create(localStartTime, localEndTime, TimeSpan.FromDays(1)).ToUniversalTime(timeService);
        }

        /// <summary>
        /// Returns the first unit with a matching code, or a new unit carrying just that code; the
        /// fallback is not added to Units.
        /// </summary>
        public static SandreUnit GetSandreUnit(this SandreSettings sandreSettings, string code)
        {
            var sandreUnit = sandreSettings.Units.FirstOrDefault(u => u.Code == code);
            if (sandreUnit == null)
            {
                sandreUnit = new SandreUnit();
                sandreUnit.Code = code;
            }
            return sandreUnit;
        }

        /// <summary>
        /// Matches on Unit; with no match, the fallback unit has an empty code.
        /// </summary>
        public static SandreUnit GetSandreUnit(this SandreSettings sandreSettings, Unit unit)
        {
            var sandreUnit = sandreSettings.Units.FirstOrDefault(u => u.Unit == unit);
            if (sandreUnit == null)
            {
                sandreUnit = new SandreUnit();
                sandreUnit.Code = string.Empty;
            }
            return sandreUnit;
        }
    }
}
