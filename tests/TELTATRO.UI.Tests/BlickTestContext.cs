using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.Common.Logging;

namespace TELTATRO.UI.Tests;

/// <summary>
/// A bunit context with the services both blicks register; errors logged by the components are
/// kept in Logger.
/// </summary>
public abstract class BlickTestContext : BunitContext
{
    protected RecordingEventLogger Logger { get; } = new();

    protected BlickTestContext(IDictionary<string, string> settings = null)
    {
        Services.AddSingleton<IEventLogger>(Logger);
        Services.AddSingleton<IErrorLogger>(Logger);
        CrudServiceFixture.AddBlicks(Services, settings ?? new Dictionary<string, string>());
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>
    /// Renders a component chosen at run time, for tests that run on both parts' components.
    /// </summary>
    protected IRenderedComponent<IComponent> RenderComponent(Type component, params (string Name, object Value)[] parameters) =>
        Render(builder =>
        {
            builder.OpenComponent(0, component);
            foreach (var (name, value) in parameters) builder.AddAttribute(1, name, value);
            builder.CloseComponent();
        });

    protected EventCallback<T> Callback<T>(Action<T> handler) => EventCallback.Factory.Create(this, handler);
}
