/*
 * Backs the record view markup with its field layout (rows of GenericViewFieldModel), the record
 * values keyed by name, and error and spinner flags. The edit button shows by default and its
 * clicks go to the parent's callback, while refresh reloads the current URL.
 */
using TELTATRO.UI.Components.Extensions;
using TELTATRO.UI.Core.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace TELTATRO.UI.Components;

public partial class GenericRecordView: ComponentBase
{
    public string ComponentID;
    protected bool ShowReloadError;

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Parameter]
    public GenericViewFieldModel[][] Fields { get; set; }

    [Parameter]
    public bool IsEditButtonVisible { get; set; }
    
    [Parameter]
    public EventCallback OnEditClicked { get; set; }
    
    [Parameter]
    public IDictionary<string, object> Record { get; set; } = new Dictionary<string, object>();

    protected string Error { get; set; }

    protected bool ShowSpinner = false;
    protected string SpinnerText = "";

    public GenericRecordView()
    {
        IsEditButtonVisible = true;
    }

    protected override void OnInitialized()
    {
        // Removing the hyphens leaves a 32-character hex string that is new for each component
        // instance.
        ComponentID = Guid.NewGuid().ToString().Replace("-", "");
    }

    /// <summary>
    /// True only for exactly one entry, so an empty record gives false.
    /// </summary>
    protected bool IsOneRecord => Record.Count == 1;
    
    /// <summary>
    /// Hands the three words to ContainsAny with an invariant, case-insensitive comparison.
    /// </summary>
    private bool IsImage(string fieldName) =>
                        fieldName.ContainsAny(StringComparison.InvariantCultureIgnoreCase,
                            "Image", "Picture", "Photo");
    
    protected void HandleRefresh()
    {
        // With forceLoad the browser requests the page again instead of using client-side routing,
        // which drops all component state.
        NavigationManager.NavigateTo(NavigationManager.Uri, forceLoad: true);
    }
    protected async Task HandleEditClicked(MouseEventArgs args)
    {
        await OnEditClicked.InvokeAsync(args);
    }
}
