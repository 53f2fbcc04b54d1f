/*
 * Registers the typed HTTP clients for the data-list query and write services, with their shared
 * settings. AddDataListAccess binds UIComponentsOptions, adds fallback services, and gives each
 * client a base address, a timeout and a handler chain. Configure and AccessKeyHandler read those
 * options when a client or its handler pipeline is built, so the configuration section must be
 * present by then.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using TELTATRO.Common.Logging;
using TELTATRO.Common.SimpleLogging.Console;
using TELTATRO.ServiceInfrastructure.Configuration;
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.UI.DataAccess.Auth;
using TELTATRO.UI.DataAccess.Infrastructure;
using TELTATRO.WebInfrastructure.Auth;

namespace TELTATRO.UI.DataAccess.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers IDataListQuery and IDataListWrite as HttpClients on the query and write services
    /// named in the "UIComponentsOptions" section. Each request is logged, carries the access key
    /// and the signed-in user's bearer token.
    /// </summary>
    public static IServiceCollection AddDataListAccess(this IServiceCollection services)
    {
        services.AddOptions<UIComponentsOptions>().BindConfiguration(nameof(UIComponentsOptions));
        // TryAdd leaves any registration the host made first in place; a missing section gives a
        // configuration with DebugMode false.
        services.TryAddSingleton<IServiceConfiguration>(sp =>
            sp.GetRequiredService<IConfiguration>().GetSection(ServiceConfiguration.SectionName).Get<ServiceConfiguration>() ?? new());
        services.TryAddSingleton<IEventLogger, ConsoleErrorLogger>();
        services.TryAddSingleton<IAccessTokenProvider, NoSignInAccessTokenProvider>();
        services.TryAddTransient<LoggingDelegatingHandler>();
        services.TryAddTransient<AccessTokenPropagationDelegatingHandler>();

        // Handlers run in the order added: logging is outermost, and the bearer token handler sits
        // next to the network.
        services.AddHttpClient<IDataListQuery, DataListQuery>((sp, client) => Configure(sp, client, o => o.QueryServiceBaseUrl))
            .AddHttpMessageHandler<LoggingDelegatingHandler>()
            .AddHttpMessageHandler(AccessKeyHandler)
            .AddHttpMessageHandler<AccessTokenPropagationDelegatingHandler>();
        services.AddHttpClient<IDataListWrite, DataListWrite>((sp, client) => Configure(sp, client, o => o.WriteServiceBaseUrl))
            .AddHttpMessageHandler<LoggingDelegatingHandler>()
            .AddHttpMessageHandler(AccessKeyHandler)
            .AddHttpMessageHandler<AccessTokenPropagationDelegatingHandler>();
        return services;
    }

    private static void Configure(IServiceProvider sp, HttpClient client, Func<UIComponentsOptions, string> baseUrl)
    {
        var options = sp.GetRequiredService<IOptions<UIComponentsOptions>>().Value;
        // Relative request paths need the base address to end in a slash.
        client.BaseAddress = new Uri(baseUrl(options).TrimEnd('/') + "/");
        // A zero or negative OperationTimeout keeps HttpClient's default timeout.
        if (options.OperationTimeout > TimeSpan.Zero) client.Timeout = options.OperationTimeout;
    }

    /// <summary>
    /// A fresh handler is made each time the factory builds a pipeline, carrying the access key
    /// from the bound options.
    /// </summary>
    private static DelegatingHandler AccessKeyHandler(IServiceProvider sp) =>
        new ApiAccessKeyPropagationDelegatingHandler(sp.GetRequiredService<IOptions<UIComponentsOptions>>().Value.CRUDAPIAccessKey);
}
