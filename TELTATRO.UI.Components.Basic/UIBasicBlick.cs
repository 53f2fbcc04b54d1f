/*
 * Registers the basic UI module with the host. It supplies a fixed name and group, a version read
 * from its own assembly, the service registrations, a nav group linking to the forms demo, and a
 * widget that shows FormsDemo.
 */
using TELTATRO.Blicks.Contracts;
using TELTATRO.UI.Components.Basic.Extensions;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace TELTATRO.UI.Components.Basic;

public sealed class UIBasicBlick : IBlick
{
    public static readonly string BlickVersion;

    static UIBasicBlick()
    {
        // The version comes from the informational version if there is one, then the assembly
        // version, then the literal "1.0.0".
        BlickVersion = typeof(UIBasicBlick).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                       ?? typeof(UIBasicBlick).Assembly.GetName().Version?.ToString() ?? "1.0.0";

        // Removes any build metadata after '+', so "2.3.1+abc123" becomes "2.3.1". A value without
        // '+' is kept whole.
        BlickVersion = BlickVersion.Split('+')[0];
    }

    public string Name => "UIBasic";
    public string Version => BlickVersion;
    public string Group => "TELTATRO";

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddUIBasicComponents();
    }

    /// <summary>
    /// The parent item has a null Href and acts only as a group. The child's Href matches the Route
    /// on FormsDemo.
    /// </summary>
    public IEnumerable<BlickNavItem> GetNavItems() =>
    [
        new BlickNavItem(
            DisplayName: "Basic UI",
            Href: null,
            Icon: "ui-checks",
            Children:
            [
                new BlickNavItem(
                    DisplayName: "Forms Demo",
                    Href: "/ui-basic/forms-demo",
                    Icon: "input-cursor-text")
            ]
        )
    ];

    public IEnumerable<BlickWidget> GetWidgets() =>
    [
        new BlickWidget(
            Caption: "Forms Demo",
            ComponentType: typeof(Pages.FormsDemo))
    ];
}
