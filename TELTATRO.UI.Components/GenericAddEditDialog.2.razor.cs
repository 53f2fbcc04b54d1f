/*
 * Wraps a GenericRecordForm in a modal Syncfusion dialog and, when a confirmation message is set,
 * asks for confirmation in a second dialog before handing the submitted data to OnConfirmed. The
 * flow starts when the form's submit reaches RecordSaved, which stores the data in _savedRecord.
 * With an empty ConfirmationMessage, RecordSaved calls Confirm directly. Otherwise it shows the
 * confirmation dialog, whose OK runs Confirm and whose Cancel only hides that dialog. IsShowLoader
 * is shared by the spinner and by Confirm's guard against repeated OK clicks. Exceptions and
 * before-submit events from the form are passed up to the parent's callbacks when those callbacks
 * are set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TELTATRO.UI.Components.Events;
using TELTATRO.UI.Core.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;

namespace TELTATRO.UI.Components;

public class GenericAddEditDialog : ComponentBase
{
    [Parameter] public string Title { get; set; }

    [Parameter] public bool Show { get; set; }

    [Parameter] public string Width { get; set; }

    [Parameter] public string Height { get; set; }

    [Parameter] public string ConfirmationTitle { get; set; }

    [Parameter] public string ConfirmationMessage { get; set; }

    [Parameter] public GenericEditFieldModel[][] AddEditFormFields { get; set; }

    [Parameter] public IDictionary<string, object> DefaultValues { get; set; }

    [Parameter] public EventCallback<IDictionary<string, object>> OnConfirmed { get; set; }

    [Parameter] public EventCallback OnCancelled { get; set; }
    [Parameter] public EventCallback<Exception> OnException { get; set; }
    [Parameter] public EventCallback<RecordBeforeSubmitEventArgs> OnRecordBeforeSubmit { get; set; }

    protected SfDialog _genericAddEditDialog;
    private IDictionary<string, object> _savedRecord;
    public bool IsConfirmationDialogVisible { get; set; }
    public bool IsShowLoader { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // First of two sibling dialogs: this one holds the header and the record form.
        __builder.OpenComponent<SfDialog>(0);
        __builder.AddAttribute(1, "ID", "generic-add");
        __builder.AddAttribute(2, "IsModal", true);
        __builder.AddAttribute(3, "Width", Width);
        __builder.AddAttribute(4, "Height", Height);
        __builder.AddAttribute(5, "Visible", Show);
        // When SfDialog changes its own visibility, Show is updated so the next render of this
        // component agrees with it.
        __builder.AddAttribute(6, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => Show = value));
        __builder.AddAttribute(7, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            // The form is built only while Show is true. Closing the dialog therefore discards the
            // form and its entered values, and reopening creates a fresh form from DefaultValues.
            if (Show)
            {
                dialogBuilder.OpenElement(8, "div");
                dialogBuilder.AddAttribute(9, "class", "d-flex align-items-start py-2");
                dialogBuilder.OpenElement(10, "div");
                dialogBuilder.AddAttribute(11, "class", "flex-fill h5");
                dialogBuilder.AddContent(12, Title);
                dialogBuilder.CloseElement();
                dialogBuilder.OpenElement(13, "button");
                dialogBuilder.AddAttribute(14, "type", "button");
                dialogBuilder.AddAttribute(15, "class", "close");
                dialogBuilder.AddAttribute(16, "aria-label", "Close");
                // The close icon and the form's Cancel button both lead to CloseDialog, so either
                // one notifies OnCancelled.
                dialogBuilder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                dialogBuilder.AddMarkupContent(18, "<span aria-hidden=\"true\">&times;</span>");
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();

                dialogBuilder.OpenComponent<GenericRecordForm>(19);
                dialogBuilder.AddAttribute(20, "Fields", AddEditFormFields);
                // A successful form submit enters the confirm flow through RecordSaved.
                dialogBuilder.AddAttribute(21, "RecordSubmitted", EventCallback.Factory.Create<RecordSubmitEventArgs>(this, RecordSaved));
                dialogBuilder.AddAttribute(22, "PreviousCancelClicked", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                dialogBuilder.AddAttribute(23, "DefaultValues", DefaultValues);
                dialogBuilder.AddAttribute(24, "SubmitButtonText", "Save");
                dialogBuilder.AddAttribute(25, "PreviousCancelButtonText", "Cancel");
                dialogBuilder.AddAttribute(26, "OnException", EventCallback.Factory.Create<Exception>(this, HandleException));
                dialogBuilder.AddAttribute(27, "RecordBeforeSubmit", EventCallback.Factory.Create<RecordBeforeSubmitEventArgs>(this, HandleRecordBeforeSubmit));
                dialogBuilder.CloseComponent();
            }
        }));
        // _genericAddEditDialog stays null until this dialog has rendered once.
        __builder.AddComponentReferenceCapture(28, value => _genericAddEditDialog = (SfDialog)value);
        __builder.CloseComponent();

        // Second dialog: shown by RecordSaved when a confirmation message exists, and hidden by
        // Confirm or CancelConfirmation.
        __builder.OpenComponent<SfDialog>(29);
        __builder.AddAttribute(30, "ID", "confirmation-dialog");
        __builder.AddAttribute(31, "Visible", IsConfirmationDialogVisible);
        // Closed by its own close icon, it is closed here too, so the next submit opens it again.
        __builder.AddAttribute(55, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => IsConfirmationDialogVisible = value));
        __builder.AddAttribute(32, "ShowCloseIcon", true);
        __builder.AddAttribute(33, "Width", Width);
        __builder.AddAttribute(34, "IsModal", true);
        __builder.AddAttribute(35, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.OpenComponent<DialogTemplates>(36);
            dialogBuilder.AddAttribute(37, "Header", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.AddContent(38, ConfirmationTitle);
            }));
            dialogBuilder.AddAttribute(39, "Content", (RenderFragment)(contentBuilder =>
            {
                // The spinner is bound to IsShowLoader, so it shows "Processing..." while Confirm
                // awaits the OnConfirmed handler.
                contentBuilder.OpenComponent<SfSpinner>(40);
                contentBuilder.AddAttribute(41, "Type", SpinnerType.HighContrast);
                contentBuilder.AddAttribute(42, "Label", "Processing...");
                contentBuilder.AddAttribute(43, "Visible", IsShowLoader);
                contentBuilder.AddAttribute(44, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => IsShowLoader = value));
                contentBuilder.CloseComponent();
                contentBuilder.AddContent(45, ConfirmationMessage);
            }));
            dialogBuilder.CloseComponent();

            dialogBuilder.OpenComponent<DialogButtons>(46);
            dialogBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(buttonsBuilder =>
            {
                buttonsBuilder.OpenComponent<DialogButton>(48);
                buttonsBuilder.AddAttribute(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                buttonsBuilder.AddAttribute(50, "Content", "OK");
                buttonsBuilder.AddAttribute(51, "IsPrimary", true);
                buttonsBuilder.CloseComponent();

                buttonsBuilder.OpenComponent<DialogButton>(52);
                // Cancel hides only the confirmation dialog; the form dialog stays open and
                // _savedRecord is kept until the next submit replaces it.
                buttonsBuilder.AddAttribute(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelConfirmation));
                buttonsBuilder.AddAttribute(54, "Content", "Cancel");
                buttonsBuilder.CloseComponent();
            }));
            dialogBuilder.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        // Width falls back to "auto" only when null or empty, while Height also falls back for
        // whitespace. For example, Width "  " is passed on unchanged but Height "  " becomes
        // "auto".
        if (string.IsNullOrEmpty(Width))
        {
            Width = "auto";
        }

        if (string.IsNullOrWhiteSpace(Height))
        {
            Height = "auto";
        }
    }

    protected async Task CloseDialog()
    {
        // Hides the dialog on this component's next render; the parent learns of the close only
        // through OnCancelled.
        Show = false;

        if (OnCancelled.HasDelegate) await OnCancelled.InvokeAsync();
    }

    protected async Task RecordSaved(RecordSubmitEventArgs eventArgs)
    {
        // The data is stored first, because Confirm reads _savedRecord, whether it is called here
        // or later from the OK button.
        _savedRecord = eventArgs.Data;

        // With no confirmation text there is nothing to ask, so the record goes straight to
        // OnConfirmed and the confirmation dialog never appears.
        if (string.IsNullOrEmpty(ConfirmationMessage))
        {
            await Confirm();
        }
        else
        {
            IsConfirmationDialogVisible = true;
        }
    }

    private async Task Confirm()
    {
        // While the OnConfirmed handler is awaited, another OK does nothing.
        if (IsShowLoader) return;
        IsShowLoader = true;
        // OnConfirmed is required; when no handler is bound, pressing OK (or submitting without a
        // confirmation message) throws.
        if (!OnConfirmed.HasDelegate)
            throw new ArgumentNullException("Event OnConfirmed was not set, but is required.");

        await OnConfirmed.InvokeAsync(_savedRecord);
        IsShowLoader = false;
        // After the handler returns, only the confirmation dialog is closed; Show is not changed
        // here.
        IsConfirmationDialogVisible = false;
    }
    
    private void CancelConfirmation()
    {
        IsConfirmationDialogVisible = false;
    }

    /// <summary>
    /// Without an OnException handler, the form's exception is dropped at this point.
    /// </summary>
    private async Task HandleException(Exception ex)
    {
        if (OnException.HasDelegate) await OnException.InvokeAsync(ex);
    }

    private async Task HandleRecordBeforeSubmit(RecordBeforeSubmitEventArgs arg)
    {
        // The same args object reaches the parent, so changes the parent makes to it are seen by
        // the form after this await.
        if (OnRecordBeforeSubmit.HasDelegate)
            await OnRecordBeforeSubmit.InvokeAsync(arg);
    }
}
