namespace Monitoring.Host;

/// <summary>Forecast results of tasks: the forecast runs the registered tasks write.</summary>
public static partial class Commands
{
    [Command("forecasts", "forecasts [NAME]                         runs the registered tasks as tasks does, then prints the forecast runs they wrote")]
    private static Task ForecastsCommand(PlatformHost host, string[] args, TextWriter output)
    {
        var written = new List<(ScalarTimeSeries Series, DateTime Time)>();
        void Record(ScalarTimeSeries series, DateTime forecastTime, IReadOnlyList<DataSample<double>> samples)
        {
            lock (written)
            {
                written.Add((series, forecastTime));
            }
        }

        ScalarTimeSeries.ForecastWritten += Record;
        try
        {
            RunTasks(host, args.ElementAtOrDefault(0)).ForEach(output.WriteLine);
        }
        finally
        {
            ScalarTimeSeries.ForecastWritten -= Record;
        }

        foreach (var series in written.GroupBy(w => w.Series))
        {
            output.WriteLine($"forecasts of {Describe(series.Key.Parent)}.{series.Key.Name}");
            foreach (var time in series.Select(w => w.Time).Distinct().OrderBy(t => t))
            {
                output.WriteLine($"  run {time:yyyy-MM-ddTHH:mm:ssZ}");
                series.Key.Forecasts[time].ForEach(s => output.WriteLine($"    {s.Time:yyyy-MM-ddTHH:mm:ssZ} {(s.IsMissing ? "missing" : PlatformHost.Format(s.Value))}"));
            }
        }

        return Task.CompletedTask;
    }
}
