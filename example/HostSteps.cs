using System.Reflection;

namespace Monitoring.Host;

/// <summary>
/// Marks a step the host runs at a stage ("apply" when the configuration is applied, "validate", "save"): a static
/// method (PlatformHost) returning the lines it reports. Steps live in any file of the host.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class HostStepAttribute : Attribute
{
    public HostStepAttribute(string stage) => this.Stage = stage;

    public string Stage { get; }
}

public static class HostSteps
{
    public static List<string> Run(PlatformHost host, string stage)
        => typeof(HostSteps).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
            .Where(m => m.GetCustomAttribute<HostStepAttribute>()?.Stage == stage)
            .OrderBy(m => m.DeclaringType.Name + "." + m.Name, StringComparer.Ordinal)
            .SelectMany(m => (IEnumerable<string>)m.Invoke(null, new object[] { host }))
            .ToList();
}
