/*
 * Checks that both GenericRecordView components show each field as a label and a value, show
 * booleans as Yes or No after a question-mark label, show the Photo field as an inline PNG image,
 * raise OnEditClicked from the edit button, and hide that button when IsEditButtonVisible is
 * false.
 */
using Microsoft.AspNetCore.Components;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Basic = TELTATRO.UI.Components.Basic;
using View = TELTATRO.UI.Components.GenericRecordView;

namespace TELTATRO.UI.Tests.Components;

public class GenericRecordViewTests : BlickTestContext
{
    public static TheoryData<Type> Views => [typeof(View), typeof(Basic.GenericRecordView)];

    private static readonly GenericViewFieldModel[][] Fields =
    [[
        new(new TextFieldDefinition("FirstName", DataInputType.Text)), new(new NumberFieldDefinition("Age")),
        new(new BoolFieldDefinition("IsActive")), new(new BoolFieldDefinition("IsRetired")),
        new(new FieldDefinition("Born", DataInputType.Text, typeof(DateTime))), new(new TextFieldDefinition("Photo", DataInputType.Text)),
    ]];

    private static readonly Dictionary<string, object> Record = new()
    {
        ["FirstName"] = "Ada", ["Age"] = 36, ["IsActive"] = true, ["IsRetired"] = false, ["Born"] = "1815-12-10", ["Photo"] = "iVBORw0KGgo=",
    };

    [Theory]
    [MemberData(nameof(Views))]
    public void Labels_values_and_yes_or_no_are_shown_and_edit_is_announced(Type view)
    {
        var edits = 0;
        var cut = RenderComponent(view, ("Fields", Fields), ("Record", Record), ("OnEditClicked", EventCallback.Factory.Create(this, () => edits++)));

        // Whitespace is removed from each row's text so the check ignores layout; for example the
        // Age label and the value 36 become "Age:36".
        var rows = cut.FindAll(".form-row").Select(r => string.Concat(r.TextContent.Where(c => !char.IsWhiteSpace(c)))).ToList();
        // Only the first five rows are compared because the photo row is checked separately as an
        // image.
        Assert.Equal(["FirstName:Ada", "Age:36", "IsActive?Yes", "IsRetired?No", "Born:1815-12-10"], rows.Take(5));
        // The stored Photo value is appended unchanged after "data:image/png;base64," to form the
        // image source.
        Assert.Equal("data:image/png;base64,iVBORw0KGgo=", cut.Find("img.thumbnail").GetAttribute("src"));

        cut.Find("button.btn-light").Click();
        Assert.Equal(1, edits);
    }

    [Theory]
    [MemberData(nameof(Views))]
    public void The_edit_button_hides_on_request(Type view)
    {
        var cut = RenderComponent(view, ("Fields", Fields), ("Record", Record), ("IsEditButtonVisible", false));

        // The whole markup is searched, so no other text in the view may contain "Edit".
        Assert.DoesNotContain("Edit", cut.Markup);
    }
}
