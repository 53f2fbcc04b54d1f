/*
 * Builds one text field definition and one number field definition in OnInitialized. It wraps them
 * as a single-column layout for both GenericRecordForm and GenericRecordView, and each component
 * is bound to its own copy of a two-entry sample record. The heading text comes from the Title of
 * the injected options.
 */
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Options;

namespace TELTATRO.UI.Components.Basic.Pages;

/// <summary>
/// Demo page showing <see cref="GenericRecordForm"/> and <see cref="GenericRecordView"/> with sample
/// field models + a sample record. These are generic, host-parameterized components — the field models
/// and record here exist only so the page has something to render; a real host builds them its own way
/// (reflection, metadata, a config lookup, etc.).
/// </summary>
[Route("/ui-basic/forms-demo")]
public class FormsDemo : ComponentBase
{
    /// <summary>
    /// Both arrays stay null until OnInitialized fills them. Blazor runs OnInitialized before the
    /// first BuildRenderTree, so the child components receive filled arrays.
    /// </summary>
    private GenericEditFieldModel[][]? _editFields = null;
    private GenericViewFieldModel[][]? _viewFields = null;
    /// <summary>
    /// BuildRecord returns a new dictionary on every call, so the form and the view hold separate
    /// records. Edits made in the form do not show up in the view.
    /// </summary>
    private readonly IDictionary<string, object?> _formRecord = BuildRecord();
    private readonly IDictionary<string, object?> _viewRecord = BuildRecord();

    /// <summary>
    /// The null! initializer only silences the nullable warning. Injection sets the property before
    /// OnInitialized and rendering.
    /// </summary>
    [Inject] private IOptions<Configuration.UIBasicBlickConfiguration> Options { get; set; } = null!;

    /// <summary>
    /// The keys "FirstName" and "Age" are the same names passed to the two field definitions below.
    /// GenericRecordView reads each value through that name.
    /// </summary>
    private static IDictionary<string, object?> BuildRecord() => new Dictionary<string, object?>
    {
        ["FirstName"] = "Ada",
        ["Age"] = 36,
    };

    protected override void OnInitialized()
    {
        // GenericEditFieldValidator uses MaxLength to reject any FirstName longer than 50
        // characters.
        var textField = new TextFieldDefinition("FirstName", DataInputType.Text, MaxLength: 50);
        // The validator treats both bounds as inclusive, so 0 and 120 pass while -1 or 121 fail.
        var numberField = new NumberFieldDefinition("Age", MinValue: 0m, MaxValue: 120m, 1m);

        // One inner array makes one column, so both fields stack in a single column. The view uses
        // the same layout below.
        _editFields =
        [
            new []
            {
                new GenericEditFieldModel(textField, IsRequired: false),
                new GenericEditFieldModel(numberField, IsRequired: false),
            }
        ];

        _viewFields =
        [
            new []
            {
                new GenericViewFieldModel(textField),
                new GenericViewFieldModel(numberField),
            }
        ];
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "container-fluid p-3");
        __builder.OpenElement(2, "h3");
        __builder.AddContent(3, Options.Value.Title);
        __builder.CloseElement();
        __builder.AddMarkupContent(4, "\n    ");
        __builder.AddMarkupContent(5, "<p class=\"text-muted\">\n        Demo page: these are generic, host-parameterized components. The sample field models and record below\n        are constructed in this page only to show <code>GenericRecordForm</code> and\n        <code>GenericRecordView</code> rendering with real data.\n    </p>\n\n    ");
        __builder.AddMarkupContent(6, "<h5 class=\"mt-3\">GenericRecordForm</h5>\n    ");
        __builder.OpenComponent<GenericRecordForm>(7);
        __builder.AddComponentParameter(8, "Fields", _editFields);
        __builder.AddComponentParameter(9, "Record", _formRecord);
        __builder.AddComponentParameter(10, "SubmitButtonText", "Save");
        __builder.CloseComponent();
        __builder.AddMarkupContent(11, "\n\n    ");
        __builder.AddMarkupContent(12, "<h5 class=\"mt-4\">GenericRecordView</h5>\n    ");
        __builder.OpenComponent<GenericRecordView>(13);
        __builder.AddComponentParameter(14, "Fields", _viewFields);
        __builder.AddComponentParameter(15, "Record", _viewRecord);
        // Hides the view's Edit button, which otherwise defaults to visible.
        __builder.AddComponentParameter(16, "IsEditButtonVisible", false);
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
