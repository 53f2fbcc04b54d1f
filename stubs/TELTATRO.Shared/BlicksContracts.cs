// Stand-in for the host program's plug-in contract TELTATRO.Blicks.Contracts (the host is not
// available here): what a blick tells its host.
using Microsoft.Extensions.DependencyInjection;

namespace TELTATRO.Blicks.Contracts
{
    public interface IBlick
    {
        string Name { get; }

        string Version { get; }

        string Group { get; }

        void ConfigureServices(IServiceCollection services);

        IEnumerable<BlickNavItem> GetNavItems();

        IEnumerable<BlickWidget> GetWidgets();
    }

    /// <summary>
    /// A menu entry; one without Href only groups its Children.
    /// </summary>
    public record BlickNavItem(string DisplayName, string Href, string Icon, IReadOnlyList<BlickNavItem> Children = null);

    public record BlickWidget(string Caption, Type ComponentType);
}
