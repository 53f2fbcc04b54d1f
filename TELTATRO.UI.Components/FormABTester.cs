/*
 * Shows one of three content fragments (A, B or C) for an experiment and keeps the choice stable
 * per browser through a cookie named after ExperimentID. The version is chosen once, after the
 * first render. A forceFormVersion query value wins; otherwise the cookie is read through a JS
 * module, and if it is missing a random version is picked and written back for 365 days. A loading
 * span renders until then, and OnVersionAssigned fires before the re-render. The JS module only
 * exists after that first render, so ResetExperiment and the cookie helpers depend on it.
 */
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Components.JsModules;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.JSInterop;

namespace TELTATRO.UI.Components;

public partial class FormABTester : ComponentBase, IAsyncDisposable
{
    public const string ForceFormVersionParameterName = "forceFormVersion";
    
    private bool _isLoading = true;
    /// <summary>
    /// Null until the first render finishes. Any value other than A, B or C (for example a forced
    /// "D") renders nothing.
    /// </summary>
    private string _assignedVersion;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;
    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;
    private CookieHelperJsModule _cookieHelperJsModule = null!;
    
    [Parameter]
    public RenderFragment AContent { get; set; } = null!;
    [Parameter]
    public RenderFragment BContent { get; set; } = null!;
    [Parameter]
    public RenderFragment CContent { get; set; } = null!;

    [Parameter]
    public Guid ExperimentID { get; set; }

    [Parameter]
    public EventCallback<string> OnVersionAssigned { get; set; }
    /// <summary>
    /// Only the cookie is removed, so the current version stays on screen until a reload draws a
    /// new random one.
    /// </summary>
    public async Task ResetExperiment()
    {
        await _cookieHelperJsModule.DeleteCookie(GetExperimentCookieName());
    }
    

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_isLoading)
        {
            builder.AddMarkupContent(0, "<span>Loading...</span>");    
        }
        else
        {
            switch (_assignedVersion)
            {
                case "A":
                    builder.AddContent(1, AContent);
                    break;
                case "B":
                    builder.AddContent(2, BContent);
                    break;
                case "C":
                    builder.AddContent(3, CContent);
                    break;
            }
        }
    }

    /// <summary>
    /// The JS calls run here, where interop is available, so the first pass always renders the
    /// loading span.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The cookie name is built from this ID, so Guid.Empty is rejected and separate
            // experiments need different IDs.
            if (ExperimentID == default)
            {
                throw new ArgumentNullException(nameof(ExperimentID), $"You should specify unique {nameof(ExperimentID)}. " +
                                                                      $"{nameof(ExperimentID)} is used on page load to determine " +
                                                                      $"which content should be shown.");
            }
            
            _cookieHelperJsModule = new CookieHelperJsModule(JSRuntime);
            await _cookieHelperJsModule.LoadJsModule();
            
            var currentUri = new Uri(NavigationManager.Uri);
            var currentUriQueryValues = QueryHelpers.ParseQuery(currentUri.Query);
            currentUriQueryValues.TryGetValue(ForceFormVersionParameterName, out var forcedVersion);
        
            // A forced version is never saved to the cookie, so it lasts only while the query
            // parameter stays in the URL.
            if (forcedVersion.IsNullOrEmpty())
            {
                _assignedVersion = await GetAssignedVersion();
                if (_assignedVersion is null)
                {
                    _assignedVersion = GetRandomVersion();
                    await SaveAssignedVersion(_assignedVersion);
                }
            }
            else
            {
                // Repeated parameters are joined with commas, so
                // ?forceFormVersion=A&forceFormVersion=B gives "A,B", which matches no case.
                _assignedVersion = forcedVersion.ToString();
            }

            await OnVersionAssigned.InvokeAsync(_assignedVersion);
        
            _isLoading = false;
            StateHasChanged();
        }
    }

    private async Task<string> GetAssignedVersion()
    {
        return await _cookieHelperJsModule.GetCookieValue(GetExperimentCookieName());
    }

    

    private string GetExperimentCookieName() => $"ex_{ExperimentID}";

    protected internal virtual async Task SaveAssignedVersion(string version)
    {
        await _cookieHelperJsModule.WriteCookie(GetExperimentCookieName(), version, 365);
    }

    /// <summary>
    /// Sorting the letters by a new Guid each shuffles them, and First takes one.
    /// </summary>
    protected internal virtual string GetRandomVersion() => 
        new [] { "A", "B", "C" }.OrderBy(_ => Guid.NewGuid()).First();


    /// <summary>
    /// A JSDisconnectedException is swallowed because the JS side may already be gone when the
    /// component is disposed.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        try
        {
            await DisposeAsyncCore();
        }
        catch (JSDisconnectedException)
        {
        } // ignoring - can happen when user clicks close button (thus closing the app)

        GC.SuppressFinalize(this);
    }

    public async ValueTask DisposeAsyncCore()
    {
        // Still null if the component is disposed before OnAfterRenderAsync creates the module.
        if (_cookieHelperJsModule is not null)
        {
            await _cookieHelperJsModule.DisposeAsync();
        }
    }
}
