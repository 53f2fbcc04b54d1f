/*
 * Shows one of three content fragments for an A/B/C experiment and keeps the chosen version in a
 * per-experiment cookie. Until the first render finishes it shows only a loading text.
 * OnAfterRenderAsync then loads the cookie JS module and picks the version from one of three
 * sources, in order: the forceFormVersion query value, the stored cookie, or a random draw that is
 * then saved. It reports the version through OnVersionAssigned and re-renders. The JS module is
 * created only in that first-render pass, so ResetExperiment and the cookie helpers rely on it
 * having run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Components.JsModules;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;

namespace TELTATRO.UI.Components;

public class FormABTester : ComponentBase, IAsyncDisposable
{
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private IHttpContextAccessor _httpContextAccessor { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }

    private CookieHelperJsModule _cookieHelperJsModule;
    private bool _isLoading = true;
    private string _assignedVersion;

    public const string ForceFormVersionParameterName = "forceFormVersion";

    [Parameter] public RenderFragment AContent { get; set; }
    [Parameter] public RenderFragment BContent { get; set; }
    [Parameter] public RenderFragment CContent { get; set; }
    [Parameter] public Guid ExperimentID { get; set; }
    [Parameter] public EventCallback<string> OnVersionAssigned { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // _isLoading starts true and is cleared only at the end of the first-render pass, so the
        // first render always produces this placeholder.
        if (_isLoading)
        {
            __builder.AddMarkupContent(0, "<span>Loading...</span>");
            return;
        }

        // There is no default case, so any forced or stored value other than "A", "B" or "C"
        // renders nothing. For example, "?forceFormVersion=A&forceFormVersion=B" becomes "A,B"
        // through StringValues.ToString and matches no case.
        switch (_assignedVersion)
        {
            case "A":
                __builder.AddContent(1, AContent);
                break;
            case "B":
                __builder.AddContent(2, BContent);
                break;
            case "C":
                __builder.AddContent(3, CContent);
                break;
        }
    }

    /// <summary>
    /// Removes the stored version cookie; the version already on screen is not changed by this
    /// call.
    /// </summary>
    public async Task ResetExperiment()
    {
        await _cookieHelperJsModule.DeleteCookie(GetExperimentCookieName());
    }

    /// <summary>
    /// Cookie access goes through JS interop, which is done after the component has rendered rather
    /// than during initialization.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // A Guid parameter that was never set stays Guid.Empty, which would give every such
            // experiment the same cookie name.
            if (ExperimentID == default)
            {
                throw new ArgumentNullException(nameof(ExperimentID),
                    "You should specify unique ExperimentID. ExperimentID is used on page load to determine which content should be shown.");
            }

            _cookieHelperJsModule = new CookieHelperJsModule(JSRuntime);
            await _cookieHelperJsModule.LoadJsModule();

            var currentUriQueryValues = QueryHelpers.ParseQuery(new Uri(_navigationManager.Uri).Query);
            StringValues forcedVersion = default;
            currentUriQueryValues.TryGetValue(ForceFormVersionParameterName, out forcedVersion);

            if (forcedVersion.IsNullOrEmpty())
            {
                _assignedVersion = await GetAssignedVersion();
                if (_assignedVersion == null)
                {
                    _assignedVersion = GetRandomVersion();
                    await SaveAssignedVersion(_assignedVersion);
                }
            }
            else
            {
                // A forced version is used as is and never written to the cookie, so it lasts only
                // while the query parameter is present.
                _assignedVersion = forcedVersion.ToString();
            }

            await OnVersionAssigned.InvokeAsync(_assignedVersion);

            _isLoading = false;
            // OnAfterRenderAsync does not trigger a render by itself, so this call replaces the
            // loading text with the chosen fragment.
            StateHasChanged();
        }
    }

    private async Task<string> GetAssignedVersion()
    {
        return await _cookieHelperJsModule.GetCookieValue(GetExperimentCookieName());
    }

    /// <summary>
    /// The name is "ex_" followed by the Guid in its default hyphenated form, so each experiment
    /// keeps its own cookie.
    /// </summary>
    private string GetExperimentCookieName() => $"ex_{ExperimentID}";

    protected internal virtual async Task SaveAssignedVersion(string version)
    {
        await _cookieHelperJsModule.WriteCookie(GetExperimentCookieName(), version, 365);
    }

    protected internal virtual string GetRandomVersion()
    {
        var allVersions = new[] { "A", "B", "C" };

        // Ordering by a fresh Guid per element shuffles the three values, and First keeps
        // whichever lands in front.
        return allVersions.OrderBy(_ => Guid.NewGuid()).First();
    }

    public async ValueTask DisposeAsync()
    {
        // JSDisconnectedException is raised when the browser connection is already gone; the JS
        // side cannot be disposed then, so the error is ignored.
        try
        {
            await DisposeAsyncCore();
        }
        catch (JSDisconnectedException)
        {
            // EMPTY
        }

        GC.SuppressFinalize(this);
    }

    public async ValueTask DisposeAsyncCore()
    {
        if (_cookieHelperJsModule is not null)
        {
            await _cookieHelperJsModule.DisposeAsync();
        }
    }
}
