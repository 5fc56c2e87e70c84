/*
 * Serves the modules' MVC controllers on loopback and lists the menu entries their providers show
 * for a set of permissions. Both paths register the host's services through AddPlatformServices.
 * StartWebAsync adds them to the web application, alongside each module's MVC setup and an
 * endpoint for the file processor's results. MenusAsync adds them to a short-lived provider that
 * creates every module's menu providers.
 */
using System.Net;
using FendaVia.Em2s;
using FendaVia.Influx.Security;
using Influx.AspNetCore;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Monitoring.Host;

/// <summary>The web side: the modules' controllers served by ASP.NET Core MVC, and the menus of the shell.</summary>
public static partial class Commands
{
    [Command("serve", "serve [--urls http://127.0.0.1:PORT]     serves the modules' controllers (ASP.NET Core MVC) on loopback until stopped")]
    private static async Task ServeCommand(PlatformHost host, string[] args, TextWriter output)
    {
        int index = Array.IndexOf(args, "--urls");
        // The value after --urls is used. When --urls is absent or is the last argument, the
        // loopback default on port 5000 applies. await using disposes the app once shutdown
        // completes.
        await using var app = await StartWebAsync(host, index >= 0 && index + 1 < args.Length ? args[index + 1] : "http://127.0.0.1:5000");
        output.WriteLine("listening on " + string.Join(", ", app.Urls));
        await app.WaitForShutdownAsync();
    }

    /// <summary>
    /// Starts ASP.NET Core MVC on loopback: each module's OnConfigureMvc on the MVC builder, the platform's services
    /// reachable for the controllers, and the files the asynchronous file processing produced at api/files/{id}.
    /// </summary>
    public static async Task<WebApplication> StartWebAsync(PlatformHost host, string urls)
    {
        foreach (var url in urls.Split(';'))
        {
            // Each semicolon-separated URL must carry the IPv4 loopback literal. "localhost" fails
            // the IP parse and "::1" does not equal IPAddress.Loopback, so both are rejected, and
            // a malformed URL makes the Uri constructor throw.
            if (!IPAddress.TryParse(new Uri(url).Host, out var address) || !address.Equals(IPAddress.Loopback))
            {
                throw new ArgumentException($"{url}: the host serves on 127.0.0.1 only.");
            }
        }

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = Array.Empty<string>() });
        builder.WebHost.UseUrls(urls);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var mvc = builder.Services.AddControllers(options => options.Filters.Add(new WebServiceExceptionFilter()));

        // Only what the modules add: the parts MVC finds by itself are left out.
        mvc.PartManager.ApplicationParts.Clear();
        foreach (var record in host.Modules)
        {
            record.Module.ConfigureMvc(mvc);
        }

        // Services are added after the modules' MVC setup and before Build, after which the
        // service collection can no longer change.
        AddPlatformServices(host, builder.Services);
        var app = builder.Build();
        app.MapControllers();
        app.MapGet("/api/files/{id:guid}", async (Guid id, CancellationToken cancellation) =>
        {
            // When the registered processor is not an AsyncFileProcessor, or Find yields null for
            // the id, the response is 404.
            var task = (host.Services.GetService<IAsyncFileProcessor>() as AsyncFileProcessor)?.Find(id);
            if (task is null)
            {
                return Results.NotFound();
            }

            try
            {
                // The request's cancellation aborts the wait and is rethrown rather than turned
                // into a response. Any other failure of the processing becomes a problem response
                // carrying its message.
                var file = await task.Task.WaitAsync(cancellation);
                return Results.File(file.Content, file.ContentType, file.FileName);
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                return Results.Problem(e.Message);
            }
        });
        await app.StartAsync();
        return app;
    }

    [Command("menus", "menus [PERMISSION...]                    the menu entries of each module for a profile with the permissions (else the configuration's UserProfile)")]
    private static async Task MenusCommand(PlatformHost host, string[] args, TextWriter output)
    {
        // Permissions given as arguments win. Otherwise the first UserProfile the store returns
        // supplies them, and with no profile the set is empty.
        var permissions = args.Length > 0 ? args : host.Store.GetEntities<UserProfile>().FirstOrDefault()?.Permissions.ToArray() ?? Array.Empty<string>();
        output.WriteLine($"profile: {(permissions.Length == 0 ? "no permission" : string.Join(", ", permissions))}");
        foreach (var (module, item) in await MenusAsync(host, permissions))
        {
            output.WriteLine($"{module}: {item}");
        }
    }

    /// <summary>The menu entries each module's menu providers show to a profile that has the permissions.</summary>
    public static async Task<List<(string Module, MenuItemBase Item)>> MenusAsync(PlatformHost host, IEnumerable<string> permissions)
    {
        var services = new ServiceCollection();
        AddPlatformServices(host, services);
        using var provider = services.BuildServiceProvider();
        var context = new MenuItemBuildContext(permissions);
        var items = new List<(string, MenuItemBase)>();
        foreach (var record in host.Modules)
        {
            foreach (var type in record.Initialization.Features.ShellOptions.Menus.MenuProviders)
            {
                // Menu providers get their constructor arguments from that provider. Each visible
                // entry is paired with its module's type name.
                var menuProvider = (MenuProvider)ActivatorUtilities.CreateInstance(provider, type);
                items.AddRange((await menuProvider.GetVisibleMenuItemsAsync(context)).Select(i => (record.Module.GetType().Name, i)));
            }
        }

        return items;
    }

    /// <summary>Makes each service the platform holds (the host's and the modules' entity-store services) resolvable.</summary>
    private static void AddPlatformServices(PlatformHost host, IServiceCollection services)
    {
        foreach (var type in host.Services.ServiceTypes)
        {
            // Each transient factory calls host.Services.Resolve on every request, so instance
            // lifetime is whatever the host's container decides.
            services.AddTransient(type, _ => host.Services.Resolve(type));
        }
    }
}
