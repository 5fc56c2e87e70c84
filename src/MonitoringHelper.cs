/*
 * Provides calendar helpers and monthly aggregation for double-valued time series. The date
 * helpers truncate a time to midnight, or to the start of a week, month or year, or to a billing
 * day. They build a Utc-kind DateTime from the input's fields without converting time zones.
 * AggregateDataSamplesMonthly uses the nested MonthlyPerdiod to split a range into months aligned
 * on the billing day. It reduces each month's valid samples with the requested function and stamps
 * the result at the period start.
 */
using System.Threading;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring;

internal class MonitoringHelper
{
    /// <summary>
    /// Steps back one day at a time until the weekday matches the first day of week in the current
    /// thread culture, then truncates to midnight. That is at most six steps: with a Sunday-first
    /// culture, a Wednesday goes back three days. Results differ between cultures.
    /// </summary>
    public static DateTime GetFirstDayOfTheWeek(DateTime time)
    {
        var dateStartWeek = time;

        for (var day = Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
             dateStartWeek.DayOfWeek != day;
             dateStartWeek = dateStartWeek.AddDays(-1))
        {
        }

        return GetCurrentDay(dateStartWeek);
    }

    public static DateTime GetFirstDayOfTheMonth(DateTime time)
    {
        return new DateTime(time.Year, time.Month, 1, 0, 0, 0, DateTimeKind.Utc);
    }

    public static DateTime GetFirstDayOfTheYear(DateTime time)
    {
        return new DateTime(time.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }

    public static DateTime GetCurrentNextDay(DateTime time)
    {
        return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, DateTimeKind.Utc).AddDays(1);
    }

    public static DateTime GetCurrentDay(DateTime time)
    {
        return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, DateTimeKind.Utc);
    }

    public static DateTime GetCurrentPreviousDay(DateTime time)
    {
        return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, DateTimeKind.Utc).AddDays(-1);
    }

    public static DateTime GetCurrentYear(DateTime time)
    {
        return new DateTime(time.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }

    public static DateTime GetPreviousYear(DateTime time)
    {
        return new DateTime(time.Year - 1, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }

    public static DateTime GetNextYear(DateTime time)
    {
        return new DateTime(time.Year + 1, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }

    /// <summary>
    /// Returns the latest billing day at or before time. With billing day 15, a time on the 20th
    /// gives the 15th of the same month, and a time on the 10th gives the 15th of the previous
    /// month. A billing day past the month's length, such as 31 in a 30-day month, makes the
    /// DateTime constructor throw ArgumentOutOfRangeException.
    /// </summary>
    public static DateTime GetBillingDayOfTheMonth(DateTime time, int billingDay)
    {
        var tempDateTime = new DateTime(time.Year, time.Month, billingDay, 0, 0, 0, DateTimeKind.Utc);
        return time >= tempDateTime ? tempDateTime : tempDateTime.AddMonths(-1);
    }

    /// <summary>
    /// Applies the same rule with the billing day counted as a day of January, so billingDay must
    /// be a valid January day.
    /// </summary>
    public static DateTime GetBillingDayOfTheYear(DateTime time, int billingDay)
    {
        var tempDateTime = new DateTime(time.Year, 1, billingDay, 0, 0, 0, DateTimeKind.Utc);
        return time >= tempDateTime ? tempDateTime : tempDateTime.AddYears(-1);
    }

    /// <summary>
    /// None returns the input as it is, and CumulativeSum yields a running total. Every other
    /// function yields one sample per period, and that sample is marked missing when the period has
    /// no valid sample or the function returns null. Invalid or missing samples never contribute.
    /// </summary>
    public static DataSample<double>[] AggregateDataSamplesMonthly(int billingDay, DateTime startTime, DateTime endTime,
        AggregationFunction aggregationFunction
        , IEnumerable<DataSample<double>> dataSamples)
    {
        ValidationHelper.IsNotNull(dataSamples);
        ValidationHelper.AllItemsAreNotNull(dataSamples);

        // Built into an array once, so the periods are not generated again.
        var monthlyPerdiod = MonthlyPerdiod.CreateMonthlySequence(billingDay, startTime, endTime).ToArray();

        if (aggregationFunction == AggregationFunction.None)
        {
            return dataSamples.ToArray();
        }

        if (aggregationFunction == AggregationFunction.CumulativeSum)
        {
            var cumulatedDataSamples = new List<DataSample<double>>();

            var cumulative = 0d;

            // The total carries across periods, so a month with no valid samples repeats the
            // previous total. With 5 in the first month, nothing in the second and 3 in the third,
            // the output is 5, 5, 8.
            foreach (var period in monthlyPerdiod)
            {
                cumulative += dataSamples
                    .Where(ds => ds.IsValidAndNotMissing() && ds.Time >= period.CurrentMonthDate && ds.Time < period.NextMonthDate)
                    .Sum(ds => ds.Value);

                cumulatedDataSamples.Add(InfluxDataSampleHelper.CreateRaw(period.CurrentMonthDate, cumulative));
            }

            return cumulatedDataSamples.ToArray();
        }

        var aggregatedDataSamples = new List<DataSample<double>>();

        var periodCurrentTime = DateTimeHelper.UtcMinValue;
        var periodEndTime = periodCurrentTime;

        foreach (var period in monthlyPerdiod)
        {
            periodCurrentTime = period.CurrentMonthDate;
            periodEndTime = period.NextMonthDate;
            double? value = null;
            // The range is half-open: a sample exactly at the next period's start belongs to the
            // next period.
            var validDataSamples = dataSamples
                .Where(d => d.IsValidAndNotMissing())
                .Where(d => d.Time >= periodCurrentTime && d.Time < periodEndTime)
                .ToArray();

            if (validDataSamples.Length == 0)
            {
                aggregatedDataSamples.Add(InfluxDataSampleHelper.CreateMissing(periodCurrentTime));
            }
            else
            {
                switch (aggregationFunction)
                {
                    case AggregationFunction.Last:
                        // This is the last sample in input order, which may not be the latest in
                        // time.
                        value = validDataSamples.Last().Value;
                        break;

                    case AggregationFunction.Sum:
                        value = validDataSamples.Sum(d => d.Value);
                        break;

                    case AggregationFunction.Average:
                        value = validDataSamples.Average(d => d.Value);
                        break;

                    case AggregationFunction.Min:
                        value = validDataSamples.Min(d => d.Value);
                        break;

                    case AggregationFunction.Max:
                        value = validDataSamples.Max(d => d.Value);
                        break;
                    case AggregationFunction.WeightedMean:
                        // These two receive every valid sample plus the period bounds, not the
                        // per-period array.
                        value = ScalarMathMethods.WeightedMean(periodCurrentTime, periodEndTime,
                            dataSamples.Where(d => d.IsValidAndNotMissing()));
                        break;
                    case AggregationFunction.TemporalIntegral:
                        value = ScalarMathMethods.Integral(periodCurrentTime, periodEndTime,
                            dataSamples.Where(d => d.IsValidAndNotMissing()));
                        break;
                    default:
                        throw new NotSupportedException();
                }

                if (value.HasValue)
                {
                    aggregatedDataSamples.Add(InfluxDataSampleHelper.CreateRaw(periodCurrentTime, value.Value));
                }
                else
                {
                    aggregatedDataSamples.Add(InfluxDataSampleHelper.CreateMissing(periodCurrentTime));
                }
            }

            periodCurrentTime = periodEndTime;
        }

        return aggregatedDataSamples.ToArray();
    }

    private class MonthlyPerdiod
    {
        public MonthlyPerdiod(int billingDay, DateTime time)
        {
            this.CurrentMonthDate = GetBillingDayOfTheMonth(time, billingDay);
            this.NextMonthDate = this.CurrentMonthDate.AddMonths(1);
        }

        /// <summary>
        /// Throws ArgumentException unless the two times fall in billing months exactly one month
        /// apart.
        /// </summary>
        public MonthlyPerdiod(int billingDay, DateTime initialTime, DateTime endTime)
        {
            this.CurrentMonthDate = GetBillingDayOfTheMonth(initialTime, billingDay);
            this.NextMonthDate = GetBillingDayOfTheMonth(endTime, billingDay);

            if (this.CurrentMonthDate.AddMonths(1) != this.NextMonthDate)
            {
                throw new ArgumentException("Month data is wrong, this.CurrentMonthDate.AddMonths(1) != this.NextMonthDate");
            }
        }

        public DateTime CurrentMonthDate { get; private set; }

        public DateTime NextMonthDate { get; private set; }

        /// <summary>
        /// Yields one period per calendar month, from the month of initialTime through the month
        /// after endTime inclusive. A January start with a March end gives four periods, January to
        /// April. Each period starts at the billing day at or before the first of its month, so a
        /// billing day above 1 starts it in the previous month. With billing day 15, the March step
        /// covers the 15th of February up to the 15th of March.
        /// </summary>
        public static IEnumerable<MonthlyPerdiod> CreateMonthlySequence(int billingDay, DateTime initialTime, DateTime endTime)
        {
            var currentMonth = GetFirstDayOfTheMonth(initialTime);
            var endNextMonth = GetFirstDayOfTheMonth(endTime).AddMonths(1);

            while (currentMonth <= endNextMonth)
            {
                yield return new MonthlyPerdiod(billingDay, currentMonth);

                currentMonth = currentMonth.AddMonths(1);
            }
        }
    }
}
