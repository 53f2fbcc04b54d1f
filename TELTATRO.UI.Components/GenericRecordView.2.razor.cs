/*
 * Renders a read-only view of one record, held as a name-to-value dictionary and laid out in
 * columns described by Fields. Each field becomes a labelled row, and its value is shown according
 * to the field's type and definition, with image-like names shown through an image control. Around
 * the rows it can show a spinner, a reload-error banner with a link that reloads the page, and an
 * Edit button that raises OnEditClicked. ComponentID, set once at initialization, is appended to
 * element ids so several views on one page do not clash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Components.Extensions;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TELTATRO.UI.Components;

public class GenericRecordView : ComponentBase
{
    [Inject] public NavigationManager NavigationManager { get; set; }

    [Parameter] public GenericViewFieldModel[][] Fields { get; set; }

    /// <summary>
    /// Defaults to an empty dictionary; a parent may still pass null, which the render check
    /// handles by showing no rows.
    /// </summary>
    [Parameter] public IDictionary<string, object> Record { get; set; } = new Dictionary<string, object>();

    /// <summary>
    /// Public field rather than a parameter; OnInitialized fills it once per instance.
    /// </summary>
    public string ComponentID;
    [Parameter] public bool IsEditButtonVisible { get; set; }

    [Parameter] public EventCallback OnEditClicked { get; set; }

    protected string Error { get; set; }
    protected bool ShowReloadError;
    /// <summary>
    /// Counts dictionary entries, so a record with exactly one field gets the extra "mt-2" top
    /// margin.
    /// </summary>
    protected bool IsOneRecord => Record.Count == 1;

    /// <summary>
    /// Nothing in this class changes ShowSpinner, SpinnerText, ShowReloadError or Error; they start
    /// as hidden or empty.
    /// </summary>
    protected bool ShowSpinner = false;
    protected string SpinnerText = "";

    public GenericRecordView()
    {
        // Set in the constructor so the Edit button shows unless the parent passes false.
        IsEditButtonVisible = true;
    }

    protected override void OnInitialized()
    {
        // Dropping the hyphens leaves the Guid's 32 hex digits. Because the value is set once
        // here, ids stay the same across re-renders.
        ComponentID = Guid.NewGuid().ToString().Replace("-", "");
    }

    private bool IsImage(string fieldName)
    {
        // Decides by field name alone, checked against "Image", "Picture" and "Photo" with a
        // case-insensitive comparison.
        return fieldName.ContainsAny(StringComparison.InvariantCultureIgnoreCase, "Image", "Picture", "Photo");
    }

    protected void HandleRefresh()
    {
        // forceLoad makes the browser fetch the current URI again from the server instead of
        // navigating only inside the app.
        NavigationManager.NavigateTo(NavigationManager.Uri, forceLoad: true);
    }

    protected async Task HandleEditClicked(MouseEventArgs args)
    {
        await OnEditClicked.InvokeAsync(args);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "container-fluid b3-form-container p-2");
        __builder.AddAttribute(2, "data-test-id", "add-one");

        __builder.OpenComponent<InputComponents.Spinner>(3);
        __builder.AddAttribute(4, "Show", ShowSpinner);
        __builder.AddAttribute(5, "Text", SpinnerText);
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

        // For a null or empty record, only the outer container and the spinner are rendered.
        if (Record != null && Record.Any())
        {
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "d-flex");
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "flex-column flex-fill " + (IsOneRecord ? "mt-2" : ""));
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "row");

            // With Fields null, Fields?.Length is null and the comparison is false, so no columns
            // render.
            for (var columnIndex = 0; columnIndex < Fields?.Length; columnIndex++)
            {
                __builder.OpenElement(21, "div");
                __builder.AddAttribute(22, "class", "col-md");
                __builder.AddAttribute(23, "style", "min-width: 300px");
                __builder.AddAttribute(24, "id", "form-column_" + columnIndex);

                // A null column still renders as an empty column div.
                if (Fields[columnIndex] != null)
                {
                    foreach (var field in Fields[columnIndex])
                    {
                        __builder.OpenElement(25, "div");
                        __builder.AddAttribute(26, "class", "form-row");
                        __builder.AddAttribute(27, "id", "row_" + field.SimplifiedName + "-" + ComponentID);

                        __builder.OpenElement(28, "label");
                        __builder.AddAttribute(29, "class", "font-weight-bold mr-2");
                        __builder.AddAttribute(30, "for", "data_" + field.SimplifiedName + "-" + ComponentID);
                        __builder.AddContent(31, field.DisplayName);
                        // Boolean fields end their label with "?" and all others with ":".
                        if (field.Type.IsBoolean())
                        {
                            __builder.AddMarkupContent(32, "<span>?</span>");
                        }
                        else
                        {
                            __builder.AddMarkupContent(33, "<span>:</span>");
                        }
                        __builder.CloseElement();

                        if (field.Type.IsDateTime() || field.Type.IsLocalDate())
                        {
                            // Every branch reads Record[field.Name]; with a Dictionary, a field
                            // name absent from the record throws KeyNotFoundException during
                            // render.
                            __builder.AddContent(34, Record[field.Name]);
                        }
                        else if (field.FieldDefinition is ForeignKeyFieldDefinition)
                        {
                            __builder.AddContent(35, Record[field.Name]);
                        }
                        else if (IsImage(field.Name))
                        {
                            __builder.OpenComponent<InputComponents.ImageControl>(36);
                            __builder.AddAttribute(37, "ID", "data_" + field.SimplifiedName + "-" + ComponentID);
                            __builder.AddAttribute(38, "Value", Record[field.Name]);
                            __builder.CloseComponent();

                            __builder.OpenComponent<FieldValidationMessage>(39);
                            __builder.AddAttribute(40, "For", field.Name);
                            __builder.CloseComponent();
                        }
                        else if (field.FieldDefinition is NumberFieldDefinition)
                        {
                            __builder.AddContent(41, Record[field.Name]);
                        }
                        else if (field.FieldDefinition is TextFieldDefinition)
                        {
                            __builder.AddContent(42, Record[field.Name]);
                        }
                        else if (field.FieldDefinition is BoolFieldDefinition)
                        {
                            // Compares the value's lowercased text. For example, bool true gives
                            // "True", which becomes "true" and shows Yes; null or any other text
                            // shows nothing after the label.
                            if (Record[field.Name]?.ToString()?.ToLower() == "true")
                            {
                                __builder.AddMarkupContent(43, "<span>Yes</span>");
                            }
                            else if (Record[field.Name]?.ToString()?.ToLower() == "false")
                            {
                                __builder.AddMarkupContent(44, "<span>No</span>");
                            }
                        }

                        // Fields whose definition matches none of the branches get a label with no
                        // value.
                        __builder.CloseElement();
                    }
                }

                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.CloseElement();

            // The Edit button is rendered only when the record has at least one entry, since it
            // sits inside the non-empty record block.
            if (IsEditButtonVisible)
            {
                __builder.OpenElement(45, "div");
                __builder.AddAttribute(46, "class", "flex-column float-right");
                __builder.OpenElement(47, "button");
                __builder.AddAttribute(48, "type", "button");
                __builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleEditClicked));
                __builder.AddAttribute(50, "class", "btn btn-light btn-sm");
                __builder.AddAttribute(51, "style", "min-width: 75px;");
                __builder.AddMarkupContent(52, "Edit");
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
        }

        __builder.CloseElement();
    }
}
