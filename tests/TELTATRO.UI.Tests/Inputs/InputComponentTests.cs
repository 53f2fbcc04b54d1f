/*
 * Renders the basic input components alone with bUnit and drives them through DOM events. Every
 * ValueChanged argument is recorded in _changes and any OnException argument in _exception. The
 * tests cover date fields that format, parse, revert and clamp, the checkbox, the drop-down, image
 * upload, raw number and text entry, fieldset display, progressive entry, validation messages and
 * the error block.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using TELTATRO.UI.Components;
using TELTATRO.UI.Components.Basic;
using TELTATRO.UI.Components.InputComponents;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;

namespace TELTATRO.UI.Tests.Inputs;

public class InputComponentTests : BlickTestContext
{
    private readonly List<object> _changes = [];
    private Exception _exception;

    [Fact]
    public void DateField_formats_parses_and_reverts_to_its_first_value()
    {
        // The date is shown as yyyy-MM-dd.
        var cut = Render<DateField>(p => p.Add(f => f.Value, new DateTime(2024, 5, 17)).Add(f => f.ValueChanged, v => _changes.Add(v)));
        Assert.Equal("2024-05-17", cut.Find("input").GetAttribute("value"));

        cut.Find("input").Change("2024-06-01");
        // Unparseable text reports nothing. The button then reverts to the first value, so
        // _changes ends with 1 June followed by 17 May.
        cut.Find("input").Change("not a date");
        cut.Find("button").Click();

        Assert.Equal([new DateTime(2024, 6, 1), new DateTime(2024, 5, 17)], _changes);
    }

    [Fact]
    public void DateField_reports_a_value_that_is_no_date()
    {
        // A string that is no date reaches OnException as an ArgumentException instead of being
        // thrown out of the render.
        Render<DateField>(p => p.Add(f => f.Value, "yesterday").Add(f => f.OnException, e => _exception = e));

        Assert.IsType<ArgumentException>(_exception);
    }

    [Fact]
    public void DateFieldSF_keeps_its_value_within_min_and_max_and_pushes_a_correction_back_once()
    {
        // 1 January 1900 lies below the minimum and is raised to 1 January 1950, which is pushed
        // back through ValueChanged at once.
        var cut = Render<DateFieldSF<DateTime?>>(p => p
            .Add(f => f.Value, new DateTime(1900, 1, 1)).Add(f => f.IsRequired, true).Add(f => f.ValueChanged, v => _changes.Add(v)));
        Assert.Equal([new DateTime(1950, 1, 1)], _changes);
        Assert.Equal("1950-01-01", cut.Find("input").GetAttribute("value"));

        // Rendering again with the corrected value reports nothing more.
        cut.Render(p => p.Add(f => f.Value, new DateTime(1950, 1, 1)));
        Assert.Single(_changes);

        // 2200 lies above the maximum and is lowered to 31 December 2099.
        cut.Find("input").Change("2200-03-04");
        Assert.Equal(new DateTime(2099, 12, 31), _changes.Last());

        // Clearing the input reports null. Because the field is required, the picker gets the
        // border-danger class.
        cut.Find("input").Change("");
        Assert.Null(_changes.Last());
        Assert.Contains("border-danger", cut.Find(".e-datepicker").ClassName);
    }

    [Fact]
    public void BoolField_shows_and_reports_its_state_and_refuses_a_value_that_is_no_bool()
    {
        var cut = Render<BoolField>(p => p.Add(f => f.Value, true).Add(f => f.Text, "Active").Add(f => f.ValueChanged, v => _changes.Add(v)));
        Assert.True(cut.Find("input[type=checkbox]").HasAttribute("checked"));
        Assert.Equal("Active", cut.Find(".e-label").TextContent);

        cut.Find("input[type=checkbox]").Change(false);
        Assert.Equal(false, _changes.Last());

        // "yes" is not a bool and is reported as an ArgumentException.
        Render<BoolField>(p => p.Add(f => f.Value, "yes").Add(f => f.OnException, e => _exception = e));
        Assert.IsType<ArgumentException>(_exception);
    }

    [Fact]
    public void DropDown_preselects_by_value_and_reports_the_picked_item()
    {
        SelectListItem picked = null;
        IList<SelectListItem> items = [new() { ID = "1", Text = "One" }, new() { ID = "2", Text = "Two" }, new() { ID = "3", Text = "Three" }];
        var cut = Render<DropDown>(p => p.Add(d => d.Items, items).Add(d => d.Value, "2")
            .Add(d => d.SelectedItemChanged, i => picked = i).Add(d => d.ValueChanged, v => _changes.Add(v)));
        Assert.Equal("Two", cut.Find("option[selected]").TextContent);
        // A blank option precedes the items.
        Assert.Equal(["", "One", "Two", "Three"], cut.FindAll("option").Select(o => o.TextContent));

        cut.Find("select").Change("3");

        Assert.Equal("Three", picked.Text);
        // The same item instance goes to both SelectedItemChanged and ValueChanged, and the
        // component does not set Selected on the caller's item.
        Assert.Same(picked, Assert.Single(_changes));
        Assert.False(items[2].Selected);

        // A new Value passed in from outside moves the selection.
        cut.Render(p => p.Add(d => d.Value, "1"));
        Assert.Equal("One", cut.Find("option[selected]").TextContent);
    }

    [Fact]
    public void ImageControl_turns_an_upload_into_base64_and_removes_it()
    {
        var cut = Render<ImageControl>(p => p.Add(i => i.ValueChanged, v => _changes.Add(v)));
        Assert.Empty(cut.FindAll("img"));

        // The bytes 1, 2, 3 encode to "AQID" in base64. That string is reported as the value and
        // used in a PNG data URI for the preview.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary([1, 2, 3], "dot.png"));
        Assert.Equal("AQID", _changes.Last());
        Assert.Equal("data:image/png;base64,AQID", cut.Find("img").GetAttribute("src"));

        // The remove link reports null and takes the preview away.
        cut.Find("a.remove-image").Click();
        Assert.Null(_changes.Last());
        Assert.Empty(cut.FindAll("img"));

        // A value that is already an address is used directly as the image source.
        cut.Render(p => p.Add(i => i.Value, "https://127.0.0.1/photo.png"));
        Assert.Equal("https://127.0.0.1/photo.png", cut.Find("img").GetAttribute("src"));
    }

    [Fact]
    public void NumberField_and_TextField_keep_the_raw_text()
    {
        var number = Render<NumberField>(p => p.Add(f => f.HtmlInputType, DataInputType.Number).Add(f => f.ValueChanged, v => _changes.Add(v)));
        number.Find("input").Change("12.50");
        var text = Render<TextField>(p => p.Add(f => f.HtmlInputType, DataInputType.Email).Add(f => f.ValueChanged, v => _changes.Add(v)));
        text.Find("input").Change(" Ada ");

        // Neither field parses or trims: "12.50" keeps its trailing zero and " Ada " keeps its
        // spaces.
        Assert.Equal(["12.50", " Ada "], _changes);
        Assert.Equal("email", text.Find("input").GetAttribute("type"));
    }

    [Fact]
    public void FieldSet_draws_its_legend_only_with_a_header_and_nothing_when_hidden()
    {
        RenderFragment content = b => b.AddMarkupContent(0, "<p>Inside</p>");

        var cut = Render<FieldSet>(p => p.Add(f => f.HeaderText, "Address").Add(f => f.ContentTemplate, content));
        Assert.Equal("Address", cut.Find("legend").TextContent);
        Assert.Equal("Inside", cut.Find("fieldset p").TextContent);

        // A header of only whitespace counts as none, so no legend is drawn.
        cut.Render(p => p.Add(f => f.HeaderText, "  "));
        Assert.Empty(cut.FindAll("legend"));

        // When hidden, the fieldset renders no markup at all, content included.
        cut.Render(p => p.Add(f => f.Visible, false));
        Assert.Empty(cut.Markup.Trim());
    }

    [Fact]
    public void ProgressiveEntry_shows_its_fields_at_the_minimum_length_on_input_and_at_the_maximum_on_blur()
    {
        // MaxLength 5 in the definition becomes the input's maxlength. The fieldset appears on
        // input from three characters on.
        var cut = Render<ProgressiveEntryWithFieldSet>(p => p
            .Add(e => e.InputParameter, new TextFieldDefinition("Zip", DataInputType.Number, MaxLength: 5))
            .Add(e => e.ShowFieldSetWhenMinLengthOnInputParameter, 3)
            .Add(e => e.FieldSetContent, b => b.AddMarkupContent(0, "<p>More</p>")));
        var input = cut.Find("input");
        Assert.Equal("5", input.GetAttribute("maxlength"));

        input.Input("12");
        Assert.Empty(cut.FindAll("fieldset"));
        input.Input("123");
        Assert.NotEmpty(cut.FindAll("fieldset"));

        // On blur the full maximum length is needed: four characters hide the fieldset and five
        // show it.
        input.Change("1234");
        input.Blur();
        Assert.Empty(cut.FindAll("fieldset"));
        input.Change("12345");
        input.Blur();
        Assert.NotEmpty(cut.FindAll("fieldset"));
    }

    [Fact]
    public void FieldValidationMessage_shows_the_fields_messages_of_its_form_and_needs_one()
    {
        // The EditContext wraps a dictionary. Messages are stored for "Name" and for "Other", so
        // the test shows that only the field named in For is displayed.
        var context = new EditContext(new Dictionary<string, object> { ["Name"] = "" });
        var messages = new ValidationMessageStore(context);
        messages.Add(context.Field("Name"), "Name is required!");
        messages.Add(context.Field("Other"), "Not this one");

        var cut = Render<CascadingValue<EditContext>>(p => p.Add(c => c.Value, context)
            .AddChildContent<FieldValidationMessage>(m => m.Add(f => f.For, "Name")));
        Assert.Equal("Name is required!", cut.Find(".validation-message").TextContent);

        // After the store is cleared and the context notifies, the message disappears.
        cut.InvokeAsync(() => { messages.Clear(); context.NotifyValidationStateChanged(); });
        Assert.Empty(cut.FindAll(".validation-message"));

        // Without a cascading EditContext the component throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => Render<FieldValidationMessage>(p => p.Add(f => f.For, "Name")));
    }

    [Fact]
    public void ErrorMessageBlock_shows_the_error_alone_or_under_the_friendly_message()
    {
        // With no error message the block renders nothing.
        Assert.Empty(Render<ErrorMessageBlock>().Markup.Trim());
        Assert.Equal("Boom", Render<ErrorMessageBlock>(p => p.Add(b => b.ErrorMessage, "Boom")).Find(".alert").TextContent);

        // The friendly message is rendered as markup, so its b element survives. The error follows
        // in a second paragraph, prefixed with "ERROR: ".
        var both = Render<ErrorMessageBlock>(p => p.Add(b => b.ErrorMessage, "Boom").Add(b => b.FriendlyMessage, "<b>Sorry</b>"));
        Assert.Equal("Sorry", both.Find(".alert p b").TextContent);
        Assert.Equal("ERROR: Boom", both.FindAll(".alert p")[1].TextContent);
    }
}
