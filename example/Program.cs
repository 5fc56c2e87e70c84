/*
 * Loads the configuration file, runs the named command, then closes the host.
 */
using Monitoring.Host;

if (args.Length < 2)
{
    Console.WriteLine(Commands.Usage);
    return 2;
}

var host = PlatformHost.Start(File.ReadAllText(args[0]));
try
{
    return await Commands.RunAsync(host, args[1], args[2..], Console.Out);
}
finally
{
    host.Close();
}
