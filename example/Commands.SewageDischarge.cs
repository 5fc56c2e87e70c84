/*
 * Runs the tasks, then prints every forecast run held by each attached series of the store's
 * InfluxEntity objects. Each run gets one header line naming the entity, tag and forecast time,
 * followed by one indented line per sample.
 */
namespace Monitoring.Host;

/// <summary>Forecasts written by tasks (the area spillover model writes forecast runs beside observed samples).</summary>
public static partial class Commands
{
    [Command("forecasts", "forecasts [NAME]                         runs the tasks like tasks, then prints the forecast runs of the attached series")]
    private static Task ForecastsCommand(PlatformHost host, string[] args, TextWriter output)
    {
        // Concat starts the forecast enumeration only after every RunTasks line has been written.
        // Because Forecasts is a lazy iterator, it reads the store as the tasks left it.
        foreach (var line in RunTasks(host, args.ElementAtOrDefault(0)).Concat(Forecasts(host)))
        {
            output.WriteLine(line);
        }

        return Task.CompletedTask;
    }

    /// <summary>Each forecast run of each attached series, with its samples.</summary>
    public static IEnumerable<string> Forecasts(PlatformHost host)
    {
        foreach (var entity in host.Store.Entities.OfType<InfluxEntity>())
        {
            foreach (var (tag, series) in entity.AttachedSeries)
            {
                foreach (var (forecastTime, samples) in series.Forecasts)
                {
                    yield return $"{entity.Name}.{tag} forecast {forecastTime:yyyy-MM-ddTHH:mm:ssZ}";
                    foreach (var sample in samples)
                    {
                        yield return $"    {sample.Time:yyyy-MM-ddTHH:mm:ssZ} {(sample.IsMissing ? "missing" : PlatformHost.Format(sample.Value))}";
                    }
                }
            }
        }
    }
}
