/*
 * Builds a host from JSON entity fragments and drives it. Series writes sample arrays starting at
 * Day, using the invariant culture so decimals always use a dot. Compute resolves and evaluates
 * one indicator, and Values, Named and Table cast its result to the shape each indicator returns.
 * Run executes a console command, fails the test on a nonzero exit code and returns what it
 * printed.
 */
using System.Globalization;
using System.Text;
using FendaVia.Influx.Client;
using Monitoring.Host;

namespace Monitoring.Tests;

/// <summary>Starts the modules through the host on a configuration written in the test, and runs their jobs.</summary>
public static class TestPlatform
{
    /// <summary>
    /// A UTC kind matches the Z suffix that Series writes, so reads and stored samples line up.
    /// </summary>
    public static readonly DateTime Day = new(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>Samples every <paramref name="stepHours"/> hours from 2024-01-01, as configuration JSON.</summary>
    public static string Series(int count, Func<int, double> value, double stepHours = 1)
        => "[" + string.Join(",", Enumerable.Range(0, count).Select(i => $"[\"{Day.AddHours(i * stepHours):yyyy-MM-ddTHH:mm:ssZ}\",{value(i).ToString(CultureInfo.InvariantCulture)}]")) + "]";

    /// <summary>
    /// Each argument must be one complete JSON object; they are joined with commas inside the
    /// entities array.
    /// </summary>
    public static PlatformHost Start(params string[] entities) => PlatformHost.Start("{\"entities\":[" + string.Join(",", entities) + "]}");

    public static async Task<object> Compute(PlatformHost host, string entity, string indicator, DateTime? from = null, DateTime? to = null, TimeSpan? period = null)
    {
        var target = host.Store.Find(entity);
        // Fails the test if the indicator name resolves to zero or several definitions for the
        // entity.
        var definition = Assert.Single(host.Indicators.For(target, indicator));
        // Without bounds the range is the day from Day; a null period is passed on as it is.
        return await host.Indicators.ComputeAsync(definition, target, from ?? Day, to ?? Day.AddDays(1), period);
    }

    /// <summary>
    /// Rounds to six decimals so sums compare exactly, and maps missing samples to NaN, which
    /// double equality treats as equal to NaN.
    /// </summary>
    public static async Task<double[]> Values(PlatformHost host, string entity, string indicator, DateTime? from = null, DateTime? to = null, TimeSpan? period = null)
        => ((IEnumerable<DataSample<double>>)await Compute(host, entity, indicator, from, to, period)).Select(s => s.IsMissing ? double.NaN : Math.Round(s.Value, 6)).ToArray();

    /// <summary>
    /// Keeps missing named values as null instead of rounding them.
    /// </summary>
    public static async Task<Dictionary<string, double?>> Named(PlatformHost host, string entity, string indicator, DateTime? from = null, DateTime? to = null)
        => ((IEnumerable<DoubleNamedValue>)await Compute(host, entity, indicator, from, to)).ToDictionary(v => v.Name, v => v.Value.HasValue ? Math.Round(v.Value.Value, 6) : (double?)null);

    public static async Task<TableValues> Table(PlatformHost host, string entity, string indicator, DateTime? from = null, DateTime? to = null)
        => (TableValues)await Compute(host, entity, indicator, from, to);

    public static async Task<string> Run(PlatformHost host, string command, params string[] args)
    {
        var output = new StringWriter(new StringBuilder());
        // Any nonzero exit code fails the test before the output is returned.
        Assert.Equal(0, await Commands.RunAsync(host, command, args, output));
        return output.ToString();
    }
}
