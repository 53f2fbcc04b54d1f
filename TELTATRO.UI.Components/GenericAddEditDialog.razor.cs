using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using TELTATRO.UI.Components.Events;
using TELTATRO.UI.Core;
using TELTATRO.UI.Core.Model;

namespace TELTATRO.UI.Components;

/// <summary>
/// Modal add/edit form with an optional second modal that asks for confirmation before the record
/// is handed to OnConfirmed.
/// </summary>
public class GenericAddEditDialog : ComponentBase
{
    /// <summary>
    /// Header of the dialog box.
    /// </summary>
    [Parameter]
    public string Title { get; set; }

    /// <summary>
    /// Flag to show/hide dialog
    /// </summary>
    [Parameter]
    public bool Show { get; set; }

    /// <summary>
    /// Width of the dialog. Defaults to auto.
    /// </summary>
    [Parameter]
    public string Width { get; set; }

    /// <summary>
    /// Height of the dialog. Defaults to auto.
    /// </summary>
    [Parameter]
    public string Height { get; set; }

    /// <summary>
    /// Title text of the confirmation dialog.
    /// </summary>
    [Parameter]
    public string ConfirmationTitle { get; set; }

    /// <summary>
    /// Message that prompts the user to confirm that they want to process the request.
    /// </summary>
    [Parameter]
    public string ConfirmationMessage { get; set; }

    /// <summary>
    /// Fields to render on the form.
    /// </summary>
    [Parameter]
    public GenericEditFieldModel[][] AddEditFormFields { get; set; }

    ///<summary>
    ///Default values passed to the add/edit form.
    ///</summary>
    [Parameter]
    public IDictionary<string, object> DefaultValues { get; set; }

    /// <summary>
    /// An Allow Async delegate to be called with the saved record once the save is confirmed.
    /// </summary>
    [Parameter]
    public EventCallback<IDictionary<string, object>> OnConfirmed { get; set; }


    /// <summary>
    /// An Allow Async delegate to be called when the dialog's close button or the cancel button is clicked.
    /// </summary>
    [Parameter]
    public EventCallback OnCancelled { get; set; }

    /// <summary>
    /// An Allow Async delegate to be called when the form encountered an error during submit.
    /// </summary>
    [Parameter]
    public EventCallback<Exception> OnException { get; set; }

    /// <summary>
    /// An Allow Async delegate to be called when the form before the submit button is clicked.
    /// </summary>
    [Parameter]
    public EventCallback<RecordBeforeSubmitEventArgs> OnRecordBeforeSubmit { get; set; }

    protected SfDialog _genericAddEditDialog;

    /// <summary>
    /// Holds the submitted record between the form submit and the OK click, because Confirm may run
    /// in a later event.
    /// </summary>
    private IDictionary<string, object> _savedRecord;

    public bool IsConfirmationDialogVisible { get; set; }

    public bool IsShowLoader { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals because Blazor diffing matches frames by them, so keep
    /// each one constant at its call site.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfDialog>(0);
        builder.AddComponentParameter(1, "ID", "generic-add");
        builder.AddComponentParameter(2, "IsModal", true);
        builder.AddComponentParameter(3, "Width", Width);
        builder.AddComponentParameter(4, "Height", Height);
        builder.AddComponentParameter(5, "Visible", Show);
        // Keeps Show in step when the dialog changes its own visibility, so the next render does
        // not reopen it.
        builder.AddComponentParameter(6, "VisibleChanged",
            EventCallback.Factory.Create<bool>(this, value => Show = value));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
        {
            // While hidden, the form is left out of the tree, so each opening creates a new
            // GenericRecordForm instance.
            if (!Show)
                return;

            content.OpenElement(8, "div");
            content.AddAttribute(9, "class", "d-flex align-items-start py-2");
            content.OpenElement(10, "div");
            content.AddAttribute(11, "class", "flex-fill h5");
            content.AddContent(12, Title);
            content.CloseElement();
            content.OpenElement(14, "button");
            content.AddAttribute(15, "type", "button");
            content.AddAttribute(16, "class", "close");
            content.AddAttribute(17, "aria-label", "Close");
            // The header close button goes through CloseDialog, so OnCancelled fires just as it
            // does for the form's Cancel button.
            content.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            content.AddMarkupContent(19, "<span aria-hidden=\"true\">&times;</span>");
            content.CloseElement();
            content.CloseElement();

            content.OpenComponent<GenericRecordForm>(21);
            content.AddComponentParameter(22, "Fields", AddEditFormFields);
            content.AddComponentParameter(23, "RecordSubmitted",
                EventCallback.Factory.Create<RecordSubmitEventArgs>(this, RecordSaved));
            content.AddComponentParameter(24, "PreviousCancelClicked",
                EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            content.AddComponentParameter(25, "DefaultValues", DefaultValues);
            content.AddComponentParameter(26, "SubmitButtonText", "Save");
            content.AddComponentParameter(27, "PreviousCancelButtonText", "Cancel");
            content.AddComponentParameter(28, "OnException",
                EventCallback.Factory.Create<Exception>(this, HandleException));
            content.AddComponentParameter(29, "RecordBeforeSubmit",
                EventCallback.Factory.Create<RecordBeforeSubmitEventArgs>(this, HandleRecordBeforeSubmit));
            content.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(30, value => _genericAddEditDialog = (SfDialog)value);
        builder.CloseComponent();

        builder.OpenComponent<SfDialog>(32);
        builder.AddComponentParameter(33, "ID", "confirmation-dialog");
        builder.AddComponentParameter(34, "Visible", IsConfirmationDialogVisible);
        // Closed by its own close icon, it is closed here too, so the next submit opens it again.
        builder.AddComponentParameter(61, "VisibleChanged",
            EventCallback.Factory.Create<bool>(this, value => IsConfirmationDialogVisible = value));
        builder.AddComponentParameter(35, "ShowCloseIcon", true);
        // The confirmation dialog reuses the form dialog's width, including the "auto" fallback.
        builder.AddComponentParameter(36, "Width", Width);
        builder.AddComponentParameter(37, "IsModal", true);
        builder.AddAttribute(38, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<DialogTemplates>(39);
            content.AddAttribute(40, "Header", (RenderFragment)(header =>
            {
                header.AddContent(41, ConfirmationTitle);
            }));
            content.AddAttribute(42, "Content", (RenderFragment)(body =>
            {
                body.OpenComponent<SfSpinner>(43);
                body.AddComponentParameter(44, "Type", SpinnerType.Bootstrap);
                body.AddComponentParameter(45, "Label", "Processing...");
                // The spinner is visible only while Confirm is awaiting OnConfirmed.
                body.AddComponentParameter(46, "Visible", IsShowLoader);
                body.AddComponentParameter(47, "VisibleChanged",
                    EventCallback.Factory.Create<bool>(this, value => IsShowLoader = value));
                body.CloseComponent();
                body.AddContent(49, ConfirmationMessage);
            }));
            content.CloseComponent();

            content.OpenComponent<DialogButtons>(51);
            content.AddAttribute(52, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(53);
                buttons.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                buttons.AddComponentParameter(55, "Content", "OK");
                buttons.AddComponentParameter(56, "IsPrimary", true);
                buttons.CloseComponent();

                buttons.OpenComponent<DialogButton>(58);
                buttons.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelConfirmation));
                buttons.AddComponentParameter(60, "Content", "Cancel");
                buttons.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Width falls back to "auto" only when null or empty, while Height also falls back when it is
    /// whitespace.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (string.IsNullOrEmpty(Width))
        {
            Width = "auto";
        }

        if (string.IsNullOrWhiteSpace(Height))
        {
            Height = "auto";
        }
    }

    /// <summary>
    /// Show is set to false before the callback, so the dialog closes even when no OnCancelled
    /// handler is set.
    /// </summary>
    protected async Task CloseDialog()
    {
        Show = false;

        if (OnCancelled.HasDelegate)
            await OnCancelled.InvokeAsync();
    }

    /// <summary>
    /// The record is stored first because Confirm reads it. A null or empty ConfirmationMessage
    /// skips the confirmation step.
    /// </summary>
    protected async Task RecordSaved(RecordSubmitEventArgs eventArgs)
    {
        _savedRecord = eventArgs.Data;

        if (string.IsNullOrEmpty(ConfirmationMessage))
        {
            await Confirm();
        }
        else
        {
            IsConfirmationDialogVisible = true;
        }
    }

    /// <summary>
    /// OnConfirmed is required, but its absence is only detected here, when a save is confirmed.
    /// While the host callback runs, another OK does nothing, so a record is handed on once.
    /// </summary>
    private async Task Confirm()
    {
        if (IsShowLoader)
            return;

        IsShowLoader = true;

        if (!OnConfirmed.HasDelegate)
            throw new ArgumentNullException(
                "Event OnConfirmed was not set, but is required.");

        // The add/edit dialog itself stays open after confirming; only the host can close it by
        // changing Show.
        await OnConfirmed.InvokeAsync(_savedRecord);

        // The loader and the confirmation dialog are cleared only after the host callback has
        // completed.
        IsShowLoader = false;

        IsConfirmationDialogVisible = false;
    }

    /// <summary>
    /// Only the confirmation dialog closes. The form keeps its values, and the stored record stays
    /// until the next submit replaces it.
    /// </summary>
    private void CancelConfirmation()
    {
        IsConfirmationDialogVisible = false;
    }

    /// <summary>
    /// Without a host handler, errors raised by the form are dropped.
    /// </summary>
    private async Task HandleException(Exception ex)
    {
        if (OnException.HasDelegate)
            await OnException.InvokeAsync(ex);
    }

    /// <summary>
    /// The host sees the same event arguments object the form raised.
    /// </summary>
    private async Task HandleRecordBeforeSubmit(RecordBeforeSubmitEventArgs arg)
    {
        if (OnRecordBeforeSubmit.HasDelegate)
            await OnRecordBeforeSubmit.InvokeAsync(arg);
    }
}
