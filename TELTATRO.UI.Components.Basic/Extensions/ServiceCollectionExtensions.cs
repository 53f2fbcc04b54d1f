using TELTATRO.UI.Components.Basic.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace TELTATRO.UI.Components.Basic.Extensions;

/// <summary>
/// Service collection extension methods for registering the Basic UI components' services.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the Basic UI components' services.
    /// </summary>
    /// <param name="services">Service collection.</param>
    /// <returns>Service collection with the Basic UI components' services registered.</returns>
    public static IServiceCollection AddUIBasicComponents(this IServiceCollection services)
    {
        // Settings come from the "UIBasicBlick" section; any key missing there keeps its default
        // from the class.
        services
            .AddOptions<UIBasicBlickConfiguration>()
            .BindConfiguration(UIBasicBlickConfiguration.SectionName);

        return services;
    }
}
