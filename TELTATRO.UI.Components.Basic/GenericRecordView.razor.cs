/*
 * Shows one record read-only as labeled rows laid out in columns, with an optional Edit button
 * that hands clicks to the host through OnEditClicked. Fields is a jagged array: each outer entry
 * becomes a Bootstrap column, and each inner model becomes a label-and-value row whose value is
 * looked up in Record by the model's Name. OnInitialized creates a per-instance ComponentID that
 * is appended to element ids, so two views on one page get distinct ids. When ShowReloadError is
 * set, a refresh link reloads the current URI with a full page load.
 */
using TELTATRO.UI.Components.Extensions;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Diagnostics.CodeAnalysis;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Components.InputComponents;
using Microsoft.AspNetCore.Components.Forms;

namespace TELTATRO.UI.Components.Basic;

public class GenericRecordView : ComponentBase
{
    /// <summary>
    /// A GUID in hex with its dashes removed. It is set once in OnInitialized and suffixed onto
    /// every row and value id.
    /// </summary>
    public string ComponentID;
    /// <summary>
    /// When true, the render shows the connection-error line with its refresh link above the
    /// fields.
    /// </summary>
    protected bool ShowReloadError;
    [Inject] public NavigationManager NavigationManager { get; set; }

    [Parameter]
    public GenericViewFieldModel[][] Fields { get; set; }

    [Parameter]
    public bool IsEditButtonVisible { get; set; }

    [Parameter]
    public EventCallback OnEditClicked { get; set; }

    protected string Error { get; set; }

    /// <summary>
    /// True when the Record dictionary holds exactly one key/value entry. Its only effect is the
    /// mt-2 top margin on the value column.
    /// </summary>
    protected bool IsOneRecord => Record.Count == 1;

    /// <summary>
    /// Defaults to an empty dictionary. When it is null or empty, only the outer container and the
    /// spinner render.
    /// </summary>
    [Parameter]
    public IDictionary<string, object> Record
    {
        get;
        set;
    } = new Dictionary<string, object>();


    protected bool ShowSpinner = false;
    protected string SpinnerText = "";

    /// <summary>
    /// The Edit button is on by default, so a host has to pass false to hide it, as FormsDemo does.
    /// </summary>
    public GenericRecordView()
    {
        IsEditButtonVisible = true;
    }

    protected override void OnInitialized()
    {
        ComponentID = Guid.NewGuid().ToString().Replace("-", "");
    }

    /// <summary>
    /// Tests the field name against "Image", "Picture" and "Photo" with a case-insensitive
    /// comparison, so a field named "ProfilePhoto" renders through ImageControl.
    /// </summary>
    private bool IsImage(string fieldName)
    {
        return fieldName.ContainsAny(StringComparison.InvariantCultureIgnoreCase, new[] { "Image", "Picture", "Photo" });
    }

    protected void HandleRefresh()
    {
        // Passing true for forceLoad skips client-side routing and asks the server for the page
        // again.
        NavigationManager.NavigateTo(NavigationManager.Uri, true);
    }

    /// <summary>
    /// Passes the click's MouseEventArgs on to the host. If the host bound no callback, the
    /// EventCallback invocation does nothing.
    /// </summary>
    protected async Task HandleEditClicked(MouseEventArgs args)
    {
        await OnEditClicked.InvokeAsync(args);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "container-fluid b3-form-container p-2");
        __builder.AddAttribute(2, "data-test-id", "add-one");
        __builder.OpenComponent<Spinner>(3);
        __builder.AddComponentParameter(4, "Show", ShowSpinner);
        __builder.AddComponentParameter(5, "Text", SpinnerText);
        __builder.CloseComponent();

        if (ShowReloadError)
        {
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "px-0 m-2 row error text-danger");
            __builder.AddContent(8, " Could not connect to the server.  Please ");
            __builder.OpenElement(9, "a");
            __builder.AddAttribute(10, "class", "px-1");
            __builder.AddAttribute(11, "href", "#");
            __builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleRefresh));
            __builder.AddContent(13, "refresh");
            __builder.CloseElement();
            __builder.AddContent(14, " to try again");
            __builder.CloseElement();
        }

        if (Record != null && Record.Any())
        {
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "d-flex");
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "flex-column flex-fill " + (IsOneRecord ? "mt-2" : ""));
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "row");

            // When Fields is null, the comparison with a null length is false and the loop never
            // runs, so no columns render.
            for (int column = 0; column < Fields?.Length; column++)
            {
                __builder.OpenElement(21, "div");
                __builder.AddAttribute(22, "class", "col-md");
                __builder.AddAttribute(23, "style", "min-width: 300px");
                __builder.AddAttribute(24, "id", "form-column_" + column.ToString());

                // A null inner array still produces an empty column div. Column ids therefore stay
                // numbered by position, for example form-column_0 and form-column_1.
                if (Fields[column] != null)
                {
                    foreach (var viewField in Fields[column])
                    {
                        __builder.OpenElement(25, "div");
                        __builder.AddAttribute(26, "class", "form-row");
                        // Ids follow the pattern "row_{SimplifiedName}-{ComponentID}". The label's
                        // for attribute targets the "data_" id, which is given to ImageControl
                        // below.
                        __builder.AddAttribute(27, "id", "row_" + viewField.SimplifiedName + "-" + ComponentID);
                        __builder.OpenElement(28, "label");
                        __builder.AddAttribute(29, "class", "font-weight-bold mr-2");
                        __builder.AddAttribute(30, "for", "data_" + viewField.SimplifiedName + "-" + ComponentID);
                        __builder.AddContent(31, viewField.DisplayName);
                        // Boolean fields end their label with "?" and all others with ":", so the
                        // output reads "Active?" but "FirstName:".
                        if (viewField.Type.IsBoolean())
                        {
                            __builder.AddMarkupContent(32, "<span>?</span>");
                        }
                        else
                        {
                            __builder.AddMarkupContent(33, "<span>:</span>");
                        }
                        __builder.CloseElement();

                        // Branches are tested in order, so a date field named "PhotoDate" is
                        // caught here and printed as text before the image name test runs. Every
                        // field Name must be a key in Record, because the indexer throws when a
                        // key is missing. A definition that matches no branch gets a label and no
                        // value.
                        if (viewField.Type.IsDateTime() || viewField.Type.IsLocalDate())
                        {
                            __builder.AddContent(34, Record[viewField.Name]);
                        }
                        else if (viewField.FieldDefinition is ForeignKeyFieldDefinition)
                        {
                            __builder.AddContent(35, Record[viewField.Name]);
                        }
                        else if (IsImage(viewField.Name))
                        {
                            __builder.OpenComponent<ImageControl>(36);
                            __builder.AddAttribute(37, "ID", "data_" + viewField.SimplifiedName + "-" + ComponentID);
                            __builder.AddAttribute(38, "Value", Record[viewField.Name]);
                            __builder.CloseComponent();
                        }
                        else if (viewField.FieldDefinition is NumberFieldDefinition)
                        {
                            __builder.AddContent(42, Record[viewField.Name]);
                        }
                        else if (viewField.FieldDefinition is TextFieldDefinition)
                        {
                            __builder.AddContent(43, Record[viewField.Name]);
                        }
                        else if (viewField.FieldDefinition is BoolFieldDefinition)
                        {
                            // The value's lowercased ToString is compared with "true" and "false",
                            // so true or "True" shows Yes. Null or any other text renders nothing
                            // after the label.
                            if (Record[viewField.Name]?.ToString()?.ToLower() == "true")
                            {
                                __builder.AddMarkupContent(44, "<span>Yes</span>");
                            }
                            else if (Record[viewField.Name]?.ToString()?.ToLower() == "false")
                            {
                                __builder.AddMarkupContent(45, "<span>No</span>");
                            }
                        }
                        __builder.CloseElement();
                    }
                }
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.CloseElement();

            // The Edit button sits in its own flex column to the right of the field columns.
            if (IsEditButtonVisible)
            {
                __builder.OpenElement(46, "div");
                __builder.AddAttribute(47, "class", "flex-column float-right");
                __builder.OpenElement(48, "button");
                __builder.AddAttribute(49, "type", "button");
                __builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleEditClicked));
                __builder.AddAttribute(51, "class", "btn btn-light btn-sm");
                __builder.AddAttribute(52, "style", "min-width: 75px;");
                __builder.AddMarkupContent(53, "\n                        Edit\n                    ");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }
}
