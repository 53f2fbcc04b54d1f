/*
 * Tests GenericAddEditDialog with one row of two text fields. Saving hands the form's record to
 * OnConfirmed; a confirmation message puts a #confirmation-dialog step between submit and confirm;
 * the header cross and the form's cancel button each raise OnCancelled. _confirmed collects every
 * record passed to OnConfirmed and _cancelled counts cancels. The optional saving task keeps
 * OnConfirmed waiting, so a test can act while a save is still pending.
 */
using Microsoft.AspNetCore.Components;
using TELTATRO.UI.Components;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;

namespace TELTATRO.UI.Tests.Components;

public class GenericAddEditDialogTests : BlickTestContext
{
    private readonly List<IDictionary<string, object>> _confirmed = [];
    private int _cancelled;

    /// <summary>
    /// AddEditFormFields is a jagged array with one row holding both fields. OnConfirmed records
    /// the record first and only then awaits saving, so an unfinished task leaves the save in
    /// progress.
    /// </summary>
    private IRenderedComponent<GenericAddEditDialog> RenderDialog(string confirmationMessage = null, Task saving = null) =>
        Render<GenericAddEditDialog>(p => p
            .Add(d => d.Show, true)
            .Add(d => d.Title, "Add contact")
            .Add(d => d.ConfirmationMessage, confirmationMessage)
            .Add(d => d.AddEditFormFields, [[new(new TextFieldDefinition("Name", DataInputType.Text)), new(new TextFieldDefinition("City", DataInputType.Text))]])
            .Add(d => d.OnConfirmed, async record => { _confirmed.Add(record); await (saving ?? Task.CompletedTask); })
            .Add(d => d.OnCancelled, () => _cancelled++));

    /// <summary>
    /// The Name input is found by its id prefix, since its id carries more after "data_Name".
    /// Submitting the form goes through the form's own submit path.
    /// </summary>
    private static void Save(IRenderedComponent<GenericAddEditDialog> cut, string name)
    {
        cut.Find("#generic-add input[id^=data_Name]").Change(name);
        cut.Find("#generic-add form").Submit();
    }

    [Fact]
    public void Save_without_a_confirmation_message_hands_on_the_record()
    {
        var cut = RenderDialog();
        Assert.Equal("Add contact", cut.Find("#generic-add .h5").TextContent);

        Save(cut, "Ada");

        Assert.Equal("Ada", Assert.Single(_confirmed)["Name"]);
        Assert.Empty(cut.FindAll("#confirmation-dialog"));
    }

    [Fact]
    public void A_confirmation_message_asks_first_cancel_closes_only_it_and_ok_confirms()
    {
        var cut = RenderDialog("Save this contact?");

        Save(cut, "Ada");
        Assert.Contains("Save this contact?", cut.Find("#confirmation-dialog").TextContent);
        // Cancel in the confirmation closes only the confirmation: nothing is confirmed and the
        // add form stays open.
        cut.FindAll("#confirmation-dialog button").Single(b => b.TextContent == "Cancel").Click();
        Assert.Empty(cut.FindAll("#confirmation-dialog"));
        Assert.Empty(_confirmed);
        Assert.NotEmpty(cut.FindAll("#generic-add form"));

        Save(cut, "Grace");
        cut.FindAll("#confirmation-dialog button").Single(b => b.TextContent == "OK").Click();
        Assert.Equal("Grace", Assert.Single(_confirmed)["Name"]);
        Assert.Empty(cut.FindAll("#confirmation-dialog"));
    }

    [Fact]
    public void The_confirmation_closed_by_its_cross_stays_closed_and_ok_confirms_once_while_saving()
    {
        var saving = new TaskCompletionSource();
        var cut = RenderDialog("Save this contact?", saving.Task);

        Save(cut, "Ada");
        // The confirmation is closed by its cross icon, then a render with Show true checks that
        // the parameter update does not bring it back.
        cut.Find("#confirmation-dialog button.e-dlg-closeicon-btn").Click();
        cut.Render(p => p.Add(d => d.Show, true));
        Assert.Empty(cut.FindAll("#confirmation-dialog"));

        Save(cut, "Grace");
        // OK is clicked twice while the save task is still pending; after the task completes,
        // Assert.Single proves the second click did not confirm again.
        cut.FindAll("#confirmation-dialog button").Single(b => b.TextContent == "OK").Click();
        cut.FindAll("#confirmation-dialog button").Single(b => b.TextContent == "OK").Click();
        // The task is completed on the dispatcher. WaitForAssertion then waits for the render that
        // follows OnConfirmed's await and closes the confirmation.
        cut.InvokeAsync(saving.SetResult);
        Assert.Equal("Grace", Assert.Single(_confirmed)["Name"]);
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("#confirmation-dialog")));
    }

    [Fact]
    public void The_close_cross_and_the_forms_cancel_both_cancel()
    {
        var cut = RenderDialog();
        cut.Find("#generic-add button.close").Click();
        Assert.Equal(1, _cancelled);

        // The first cancel hides the dialog, so Show is set again before the form's own cancel
        // button is used.
        cut.Render(p => p.Add(d => d.Show, true));
        cut.Find("#generic-add button.b3-btn-cancel").Click();
        Assert.Equal(2, _cancelled);
    }
}
