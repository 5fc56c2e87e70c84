/*
 * Loads an entity's forecasts section. For each named series, found or created first, every run
 * keyed by its forecast time is written as [time, value] pairs. FindOrCreateSeries chooses between
 * a series reached through declared properties and an attached series stored under the whole path.
 */
using System.Text.Json;

namespace Monitoring.Host;

/// <summary>
/// Forecast runs in the configuration: `"forecasts": {"SERIES": {"FORECAST TIME": [[time, value], ...]}}`, where SERIES
/// is a series property (dotted paths allowed) or an attached series tag; a missing series is created.
/// </summary>
public static partial class ConfigurationLoader
{
    private static void LoadForecasts(object entity, JsonElement forecasts)
    {
        foreach (var property in forecasts.EnumerateObject())
        {
            var series = FindOrCreateSeries(entity, property.Name);
            foreach (var run in property.Value.EnumerateObject())
            {
                series.WriteForecast(ParseTime(run.Name), run.Value.EnumerateArray().Select(s => new DataSample<double>(ParseTime(s[0].GetString()), s[1].GetDouble())));
            }
        }
    }

    private static ScalarTimeSeries FindOrCreateSeries(object entity, string path)
    {
        var parts = path.Split('.');
        bool isMember = true;
        var type = entity.GetType();
        // The type walk only checks that every dotted part is a public property. A missing part
        // keeps the previous type, and isMember records whether all parts existed.
        foreach (var part in parts)
        {
            var property = type.GetProperty(part);
            isMember &= property is not null;
            type = property?.PropertyType ?? type;
        }

        if (!isMember)
        {
            var owner = (InfluxEntity)entity;
            if (owner.GetAttachedScalarTimeSeries(path) is null)
            {
                owner.SetAttachedScalarTimeSeries(path, new ScalarTimeSeries { Name = path, Parent = entity, IsConfigured = true });
            }

            return owner.GetAttachedScalarTimeSeries(path);
        }

        object value = entity;
        foreach (var part in parts)
        {
            value = value is null ? null : GetMember(value, FindMember(value.GetType(), part));
        }

        if (value is null)
        {
            // If the chain holds a null, SetPath creates the missing objects. The lambda also
            // stores the new series in value, so that series is what gets returned.
            SetPath(entity, path, _ => value = new ScalarTimeSeries { Name = path, Parent = entity, IsConfigured = true });
        }

        return (ScalarTimeSeries)value;
    }
}
