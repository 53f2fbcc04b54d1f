/*
 * Starts a server-interactive Blazor host for the listed blicks, registering their services and
 * the list itself before Build.
 */
using TELTATRO.Blicks.Contracts;
using TELTATRO.UI.Components;
using TELTATRO.UI.Components.Basic;
using TELTATRO.UI.Example.Components;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

// The host creates each blick and lets it register its services.
IReadOnlyList<IBlick> blicks = [new UIComponentsBlick(), new UIBasicBlick()];
// This loop has to finish before Build below, after which the service collection can no longer
// change.
foreach (var blick in blicks) blick.ConfigureServices(builder.Services);
builder.Services.AddSingleton(blicks);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(Routes.BlickAssemblies(blicks));
app.Run();
