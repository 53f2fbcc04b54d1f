/*
 * A Blazor form component that edits a flat record of field names to values, laid out as rows of
 * field definitions. After a render in which Fields holds a first row, it fills missing record
 * keys from DefaultValues and builds the EditContext once. UpdateModel writes one value and
 * re-runs validation over every field. On submit it stamps a temporary _id, validates, lets
 * RecordBeforeSubmit cancel, raises RecordSubmitted and then rebuilds the record from defaults.
 * Failures become an Error message or a reload prompt and are passed on through OnException.
 */
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.UI.Components.Events;
using TELTATRO.UI.Components.Extensions;
using TELTATRO.UI.Components.InputComponents;
using TELTATRO.UI.Components.Basic.Validators;
using TELTATRO.UI.Core.Exceptions;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.UI.Components.Basic;

public partial class GenericRecordForm : ComponentBase
{
    /// <summary>
    /// The ID used to track the component.
    /// </summary>
    public string ComponentID;
    /// <summary>
    /// Keys are field names; OnAfterRender adds the missing ones, and ResetFields swaps in a new
    /// dictionary after each successful save.
    /// </summary>
    [Parameter]
    public IDictionary<string, object> Record { get; set; } = new Dictionary<string, object>();

    /// <summary>
    /// The spinner starts visible and is hidden by the first OnParametersSet.
    /// </summary>
    protected bool ShowSpinner = true;
    protected string SpinnerText = "";
    protected bool IsFormValid = true;
    protected bool AreParametersSet = false;

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Parameter]
    public GenericEditFieldModel[][] Fields { get; set; }

    [Parameter]
    public IDictionary<string, object> DefaultValues { get; set; }

    [Parameter]
    public EventCallback<RecordBeforeSubmitEventArgs> RecordBeforeSubmit { get; set; }

    [Parameter]
    public EventCallback<RecordSubmitEventArgs> RecordSubmitted { get; set; }

    [Parameter]
    public EventCallback<MouseEventArgs> PreviousCancelClicked { get; set; }

    [Parameter]
    public EventCallback<Exception> OnException { get; set; }

    [Parameter]
    public string SubmitButtonText { get; set; }

    [Parameter]
    public string PreviousCancelButtonText { get; set; }

    protected string Error { get; set; }

    /// <summary>
    /// True only when the dictionary holds exactly one key, whatever Fields contains.
    /// </summary>
    protected bool IsOneRecord => Record.Count == 1;

    private bool IsInitialized { get; set; }

    protected override void OnInitialized()
    {
        this.IsInitialized = false;
        // A GUID without its hyphens, so 32 hex characters.
        this.ComponentID = Guid.NewGuid().ToString().Replace("-", "");

        if (DefaultValues == null)
            DefaultValues = new Dictionary<string, object>();

        if (Record == null)
            Record = new Dictionary<string, object>();

        _genericEditFieldValidator = new GenericEditFieldValidator();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Setup waits until Fields has a non-null first row, which may be several renders in;
        // IsInitialized keeps it from running twice.
        if (Fields is { Length: > 0 }
           && (Fields.FirstOrDefault() != null)
           && IsInitialized == false)
        {
            if (DefaultValues == null)
                DefaultValues = new Dictionary<string, object>();

            if (Record == null)
                Record = new Dictionary<string, object>();

            _genericEditFieldValidator = new GenericEditFieldValidator();

            foreach (var field in Fields.SelectMany(x => x))
            {
                // Existing values are kept; a missing key gets its default, or null when
                // DefaultValues has no entry for it.
                if (!Record.ContainsKey(field.Name))
                {
                    DefaultValues.TryGetValue(field.Name, out var defaultValue);
                    Record.Add(field.Name, defaultValue);
                }
            }

            // The EditContext wraps the filled record, so every field already has a key.
            editContext = new EditContext(Record);
            editContext.SetFieldCssClassProvider(new MyFieldCssClassProvider());

            IsInitialized = true;
            // The context is made after a render, so another render is requested for the form to
            // show it.
            StateHasChanged();
        }

        base.OnAfterRender(firstRender);
    }

    protected override void OnParametersSet()
    {
        // Later parameter updates leave the spinner alone, including while a save has it on.
        if (AreParametersSet)
            return;

        AreParametersSet = true;
        ShowSpinner = false;
        SpinnerText = string.Empty;
    }

    protected void HandleRefresh()
    {
        // forceLoad reloads the whole page at the current address instead of navigating inside the
        // app.
        NavigationManager.NavigateTo(NavigationManager.Uri, forceLoad: true);
    }

    protected async Task HandlePreviousCancelClicked(MouseEventArgs args)
    {
        await PreviousCancelClicked.InvokeAsync();
    }

    protected async Task HandleValidSubmit(EditContext context)
    {
        try
        {
            ShowSpinner = true;
            SpinnerText = "Saving...";

            var id = Guid.NewGuid().ToString();
            // A fresh _id is written on every attempt, before validation; the finally block takes
            // it out again, so an invalid or cancelled attempt leaves no _id in Record.
            Record["_id"] = id;

            Validate();
            if (IsFormValid)
            {
                var beforeSubmitEventArgs = new RecordBeforeSubmitEventArgs(id, true, Record);
                await RecordBeforeSubmit.InvokeAsync(beforeSubmitEventArgs);
                // A cancelled save acts like the Previous/Cancel button and leaves the record as
                // entered, without a reset.
                if (beforeSubmitEventArgs.Cancelled == true)
                {
                    await PreviousCancelClicked.InvokeAsync();

                    return;
                }

                await RecordSubmitted.InvokeAsync(new RecordSubmitEventArgs(id, true, Record));
                ResetFields();
                // A save that went through clears the message of an earlier failed one.
                Error = null;
                ShowReloadError = false;
            }
        }
        catch (CouldNotConnectException)
        {
            // The network failure is wrapped in a SimpleFriendlyException, so HandleExceptionAsync
            // shows that exception's own message.
            await HandleExceptionAsync(new SimpleFriendlyException("Could not save record due to a network or server problem.", "Please check your connection and try again after a few minutes"),
                            "Sorry, we couldn't submit the record because an error occurred!");
        }
        catch (Exception ex)
        {
            await HandleExceptionAsync(ex, "Sorry, we couldn't save the record because an error occurred! Please validate the input and try again!");
        }
        finally
        {
            ShowSpinner = false;
            SpinnerText = string.Empty;
            Record.Remove("_id");
        }
    }

    private void ResetFields()
    {
        var newRecord = new Dictionary<string, object>();

        // The new record only has keys for defined fields. For example, a kept field Name stays
        // "Ann", while a field Qty falls back to its default or to null.
        foreach (var field in Fields.SelectMany(x => x))
        {
            if (!field.KeepsValueOnReset)
            {
                if (DefaultValues == null)
                    DefaultValues = new Dictionary<string, object>();

                DefaultValues.TryGetValue(field.Name, out var defaultValue);

                newRecord[field.Name] = defaultValue;
            }
            else
            {
                newRecord[field.Name] = Record[field.Name];
            }
        }

        Record = newRecord;
    }

    protected Task UpdateModel(string fieldName, object value)
    {
        // Every change validates all fields, not just the one edited.
        Record[fieldName] = value;
        Validate();
        return Task.CompletedTask;
    }

    protected EditContext editContext = null;
    protected CustomValidator CustomValidator;
    private GenericEditFieldValidator _genericEditFieldValidator;

    private void Validate()
    {
        // Old messages are cleared first so fields that are now valid lose their error.
        CustomValidator.ClearErrors();

        var errors = new Dictionary<string, List<string>>();

        foreach (var field in Fields.SelectMany(x => x))
        {
            (bool isValid, string message) = _genericEditFieldValidator.IsValid(field, Record.GetSafeStringValue(field.Name));

            if (!isValid)
            {
                errors.Add(field.Name, new List<string>(){message});
            }
        }

        if (errors.Any())
        {
            CustomValidator.DisplayErrors(errors);
        }

       // IsFormValid is what HandleValidSubmit checks right after calling this.
       IsFormValid = !errors.Any();
    }

    private string GetValidationCssClass(string columnName)
    {
        // Depends on editContext, which stays null until the first-render setup has run.
        return editContext.FieldCssClass(editContext.Field(columnName));
    }

    protected bool ShowReloadError;

    private bool IsImage(string fieldName)
    {
        // Any substring match counts regardless of case, so "ProfilePhotoUrl" is treated as an
        // image.
        return fieldName.ContainsAny(StringComparison.InvariantCultureIgnoreCase, "Image", "Picture", "Photo");
    }

    private async Task HandleExceptionAsync(Exception ex, string error = "Sorry, we couldn't submit the record because an error occurred!")
    {
        // A friendly exception shows its own text, a connection failure only raises the reload
        // prompt, and anything else shows the caller's generic message.
        if (ex is SimpleFriendlyException)
        {
            Error = ex.Message;
        }
        else if (ex is CouldNotConnectException)
        {
            ShowReloadError = true;
        }
        else
        {
            Error = error;
            ShowReloadError = false;
        }

        // The exception is handed on only when a parent has bound a handler.
        if (OnException.HasDelegate)
        {
           await OnException.InvokeAsync(ex);
        }
    }
}
