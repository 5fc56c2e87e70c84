// Stand-in for the platform (FendaVia.Influx.TimeSeries): sample helpers, aggregations and time-series maths.
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;

namespace FendaVia.Influx.TimeSeries
{
    [Flags]
    public enum TimeSeriesExtensionQueryFlags
    {
        None = 0,
        Default = 0,
    }

    public enum IntegralOrder
    {
        Linear,
        Trapeze,
    }

    /// <summary>Creation and aggregation of samples.</summary>
    public static partial class InfluxDataSampleHelper
    {
        public static DataSample<T> CreateRaw<T>(DateTime time, T value, bool isValid = true, DataSampleQuality quality = DataSampleQuality.Normal) => new(time, value, isValid, quality, false);

        public static DataSample<double> CreateRaw(DateTime time, double value) => CreateRaw<double>(time, value);

        public static DataSample<T> CreateMissing<T>(DateTime time) => new(time, default, false, DataSampleQuality.Normal, true);

        public static DataSample<double> CreateMissing(DateTime time) => CreateMissing<double>(time);

        /// <summary>Aggregates the samples of each interval of the period; an interval without samples gives a missing sample.</summary>
        public static IEnumerable<DataSample<double>> AggregateDataSamples(ComputePeriod period, AggregationFunction function, IEnumerable<DataSample<double>> samples)
        {
            var list = samples.ToList();
            foreach (var interval in period.Intervals)
            {
                var inInterval = InInterval(list, interval.StartTime, interval.EndTime, IsIntegral(function), IsIntegral(function));
                double? value = Aggregate(function, inInterval, interval.StartTime, interval.EndTime);
                yield return value.HasValue ? CreateRaw(interval.StartTime, value.Value) : CreateMissing(interval.StartTime);
            }
        }

        /// <summary>Aggregates samples into one value; null when there is nothing to aggregate.</summary>
        public static double? AggregateDataSamples(AggregationFunction function, IEnumerable<DataSample<double>> samples)
        {
            var list = samples.ToList();
            return list.Count == 0 ? null : Aggregate(function, list, list[0].Time, list[^1].Time);
        }

        /// <summary>
        /// Aligns several series on the union of their sample times: at each time every series gives its last sample at or
        /// before it (forward step), or a missing sample when it has none yet.
        /// </summary>
        public static IReadOnlyList<DataSample<double>[]> SynchronizeSeriesSamplesUsingForwardStep(List<List<DataSample<double>>> series)
        {
            var times = series.SelectMany(s => s).Select(s => s.Time).Distinct().OrderBy(t => t).ToList();
            return series.Select(s => times.Select(t => s.LastOrDefault(x => x.Time <= t) ?? CreateMissing(t)).ToArray()).ToList();
        }

        /// <summary>Whether the aggregation integrates over time (and so needs the sample that closes the interval).</summary>
        public static bool IsIntegral(AggregationFunction function)
            => function is AggregationFunction.Integral or AggregationFunction.IntegralHour or AggregationFunction.Integration or AggregationFunction.TemporalIntegral;

        /// <summary>
        /// The samples of [start, end); with <paramref name="closing"/> the first sample at or after the end is added, with
        /// <paramref name="opening"/> the last sample before the start.
        /// </summary>
        public static List<DataSample<double>> InInterval(IReadOnlyList<DataSample<double>> samples, DateTime start, DateTime end, bool closing, bool opening = false)
        {
            var before = opening ? samples.LastOrDefault(s => s.Time < start) : null;
            var result = samples.Where(s => (s.Time >= start && s.Time < end) || s == before).ToList();
            var after = closing ? samples.FirstOrDefault(s => s.Time >= end) : null;
            if (after is not null)
            {
                result.Add(after);
            }

            return result;
        }

        /// <summary>The aggregation of the non-missing samples of [start, end].</summary>
        internal static double? Aggregate(AggregationFunction function, IReadOnlyList<DataSample<double>> samples, DateTime start, DateTime end)
        {
            var present = samples.Where(s => !s.IsMissing).ToList();
            if (present.Count == 0)
            {
                return null;
            }

            var values = present.Select(s => s.Value).ToList();
            switch (function)
            {
                case AggregationFunction.Sum:
                case AggregationFunction.CumulativeSum:
                    return values.Sum();
                case AggregationFunction.Average:
                    return values.Average();
                case AggregationFunction.Max:
                case AggregationFunction.Maximum:
                    return values.Max();
                case AggregationFunction.Min:
                case AggregationFunction.Minimum:
                    return values.Min();
                case AggregationFunction.Last:
                case AggregationFunction.LastValue:
                    return values[^1];
                case AggregationFunction.Spread:
                    return values.Max() - values.Min();
                case AggregationFunction.Diff:
                    return values[^1] - values[0];
                case AggregationFunction.Integral:
                case AggregationFunction.IntegralHour:
                case AggregationFunction.Integration:
                case AggregationFunction.TemporalIntegral:
                    return ScalarMathMethods.Integral(start, end, present);
                case AggregationFunction.WeightedMean:
                    return ScalarMathMethods.WeightedMean(start, end, present);
                default:
                    throw new NotSupportedException($"Aggregation {function} is not supported here.");
            }
        }
    }

    /// <summary>Sample extensions.</summary>
    public static partial class DataSampleExtensions
    {
        public static double? AggregateDataSamples(this IEnumerable<DataSample<double>> samples, AggregationFunction function) => InfluxDataSampleHelper.AggregateDataSamples(function, samples);

        public static IEnumerable<DataSample<double>> AggregateDataSamples(this IEnumerable<DataSample<double>> samples, DateTime start, DateTime end, TimeSpan step, AggregationFunction function)
            => InfluxDataSampleHelper.AggregateDataSamples(new ComputePeriod(start, end, step), function, samples);

        public static IEnumerable<DataSample<double>> ReplaceMissing(this IEnumerable<DataSample<double>> samples, double value)
            => samples.Select(s => s.IsMissing ? InfluxDataSampleHelper.CreateRaw(s.Time, value) : s);

        public static DataSample<double>[] RainIntensity(this IEnumerable<DataSample<double>> samples, DateTime start, DateTime end, TimeSpan window)
            => RainHelper.RainIntensity(start, end, window, samples);
    }

    /// <summary>Rain computations.</summary>
    public static partial class RainHelper
    {
        /// <summary>Rain intensity (rain per hour) of each window of [start, end): the rain of the window over its length in hours.</summary>
        public static DataSample<double>[] RainIntensity(DateTime start, DateTime end, TimeSpan window, IEnumerable<DataSample<double>> samples)
        {
            var list = samples.Where(s => !s.IsMissing).ToList();
            return new ComputePeriod(start, end, window).Intervals
                .Select(i => (interval: i, rain: list.Where(s => s.Time >= i.StartTime && s.Time < i.EndTime).ToList()))
                .Where(x => x.rain.Count > 0)
                .Select(x => InfluxDataSampleHelper.CreateRaw(x.interval.StartTime, x.rain.Sum(s => s.Value) / (x.interval.EndTime - x.interval.StartTime).TotalHours))
                .ToArray();
        }
    }

    /// <summary>Time-series maths. Rates are per hour: the integral of a flow in m3/h over hours is a volume in m3.</summary>
    public static partial class ScalarMathMethods
    {
        /// <summary>
        /// Trapezoidal integral over [start, end] (time in hours). With <paramref name="truncated"/> the signal is
        /// interpolated at the bounds and only the part inside [start, end] counts.
        /// </summary>
        public static double? Integral(DateTime start, DateTime end, IEnumerable<DataSample<double>> samples, TimeSpan period = default, IntegralOrder order = IntegralOrder.Linear, bool truncated = true)
        {
            var points = samples.Where(s => !s.IsMissing).OrderBy(s => s.Time).Select(s => (t: s.Time, v: s.Value)).ToList();
            if (points.Count < 2)
            {
                return points.Count == 0 ? null : 0;
            }

            double total = 0;
            for (int i = 1; i < points.Count; i++)
            {
                var (t0, v0) = points[i - 1];
                var (t1, v1) = points[i];
                if (truncated)
                {
                    if (t1 <= start || t0 >= end)
                    {
                        continue;
                    }

                    (t0, v0) = t0 < start ? (start, Interpolate(points[i - 1], points[i], start)) : (t0, v0);
                    (t1, v1) = t1 > end ? (end, Interpolate(points[i - 1], points[i], end)) : (t1, v1);
                }

                total += (v0 + v1) / 2 * (t1 - t0).TotalHours;
            }

            return total;
        }

        /// <summary>Time-weighted mean of a step signal over [start, end].</summary>
        public static double? WeightedMean(DateTime start, DateTime end, IEnumerable<DataSample<double>> samples)
        {
            var points = samples.Where(s => !s.IsMissing).OrderBy(s => s.Time).ToList();
            if (points.Count == 0)
            {
                return null;
            }

            double weighted = 0;
            double duration = 0;
            for (int i = 0; i < points.Count; i++)
            {
                var from = points[i].Time < start ? start : points[i].Time;
                var to = i + 1 < points.Count ? points[i + 1].Time : end;
                to = to > end ? end : to;
                if (to > from)
                {
                    weighted += points[i].Value * (to - from).TotalSeconds;
                    duration += (to - from).TotalSeconds;
                }
            }

            return duration > 0 ? weighted / duration : points.Average(p => p.Value);
        }

        private static double Interpolate((DateTime t, double v) a, (DateTime t, double v) b, DateTime at)
            => a.v + ((b.v - a.v) * (at - a.t).TotalSeconds / (b.t - a.t).TotalSeconds);
    }
}

namespace FendaVia.Influx.TimeSeries
{
    /// <summary>Date rounding helpers.</summary>
    public static partial class DateTimeExtensions
    {
        public static DateTime RoundToSeconds(this DateTime time) => new(time.Ticks - (time.Ticks % TimeSpan.TicksPerSecond), time.Kind);

        public static DateTime RoundToBeginningOfDay(this DateTime time) => time.Date;

        public static DateTime RoundToBegenningOfYear(this DateTime time) => new(time.Year, 1, 1, 0, 0, 0, time.Kind);
    }
}
