using TELTATRO.UI.Components.Configuration;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using System.Collections.Generic;

namespace TELTATRO.UI.Components.Pages;

/// <summary>
/// Demo page: shows how to drive GenericRecordForm / GenericRecordView / DateFieldSF
/// from code.
/// </summary>
[Route("/ui-components/showcase")]
public partial class ComponentsShowcase : ComponentBase
{
    [Inject] private IOptions<UIComponentsBlickConfiguration> Options { get; set; } = null!;

    // Sample models.
    private GenericEditFieldModel[][] _editFields = null!;
    private GenericViewFieldModel[][] _viewFields = null!;
    /// <summary>
    /// Each record gets its own dictionary, so saving edits in the form never changes what the
    /// read-only view shows.
    /// </summary>
    private readonly IDictionary<string, object> _formRecord = BuildRecord();
    private readonly IDictionary<string, object> _viewRecord = BuildRecord();

    // Date field demo two-way value.
    private System.DateTime? _pickedDate;

    protected override void OnInitialized()
    {
        // Upper bound and step for the sample number field; the record's age of 36 falls inside
        // the bounds.
        const int MaxAge = 120;
        const int AgeStep = 1;

        var nameField = new TextFieldDefinition("FirstName", DataInputType.Text, null, 50, null, null, false);
        var ageField = new NumberFieldDefinition("Age", 0m, MaxAge, AgeStep, false, null);

        // Each inner array is one column of fields; the view below reuses the same definitions so
        // both show matching fields.
        _editFields = new GenericEditFieldModel[][]
        {
            new[]
            {
                new GenericEditFieldModel(nameField, false),
                new GenericEditFieldModel(ageField, false)
            }
        };

        _viewFields = new GenericViewFieldModel[][]
        {
            new[]
            {
                new GenericViewFieldModel(nameField),
                new GenericViewFieldModel(ageField)
            }
        };
    }

    /// <summary>
    /// Keys must match the field definition names, "FirstName" and "Age", or the form and view find
    /// no value for those fields.
    /// </summary>
    private static IDictionary<string, object> BuildRecord()
    {
        var record = new Dictionary<string, object>();
        record["FirstName"] = "Ada";
        record["Age"] = 36;
        return record;
    }
}
