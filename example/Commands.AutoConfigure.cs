using FendaVia.Em2s.Configuration;

namespace Monitoring.Host;

public static partial class Commands
{
    [Command("autoconfigure", "autoconfigure [RUNS]                     runs the registered auto-configurators on the configuration RUNS times (1) and lists what each added")]
    private static Task AutoConfigureCommand(PlatformHost host, string[] args, TextWriter output)
    {
        int runs = args.Length > 0 ? int.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 1;
        for (int run = 1; run <= runs; run++)
        {
            output.WriteLine($"run {run}");
            foreach (var record in host.Modules)
            {
                foreach (var type in record.Initialization.Features.ConfiguratorOptions.AutoConfigurators)
                {
                    var version = new AutoConfigurationVersionContext(host.Store);
                    ((IConfigurationVersionAutoConfigurator)Activator.CreateInstance(type)).Configure(version);
                    output.WriteLine($"  {record.Module.GetType().Name} {type.Name}: {(version.Added.Count == 0 ? "nothing added" : $"added {version.Added.Count}")}");
                    version.Added.ForEach(entity => output.WriteLine($"    {entity.GetType().Name} {entity}"));
                }
            }
        }

        return Task.CompletedTask;
    }
}
