using TELTATRO.Blicks.Contracts;
using TELTATRO.UI.Components.Extensions;
using TELTATRO.UI.Components.Pages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Syncfusion.Blazor;
using Syncfusion.Licensing;
using System.Collections.Generic;
using System.Reflection;

namespace TELTATRO.UI.Components;

/// <summary>
/// The UI Components Blick. It registers Syncfusion Blazor, the license activation and the
/// UI component services, and contributes the components showcase.
/// </summary>
public sealed class UIComponentsBlick : IBlick
{
    /// <summary>
    /// The release version, taken from the assembly's informational version (or its version);
    /// any <c>+</c> build metadata is trimmed.
    /// </summary>
    public static readonly string BlickVersion = (typeof(UIComponentsBlick).Assembly
        .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
        ?? typeof(UIComponentsBlick).Assembly.GetName().Version?.ToString() ?? "1.0.0").Split('+')[0];

    /// <summary>
    /// Name, version and group identify this module to the host.
    /// </summary>
    public string Name => "UIComponents";
    public string Version => BlickVersion;
    public string Group => "TELTATRO";

    public void ConfigureServices(IServiceCollection services)
    {
        // Syncfusion services must be registered for the SF components above to resolve.
        services.AddSyncfusionBlazor();
        // Registered as a hosted service so the key is read from options, which only become
        // available after the container is built.
        services.AddHostedService<SyncfusionLicenseActivation>();
        services.AddUIComponents();
    }

    /// <summary>
    /// The parent menu entry has no route and only groups the showcase link beneath it.
    /// </summary>
    public IEnumerable<BlickNavItem> GetNavItems() =>
    [
        new BlickNavItem(
            "UI Components", null, "ui-radios",
            [
                new BlickNavItem("Components Showcase", "/ui-components/showcase", "card-list", null),
            ]),
    ];

    /// <summary>
    /// Lists the showcase page as a widget for the host to offer.
    /// </summary>
    public IEnumerable<BlickWidget> GetWidgets() =>
    [
        new("Components Showcase", typeof(ComponentsShowcase)),
    ];
}
