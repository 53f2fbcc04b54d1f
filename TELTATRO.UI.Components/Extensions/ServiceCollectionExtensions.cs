using TELTATRO.Common.Logging;
using TELTATRO.Common.SimpleLogging.Console;
using TELTATRO.UI.Components.Configuration;
using TELTATRO.UI.DataAccess.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace TELTATRO.UI.Components.Extensions;

/// <summary>
/// Service collection extension methods for registering TELTATRO UI Components services.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers TELTATRO UI Components services.
    /// </summary>
    /// <param name="services">Service collection.</param>
    /// <returns>Service collection with TELTATRO UI Components services registered.</returns>
    public static IServiceCollection AddUIComponents(this IServiceCollection services)
    {
        // Settings come from the "UIComponentsBlick" section; any key missing there keeps its
        // default from the class.
        services
            .AddOptions<UIComponentsBlickConfiguration>()
            .BindConfiguration(UIComponentsBlickConfiguration.SectionName);

        // TryAdd keeps any IErrorLogger the host registered earlier, so the console logger is only
        // a fallback.
        services.TryAddSingleton<IErrorLogger, ConsoleErrorLogger>();
        services.TryAddSingleton<IEventLogger, ConsoleErrorLogger>();

        // The defined-list components read through IDataListQuery; the host saves through
        // IDataListWrite.
        services.AddDataListAccess();

        return services;
    }
}
