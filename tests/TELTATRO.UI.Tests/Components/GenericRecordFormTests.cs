/*
 * Runs each theory against two GenericRecordForm components, one in TELTATRO.UI.Components and one
 * in its Basic namespace. Both are rendered by type through RenderComponent, with parameters given
 * by name. The theories cover how each field-definition kind renders, validation messages and the
 * disabled submit button, the order of the before-submit and submitted events, resetting to
 * default values, cancelling from before-submit, and the error text shown when the submitted
 * handler throws. Fields are passed as a one-row jagged array and the record as a string-to-object
 * dictionary.
 */
using Microsoft.AspNetCore.Components;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.UI.Components.Events;
using TELTATRO.UI.Core.Exceptions;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Basic = TELTATRO.UI.Components.Basic;
using Form = TELTATRO.UI.Components.GenericRecordForm;

namespace TELTATRO.UI.Tests.Components;

/// <summary>
/// 001's and 002's GenericRecordForm, each with its own field validator.
/// </summary>
public class GenericRecordFormTests : BlickTestContext
{
    /// <summary>
    /// Each theory runs once per form type listed here.
    /// </summary>
    public static TheoryData<Type> Forms => [typeof(Form), typeof(Basic.GenericRecordForm)];

    /// <summary>
    /// Every text field gets "Digits only" as the message shown when its pattern fails. required is
    /// set on the field model, not on the definition.
    /// </summary>
    private static GenericEditFieldModel Text(string name, int? minLength = null, int? maxLength = null, string pattern = null,
        DataInputType type = DataInputType.Text, bool required = false) =>
        new(new TextFieldDefinition(name, type, minLength, maxLength, pattern, "Digits only"), required);

    /// <summary>
    /// Fields, Record and SubmitButtonText "Save" are always passed, followed by any extra pairs.
    /// The names are set as attributes by string, so they must match the component's parameter
    /// names exactly.
    /// </summary>
    private IRenderedComponent<IComponent> RenderForm(Type form, GenericEditFieldModel[] fields, IDictionary<string, object> record,
        params (string, object)[] more) =>
        RenderComponent(form, [("Fields", new[] { fields }), ("Record", record), ("SubmitButtonText", "Save"), .. more]);

    [Theory]
    [MemberData(nameof(Forms))]
    public void Each_field_kind_renders_by_its_definition(Type form)
    {
        GenericEditFieldModel[] fields =
        [
            new(new BoolFieldDefinition("Active")),
            new(new FieldDefinition("Born", DataInputType.Text, typeof(DateTime))),
            new(new ForeignKeyFieldDefinition("CountryID", DataInputType.Select, [new SelectListItem { ID = "1", FriendlyID = "US", Text = "United States" }])),
            Text("Photo"),
            new(new NumberFieldDefinition("Age", 1m, 120m, 1m)),
            Text("Name", 2, 5, "^[A-Z]"),
            new(new ReadOnlyTextFieldDefinition("Code")),
            new(new HiddenTextFieldDefinition("Secret")),
        ];
        // Only Code and Secret have values; every other field renders from its definition alone.
        var cut = RenderForm(form, fields, new Dictionary<string, object> { ["Code"] = "X-1", ["Secret"] = "s" });

        // The first form renders the bool field as a wrapped checkbox and the photo field as an
        // upload control; the Basic form renders neither.
        Assert.Equal(form == typeof(Form) ? 1 : 0, cut.FindAll(".e-checkbox-wrapper input[type=checkbox]").Count);
        Assert.Single(cut.FindAll("input[type=date]"));
        // The select has an empty first option, and the item shows its Text rather than its
        // FriendlyID.
        Assert.Equal(["", "United States"], cut.FindAll("select option").Select(o => o.TextContent));
        Assert.Equal(form == typeof(Form) ? 1 : 0, cut.FindAll(".e-upload").Count);
        var age = cut.Find("input[type=number]");
        // NumberFieldDefinition's 1, 120 and 1 become the min, max and step attributes.
        Assert.Equal(("1", "120", "1"), (age.GetAttribute("min"), age.GetAttribute("max"), age.GetAttribute("step")));
        var name = cut.Find("input[id^=data_Name]");
        Assert.Equal(("text", "2", "5", "^[A-Z]"), (name.GetAttribute("type"), name.GetAttribute("minlength"), name.GetAttribute("maxlength"), name.GetAttribute("pattern")));
        // The read-only value is shown in a div rather than an input, and its label carries the
        // "Code: " prefix.
        Assert.Equal("X-1", cut.Find("div[id^=data_Code]").TextContent.Trim());
        Assert.Contains("Code: ", cut.Find("label[for^=data_Code]").TextContent);
        // A hidden field renders no row at all.
        Assert.Empty(cut.FindAll("[id^=row_Secret]"));
    }

    [Theory]
    [MemberData(nameof(Forms))]
    public void Each_broken_rule_shows_its_message_under_its_field_and_disables_submit(Type form)
    {
        // Each field breaks one rule: Name is required but missing, Nick's seven characters exceed
        // 3, Age 200 is above 120, Zip fails the digits pattern, Mail is not an e-mail address,
        // and Site is not a URL.
        GenericEditFieldModel[] fields =
        [
            Text("Name", required: true), Text("Nick", maxLength: 3), new(new NumberFieldDefinition("Age", 0m, 120m)),
            Text("Zip", pattern: @"^\d+$"), Text("Mail", type: DataInputType.Email), Text("Site", type: DataInputType.Url),
        ];
        var submitted = false;
        var cut = RenderForm(form, fields,
            new Dictionary<string, object> { ["Nick"] = "toolong", ["Age"] = "200", ["Zip"] = "abc", ["Mail"] = "nope", ["Site"] = "no url" },
            ("RecordSubmitted", Callback<RecordSubmitEventArgs>(_ => submitted = true)));

        cut.Find("form").Submit();

        // The messages come in field order, one per field, and the pattern failure shows the
        // definition's own message rather than a generated one.
        Assert.Equal(
        [
            "Name is required!", "Nick is longer than the allowed length (3)!", "Age is bigger than the allowed value (120)!",
            "Digits only", "'nope' is not a valid e-mail address.", "Site is not a valid url!"
        ], cut.FindAll(".validation-message").Select(m => m.TextContent));
        // Submit is disabled through a " disabled" class, which this check reads from ClassName.
        Assert.Contains(" disabled", cut.Find("button[type=submit]").ClassName);
        Assert.False(submitted);

        // Changing Nick to a two-character value validates it again and removes only its message.
        cut.Find("input[id^=data_Nick]").Change("ok");
        Assert.DoesNotContain("Nick is longer than the allowed length (3)!", cut.FindAll(".validation-message").Select(m => m.TextContent));
    }

    [Theory]
    [MemberData(nameof(Forms))]
    public void A_valid_submit_is_announced_then_resets_the_fields_that_do_not_keep_their_value(Type form)
    {
        var events = new List<string>();
        RecordSubmitEventArgs submitted = null;
        // The with expression copies the City model with KeepsValueOnReset set, so only City is
        // exempt from the reset.
        var cut = RenderForm(form, [Text("Name"), Text("City") with { KeepsValueOnReset = true }],
            new Dictionary<string, object> { ["Name"] = "Ada", ["City"] = "London" },
            ("DefaultValues", new Dictionary<string, object> { ["Name"] = "Default" }),
            ("RecordBeforeSubmit", Callback<RecordBeforeSubmitEventArgs>(_ => events.Add("before"))),
            ("RecordSubmitted", Callback<RecordSubmitEventArgs>(e => { events.Add("submitted"); submitted = e; })));

        cut.Find("form").Submit();

        Assert.Equal(["before", "submitted"], events);
        Assert.Equal("Ada", submitted.Data["Name"]);
        // The submit gets a new GUID as its ID, and the same ID is written into the data under
        // "_id".
        Assert.True(Guid.TryParse(submitted.ID, out _));
        Assert.Equal(submitted.ID, submitted.Data["_id"]);
        // After the submit, Name falls back to its DefaultValues entry while City keeps the value
        // it was submitted with.
        Assert.Equal("Default", cut.Find("input[id^=data_Name]").GetAttribute("value"));
        Assert.Equal("London", cut.Find("input[id^=data_City]").GetAttribute("value"));
    }

    [Theory]
    [MemberData(nameof(Forms))]
    public void Cancelling_before_submit_raises_cancel_and_keeps_the_values(Type form)
    {
        var events = new List<string>();
        var cut = RenderForm(form, [Text("Name")], new Dictionary<string, object> { ["Name"] = "Ada" },
            ("RecordBeforeSubmit", Callback<RecordBeforeSubmitEventArgs>(e => e.Cancelled = true)),
            ("PreviousCancelClicked", Callback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(_ => events.Add("cancel"))),
            ("RecordSubmitted", Callback<RecordSubmitEventArgs>(_ => events.Add("submitted"))));

        // Setting Cancelled in before-submit stops the submit. PreviousCancelClicked is raised
        // instead, even though nothing was clicked, and RecordSubmitted is never raised.
        cut.Find("form").Submit();

        Assert.Equal(["cancel"], events);
        Assert.Equal("Ada", cut.Find("input[id^=data_Name]").GetAttribute("value"));
        // The field keeps its value and its row keeps the input-group layout.
        Assert.Contains("input-group", cut.Find("[id^=row_Name]").ClassName);
    }

    /// <summary>
    /// Three failure cases per form. A SimpleFriendlyException's own message is shown as is;
    /// CouldNotConnectException shows a fixed network message; any other exception shows a generic
    /// message and hides its inner detail.
    /// </summary>
    public static TheoryData<Type, Exception, string> Failures()
    {
        var data = new TheoryData<Type, Exception, string>();
        foreach (var form in new[] { typeof(Form), typeof(Basic.GenericRecordForm) })
        {
            data.Add(form, new SimpleFriendlyException("The server says no."), "The server says no.");
            data.Add(form, new CouldNotConnectException(), "Could not save record due to a network or server problem.");
            data.Add(form, new InvalidOperationException("inner detail"),
                "Sorry, we couldn't save the record because an error occurred! Please validate the input and try again!");
        }
        return data;
    }

    [Theory]
    [MemberData(nameof(Failures))]
    public void A_failing_save_shows_the_message_that_fits_the_error(Type form, Exception failure, string message)
    {
        // The handler reads fail when it runs, so the second submit succeeds; that proves a later
        // good save clears the error.
        var fail = true;
        var cut = RenderForm(form, [Text("Name")], new Dictionary<string, object> { ["Name"] = "Ada" },
            ("RecordSubmitted", Callback<RecordSubmitEventArgs>(_ => { if (fail) throw failure; })));

        cut.Find("form").Submit();

        Assert.Equal(message, cut.Find(".error").TextContent.Trim());

        fail = false;
        cut.Find("form").Submit();
        Assert.Empty(cut.FindAll(".error"));
    }
}
