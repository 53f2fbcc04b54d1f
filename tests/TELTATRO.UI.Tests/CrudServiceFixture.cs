/*
 * xUnit collection fixture shared by every test class in the "CRUD service" collection.
 * InitializeAsync starts the CRUD service app on port 0, so the OS picks a free port, and reads
 * the bound address back as BaseUrl; DisposeAsync stops the app and then deletes its temp data
 * directory. Settings points both the query and write URLs at that server, with its access key,
 * unless a value is overridden. AddBlicks turns those settings into an IConfiguration and runs
 * both blicks' ConfigureServices, and BuildServices builds a provider that the caller disposes.
 * BaseUrl, AccessKey and Settings only work after InitializeAsync has run.
 */
using CrudService;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.UI.Components;
using TELTATRO.UI.Components.Basic;

namespace TELTATRO.UI.Tests;

/// <summary>
/// Starts the CRUD stand-in on a free loopback port with a fresh copy of its seed data, and builds
/// services the way a host does: configuration plus both blicks' ConfigureServices.
/// </summary>
public sealed class CrudServiceFixture : IAsyncLifetime
{
    public const string Catalog = "Demo";

    /// <summary>
    /// Each fixture instance gets its own temp directory, which the app receives as DataDirectory.
    /// </summary>
    private readonly string _dataDirectory = Path.Combine(Path.GetTempPath(), "crud-" + Guid.NewGuid().ToString("N"));
    private WebApplication _app;

    public string BaseUrl { get; private set; }

    /// <summary>
    /// The key is read from the server's own configuration, so clients send exactly the key it
    /// checks.
    /// </summary>
    public string AccessKey => _app.Configuration["AccessKey"];

    public async Task InitializeAsync()
    {
        _app = CrudServiceApp.Create(["--Port=0", $"--DataDirectory={_dataDirectory}"]);
        await _app.StartAsync();
        // Single() expects exactly one bound address; with port 0 it carries the port the OS
        // actually chose.
        BaseUrl = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.Single();
    }

    public async Task DisposeAsync()
    {
        await _app.DisposeAsync();
        // The directory is deleted only after the app is disposed.
        Directory.Delete(_dataDirectory, true);
    }

    /// <summary>
    /// Each override replaces only its own values: BuildServices(accessKey: "wrong") keeps the real
    /// URLs but sends a wrong key.
    /// </summary>
    public Dictionary<string, string> Settings(string accessKey = null, string baseUrl = null) => new()
    {
        ["UIComponentsOptions:QueryServiceBaseUrl"] = baseUrl ?? BaseUrl,
        ["UIComponentsOptions:WriteServiceBaseUrl"] = baseUrl ?? BaseUrl,
        ["UIComponentsOptions:OperationTimeout"] = "00:00:20",
        ["UIComponentsOptions:CRUDAPIAccessKey"] = accessKey ?? AccessKey,
        ["UIComponentsBlick:Title"] = "Showcase title",
        ["UIBasicBlick:Title"] = "Basic title",
    };

    /// <summary>
    /// Registers what a host registers for the blicks, from configuration alone.
    /// </summary>
    public static IServiceCollection AddBlicks(IServiceCollection services, IDictionary<string, string> settings)
    {
        // The blicks get their settings only from this in-memory configuration.
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(settings).Build());
        services.AddLogging();
        new UIComponentsBlick().ConfigureServices(services);
        new UIBasicBlick().ConfigureServices(services);
        return services;
    }

    public ServiceProvider BuildServices(string accessKey = null, string baseUrl = null) =>
        AddBlicks(new ServiceCollection(), Settings(accessKey, baseUrl)).BuildServiceProvider();
}

/// <summary>
/// Every class marked [Collection(Name)] shares one fixture and so one server, and xUnit does not
/// run the tests of one collection in parallel.
/// </summary>
[CollectionDefinition(Name)]
public class CrudServiceCollection : ICollectionFixture<CrudServiceFixture>
{
    public const string Name = "CRUD service";
}
