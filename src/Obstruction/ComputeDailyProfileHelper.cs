using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.Obstruction;

/// <summary>
/// Computes the hourly dry-weather level profile of a level meter from its history. The reference days of a day are
/// the most recent rain-free days with valid data (no gap above the allowed one) within the history depth before it.
/// An hour's level on a reference day is the time-weighted mean of the level over that hour, valid when every level
/// read for it lies within the level limits. An hour of the day is computable when every reference day has a valid
/// level for it: its profile is their mean. Otherwise it is extrapolated as the median of the valid levels of the
/// other reference days for that hour, and it stays missing when none has one or when there are fewer reference days
/// than the minimum.
/// </summary>
public class ComputeDailyProfileHelper
{
    /// <summary>How many days before a day its reference days may lie.</summary>
    public int HistoricComputeDepthDays { get; set; }

    /// <summary>The fewest reference days a profile needs.</summary>
    public int MinCorrespondingDays { get; set; }

    /// <summary>The most reference days a profile uses (the most recent ones).</summary>
    public int MaxCorrespondingDays { get; set; }

    /// <summary>The lowest valid level.</summary>
    public double MinThreshold { get; set; }

    /// <summary>The highest valid level.</summary>
    public double MaxThreshold { get; set; }

    /// <summary>The longest gap between two level samples (or a sample and a day boundary) of a valid day.</summary>
    public TimeSpan MaxAllowedGap { get; set; }

    /// <summary>The level history.</summary>
    public List<DataSample<double>> InputDatSamples { get; set; } = [];

    /// <summary>The weather history: 1 for rain, 0 for dry weather.</summary>
    public List<DataSample<double>> ContextDataSamples { get; set; } = [];

    /// <summary>One profile sample per hour of [start, end), missing where the hour cannot be computed.</summary>
    /// <param name="start">Utc start of the period, at the beginning of a day.</param>
    /// <param name="end">Utc end of the period.</param>
    /// <returns>The hourly dry-weather levels.</returns>
    public DataSample<double>[] Compute(DateTime start, DateTime end)
    {
        var levels = InputDatSamples.Where(s => s.IsValidAndNotMissing()).OrderBy(s => s.Time).ToList();
        var weather = ContextDataSamples.Where(s => s.IsValidAndNotMissing()).OrderBy(s => s.Time).ToList();

        // The hourly levels of each reference day met so far, in day order.
        var referenceDays = new List<(DateTime Day, double?[] Hours)>();
        var result = new List<DataSample<double>>();
        for (var day = start; day < end; day = day.AddDays(1))
        {
            var references = referenceDays.Where(r => r.Day >= day.AddDays(-HistoricComputeDepthDays)).TakeLast(MaxCorrespondingDays).ToList();
            for (int hour = 0; hour < 24 && day.AddHours(hour) < end; hour++)
            {
                var values = references.Where(r => r.Hours[hour].HasValue).Select(r => r.Hours[hour].Value).ToList();
                double? profile = references.Count < MinCorrespondingDays || values.Count == 0 ? null
                    : values.Count == references.Count ? values.Average()
                    : Median(values);
                result.Add(profile.HasValue ? InfluxDataSampleHelper.CreateRaw<double>(day.AddHours(hour), profile.Value, true) : InfluxDataSampleHelper.CreateMissing<double>(day.AddHours(hour)));
            }

            if (IsDry(day, weather) && IsValidDay(day, levels))
            {
                referenceDays.Add((day, Enumerable.Range(0, 24).Select(hour => GetHourLevel(day.AddHours(hour), levels)).ToArray()));
            }
        }

        return result.ToArray();
    }

    /// <summary>A day is dry when its weather is known and no sample of it, nor the last one before it, tells of rain.</summary>
    private static bool IsDry(DateTime day, List<DataSample<double>> weather)
    {
        var samples = WithPrevious(day, day.AddDays(1), weather);
        return samples.Count > 0 && samples.All(s => s.Value != 1);
    }

    /// <summary>A day is valid when no gap between its level samples, nor between them and its bounds, exceeds the allowed gap.</summary>
    private bool IsValidDay(DateTime day, List<DataSample<double>> levels)
    {
        var times = levels.Where(s => s.Time >= day && s.Time <= day.AddDays(1)).Select(s => s.Time).ToList();
        if (times.Count < 2)
        {
            return false;
        }

        var bounds = times.Prepend(day).Append(day.AddDays(1)).ToList();
        return bounds.Zip(bounds.Skip(1), (current, next) => next - current).All(gap => gap <= MaxAllowedGap);
    }

    /// <summary>The time-weighted mean level of the hour, or null when a level read for it lies outside the limits.</summary>
    private double? GetHourLevel(DateTime hour, List<DataSample<double>> levels)
    {
        var samples = WithPrevious(hour, hour.AddHours(1), levels);
        if (samples.Count == 0 || samples.Any(s => s.Value < MinThreshold || s.Value > MaxThreshold))
        {
            return null;
        }

        return ScalarMathMethods.WeightedMean(hour, hour.AddHours(1), samples);
    }

    /// <summary>The samples of [start, end) and the last one before start.</summary>
    private static List<DataSample<double>> WithPrevious(DateTime start, DateTime end, List<DataSample<double>> samples)
    {
        var previous = samples.LastOrDefault(s => s.Time < start);
        var result = samples.Where(s => s.Time >= start && s.Time < end).ToList();
        if (previous is not null && !result.Any(s => s.Time == start))
        {
            result.Insert(0, previous);
        }

        return result;
    }

    private static double Median(List<double> values)
    {
        var sorted = values.OrderBy(v => v).ToList();
        int middle = sorted.Count / 2;
        return sorted.Count % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2;
    }
}
