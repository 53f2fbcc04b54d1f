/*
 * Renders an editable form for one dictionary-backed record whose fields come from a jagged array
 * of field models, one inner array per column, and raises callbacks so the parent can save it.
 * After the first render that has fields, OnAfterRender fills Record with each missing field's
 * default, wraps it in an EditContext and re-renders; only then does BuildRenderTree start drawing
 * inputs. Every input change goes through UpdateModel, which writes Record and revalidates all
 * fields through CustomValidator. Submitting adds a fresh "_id", validates, raises
 * RecordBeforeSubmit (which may cancel) and RecordSubmitted, then resets the fields. Failures go
 * through HandleExceptionAsync into the Error and ShowReloadError banners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.UI.Components.Events;
using TELTATRO.UI.Components.InputComponents;
using TELTATRO.UI.Components.Validators;
using TELTATRO.UI.Components.Extensions;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TELTATRO.UI.Components;

public class GenericRecordForm : ComponentBase
{
   /// <summary>
   /// Stays null until OnAfterRender builds it around Record. While it is null, BuildRenderTree
   /// skips the whole EditForm, so no GetValidationCssClass call can run against a null context.
   /// </summary>
   protected EditContext editContext;
   /// <summary>
   /// The GUID is written as 32 characters without dashes and appended to every generated element
   /// id, so two forms on one page get distinct "row_" and "data_" ids for the same field.
   /// </summary>
   public string ComponentID;

   /// <summary>
   /// Assigned by the reference capture inside the EditForm child content, so it is only set once
   /// the form has rendered. Validate reads it on every call.
   /// </summary>
   protected CustomValidator CustomValidator;

   /// <summary>
   /// When true, the render shows the "Could not connect" banner with a refresh link.
   /// HandleExceptionAsync sets it for a CouldNotConnectException, and a successful submit clears
   /// it.
   /// </summary>
   protected bool ShowReloadError;

   private GenericEditFieldValidator _genericEditFieldValidator;

   [Inject] public NavigationManager NavigationManager { get; set; }

   /// <summary>
   /// The outer index is a layout column (rendered as "form-column_N") and the inner array lists
   /// that column's fields top to bottom. Initialization, validation and reset all flatten it with
   /// SelectMany, so column placement matters only to rendering.
   /// </summary>
   [Parameter] public GenericEditFieldModel[][] Fields { get; set; }

   /// <summary>
   /// Maps each field's Name to its current value. OnAfterRender adds one key per field, and
   /// ResetFields replaces the whole dictionary after a successful submit.
   /// </summary>
   [Parameter] public IDictionary<string, object> Record { get; set; } = new Dictionary<string, object>();

   /// <summary>
   /// A field that has no entry here starts out null, both on initialization and after a reset.
   /// </summary>
   [Parameter] public IDictionary<string, object> DefaultValues { get; set; }

   /// <summary>
   /// The handler receives the same Record instance being submitted and can set Cancelled to stop
   /// the save.
   /// </summary>
   [Parameter] public EventCallback<RecordBeforeSubmitEventArgs> RecordBeforeSubmit { get; set; }

   [Parameter] public EventCallback<RecordSubmitEventArgs> RecordSubmitted { get; set; }

   [Parameter] public EventCallback<MouseEventArgs> PreviousCancelClicked { get; set; }

   [Parameter] public EventCallback<Exception> OnException { get; set; }

   [Parameter] public string SubmitButtonText { get; set; }

   [Parameter] public string PreviousCancelButtonText { get; set; }

   /// <summary>
   /// A non-empty value is shown as a red banner above the form.
   /// </summary>
   protected string Error { get; set; }

   /// <summary>
   /// Starts true so the spinner shows until the first OnParametersSet turns it off.
   /// </summary>
   protected bool ShowSpinner = true;

   protected string SpinnerText = "";

   /// <summary>
   /// Written only by Validate. When it is false, the submit button gets the "disabled" class and
   /// HandleValidSubmit stops before raising any event.
   /// </summary>
   protected bool IsFormValid = true;

   /// <summary>
   /// True when Record holds exactly one key, for example a form with a single field. Several
   /// layout classes switch to an inline flex layout, and the cancel button is hidden in that case.
   /// </summary>
   protected bool IsOneRecord => Record.Count == 1;

   protected bool AreParametersSet = false;

   /// <summary>
   /// Guards OnAfterRender, so the Record fill and EditContext creation happen once per component
   /// instance.
   /// </summary>
   private bool IsInitialized { get; set; }

   protected override void OnInitialized()
   {
      IsInitialized = false;

      // For example, a Guid "0f8f…-…" becomes a 32-character hex string that is safe to use inside
      // HTML ids.
      ComponentID = Guid.NewGuid().ToString().Replace("-", "");
      // A parent may pass null explicitly, which would replace the property initializer. These two
      // lines keep both dictionaries non-null for later lookups.
      DefaultValues ??= new Dictionary<string, object>();
      Record ??= new Dictionary<string, object>();
      _genericEditFieldValidator = new GenericEditFieldValidator();
   }

   protected override void OnAfterRender(bool firstRender)
   {
      // Waits for a render in which Fields has at least one column and the first column is not
      // null, so fields supplied late by the parent still get initialized.
      if (Fields != null && Fields.Length != 0 && Fields.FirstOrDefault() != null && !IsInitialized)
      {
         DefaultValues ??= new Dictionary<string, object>();
         Record ??= new Dictionary<string, object>();
         _genericEditFieldValidator = new GenericEditFieldValidator();

         // Existing keys keep their values, so a Record passed in by the parent is not overwritten
         // by defaults. If a name appears twice, only the first occurrence adds a key.
         foreach (var field in Fields.SelectMany(x => x))
         {
            if (!Record.ContainsKey(field.Name))
            {
               // When no default exists, TryGetValue leaves defaultValue null, so the field starts
               // empty.
               DefaultValues.TryGetValue(field.Name, out object defaultValue);
               Record.Add(field.Name, defaultValue);
            }
         }

         // The EditContext wraps the dictionary object itself, and field identifiers for the CSS
         // classes are created against this model.
         editContext = new EditContext(Record);
         editContext.SetFieldCssClassProvider(new MyFieldCssClassProvider());

         // Must be set before StateHasChanged. That call triggers another render and another
         // OnAfterRender, and without the flag the block would run again on every pass.
         IsInitialized = true;
         // The render that just finished had a null editContext and drew no form. This extra
         // render is what makes the inputs appear.
         StateHasChanged();
      }

      base.OnAfterRender(firstRender);
   }

   protected override void OnParametersSet()
   {
      // Only the first parameter set hides the spinner. Later parent re-renders leave ShowSpinner
      // alone, so they do not hide the spinner during a save in progress.
      if (AreParametersSet == false)
      {
         AreParametersSet = true;
         ShowSpinner = false;
         SpinnerText = string.Empty;
      }
   }

   protected void HandleRefresh()
   {
      // forceLoad true reloads the current URI from the server, discarding this component's state.
      // This is the recovery offered by the connection-error banner.
      NavigationManager.NavigateTo(NavigationManager.Uri, true);
   }

   protected async Task HandlePreviousCancelClicked(MouseEventArgs args)
   {
      // The event arguments are not passed on; the parent's callback is invoked without the mouse
      // data.
      await PreviousCancelClicked.InvokeAsync();
   }

   // This method gets called when the form is submitted.
   protected async Task HandleValidSubmit(EditContext context)
   {
      try
      {
         // The spinner text is set here and cleared in the finally block, whichever way the method
         // exits.
         ShowSpinner = true;
         SpinnerText = "Saving...";

         // A new id is generated on every attempt, and the same value is passed to both events so
         // the parent can correlate them.
         string id = Guid.NewGuid().ToString();
         Record["_id"] = id;

         // The form is wired to OnSubmit, not OnValidSubmit, so this call is the only validation
         // applied before the events fire.
         Validate();

         if (IsFormValid == false)
         {
            return;
         }

         // Invokes event before submit record to services and database.
         RecordBeforeSubmitEventArgs beforeSubmitEventArgs = new(id, true, Record);
         await RecordBeforeSubmit.InvokeAsync(beforeSubmitEventArgs);

         // On cancel, the parent's previous/cancel handler runs instead of RecordSubmitted, and
         // the fields are not reset.
         if (beforeSubmitEventArgs.Cancelled)
         {
            await PreviousCancelClicked.InvokeAsync();
            return;
         }

         // Invokes event after submit record to services and database.
         await RecordSubmitted.InvokeAsync(new RecordSubmitEventArgs(id, true, Record));

         // Reset runs only after RecordSubmitted has completed, so the handler still sees the
         // submitted values in Record.
         ResetFields();

         // A save that went through clears the message of an earlier failed one.
         Error = null;
         ShowReloadError = false;
      }
      catch (Core.Exceptions.CouldNotConnectException)
      {
         // The connection failure is passed on as a SimpleFriendlyException. HandleExceptionAsync
         // therefore takes its first branch and sets Error from that exception's Message.
         await HandleExceptionAsync(new Common.ErrorHandling.Exceptions.SimpleFriendlyException(
            "Could not save record due to a network or server problem.",
            "Please check your connection and try again after a few minutes"));

         return;
      }
      catch (Exception ex)
      {
         // Any other exception, including one thrown by a parent's event handler, ends up here and
         // shows this fixed message through HandleExceptionAsync's last branch.
         await HandleExceptionAsync(ex,
            "Sorry, we couldn't save the record because an error occurred! Please validate the input and try again!");

         return;
      }
      finally
      {
         // This also runs on the invalid and cancelled returns, so the spinner never stays on,
         // and the attempt's "_id" never stays behind as an extra key of Record.
         ShowSpinner = false;
         SpinnerText = string.Empty;
         Record.Remove("_id");
      }
   }

   // Sets all form fields to its own default values.
   private void ResetFields()
   {
      // Resets default values of fields that cannot be kept after a submit.
      Dictionary<string, object> newRecord = new();
      // Duplicate field names collapse to a single key in newRecord, and the last occurrence
      // decides that key's value.
      foreach (var field in Fields.SelectMany(x => x))
      {
         // Gets default value of field.
         if (field.KeepsValueOnReset == false)
         {
            DefaultValues ??= new Dictionary<string, object>();
            DefaultValues.TryGetValue(field.Name, out object defaultValue);
            newRecord[field.Name] = defaultValue;
         }
         // Keeps the same value of the field.
         else
         {
            // Reads from the current Record, which holds every field name after initialization.
            // For example, a field with KeepsValueOnReset true and value "Oslo" keeps "Oslo" in
            // the new record.
            newRecord[field.Name] = Record[field.Name];
         }
      }

      // Replaces the dictionary instead of clearing it, so fields with no default become null
      // rather than being removed.
      Record = newRecord;
   }

   // Updates the field model and runs the validation actions.
   protected Task UpdateModel(string fieldName, object value)
   {
      // Each input's change callback calls this method with its own field name. After writing the
      // value, the whole form is revalidated, not just the field that changed.
      Record[fieldName] = value;

      Validate();

      // Returns a completed task so the method can serve directly as an EventCallback target.
      return Task.CompletedTask;
   }

   private void Validate()
   {
      // Clearing first removes errors for fields that have since become valid.
      CustomValidator.ClearErrors();

      // Creates errors.
      Dictionary<string, List<string>> errors = new();
      // The validator receives the field model and the record value converted to a string by
      // GetSafeStringValue. Each invalid field contributes exactly one message.
      foreach (var field in Fields.SelectMany(x => x))
      {
         // Gets the validation response.
         (bool valid, string message) =
            _genericEditFieldValidator.IsValid(field, Record.GetSafeStringValue(field.Name));

         // Adds the error of the field.
         if (valid == false)
         {
            // For example, with two fields where only "Email" fails, errors holds one entry keyed
            // "Email", and IsFormValid becomes false.
            errors.Add(field.Name, new List<string>() { message });
         }
      }

      // Displays all errors.
      if (errors.Any())
      {
         CustomValidator.DisplayErrors(errors);
      }

      // Sets whether the form is valid.
      IsFormValid = !errors.Any();
   }

   private string GetValidationCssClass(string columnName)
   {
      // The class comes from the MyFieldCssClassProvider set in OnAfterRender, evaluated for this
      // field name against the EditContext's model.
      return editContext.FieldCssClass(editContext.Field(columnName));
   }

   private bool IsImage(string fieldName)
   {
      // The match is a case-insensitive substring test on the field name. For example,
      // "ProfilePhotoUrl" matches, so the field renders as an ImageControl unless an earlier
      // branch, such as date or foreign key, claims it first.
      return fieldName.ContainsAny(StringComparison.InvariantCultureIgnoreCase, "Image", "Picture", "Photo");
   }

   private async Task HandleExceptionAsync(Exception ex,
      string error =
         "Sorry, we couldn't submit the record because an error occurred!")
   {
      // A friendly exception shows its own message. A connection failure only sets the reload
      // banner. Anything else shows the caller's fallback text and hides the reload banner.
      if (ex is Common.ErrorHandling.Exceptions.SimpleFriendlyException)
      {
         Error = ex.Message;
      }
      else if (ex is Core.Exceptions.CouldNotConnectException)
      {
         ShowReloadError = true;
      }
      else
      {
         Error = error;
         ShowReloadError = false;
      }

      // The parent is notified only when it bound a handler. The banners above are set either way.
      if (OnException.HasDelegate)
      {
         await OnException.InvokeAsync(ex);
      }
   }
   
   /// <summary>
   /// Sequence numbers are fixed per source position, not per loop iteration, because Blazor uses
   /// them to diff successive renders. Renumbering or reusing one would change how updates are
   /// matched.
   /// </summary>
   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
      __builder.OpenElement(0, "div");
      __builder.AddAttribute(1, "class", "container-fluid b3-form-container p-2");
      __builder.AddAttribute(2, "data-test-id", "add-one");
      __builder.OpenComponent<Spinner>(3);
      __builder.AddComponentParameter(4, "Show", ShowSpinner);
      __builder.AddComponentParameter(5, "Text", SpinnerText);
      __builder.CloseComponent();
      // The reload banner and the Error banner are independent, so both can show at once.
      if (ShowReloadError)
      {
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", "px-0 m-2 row error text-danger");
        __builder.AddContent(8, " Could not connect to the server.  Please ");
        __builder.OpenElement(9, "a");
        __builder.AddAttribute(10, "class", "px-1");
        __builder.AddAttribute(11, "href", "#");
        // The anchor's href "#" is paired with HandleRefresh, which performs a full reload of the
        // current page.
        __builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleRefresh));
        __builder.AddContent(13, "refresh");
        __builder.CloseElement();
        __builder.AddContent(14, " to try again");
        __builder.CloseElement();
      }
      if (!string.IsNullOrEmpty(Error))
      {
        __builder.OpenElement(15, "div");
        __builder.AddAttribute(16, "class", "px-0 m-2 row error text-danger");
        __builder.AddContent(17, Error);
        __builder.CloseElement();
      }
      // Nothing below renders until OnAfterRender has created editContext, which is why the first
      // render shows only the spinner and any banners.
      if (Record != null && Record.Any() && editContext != null)
      {
        __builder.OpenComponent<EditForm>(18);
        __builder.AddComponentParameter(19, "EditContext", editContext);
        __builder.AddComponentParameter(20, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        // Passed to EditForm alongside its parameters, so the form markup carries novalidate and
        // browser-side validation stays out of the way of Validate.
        __builder.AddComponentParameter(21, "novalidate", true);
        __builder.AddAttribute(22, "ChildContent", (RenderFragment<EditContext>) (context => (__builder2) =>
    {
      __builder2.OpenComponent<CustomValidator>(23);
      // Every render reassigns CustomValidator to the live validator instance used by Validate.
      __builder2.AddComponentReferenceCapture(24, __value => {
        CustomValidator = (CustomValidator)__value;
      }
);
      __builder2.CloseComponent();
      __builder2.AddMarkupContent(25, "\r\n            ");
      __builder2.OpenElement(26, "div");
      // These two wrappers switch to a flex layout only for a single-field form, letting the
      // label, input and button sit on one line.
      __builder2.AddAttribute(27, "class", "px-0 " + (IsOneRecord ? "d-flex" : ""));
      __builder2.OpenElement(28, "div");
      __builder2.AddAttribute(29, "class", "px-0 " + (IsOneRecord ? "flex-column flex-fill" : ""));
      __builder2.OpenElement(30, "div");
      __builder2.AddAttribute(31, "class", "row");
      for (int index = 0; index < Fields?.Length; ++index)
      {
        __builder2.OpenElement(32, "div");
        __builder2.AddAttribute(33, "class", "col-md");
        __builder2.AddAttribute(34, "style", "min-width: 300px");
        __builder2.AddAttribute(35, "id", "form-column_" + index);
        // A null column still renders its empty "col-md" div, so later columns keep their
        // positions.
        if (Fields[index] != null)
        {
          for (int i = 0; i < Fields[index].Length; ++i)
          {
            // editField is declared inside the loop body, so each ValueChanged lambda below
            // captures its own field and updates that field's key.
            GenericEditFieldModel editField = Fields[index][i];
            string displayDelimiter = "";
            // Only read-only fields get ": " after the label, since they show plain text instead
            // of an input.
            if (editField.FieldDefinition is ReadOnlyTextFieldDefinition)
              displayDelimiter = ": ";
            if (editField.FieldDefinition is HiddenTextFieldDefinition)
            {
              // Hidden fields are not drawn.
            }
            else
            {
              // Boolean fields skip the label wrapper; BoolField receives the display name as its
              // own Text.
              if (editField.Type.IsBoolean())
              {
                __builder2.OpenComponent<BoolField>(36);
                __builder2.AddComponentParameter(37, "Value", Record[editField.Name]);
                __builder2.AddComponentParameter(38, "Text", editField.DisplayName);
                __builder2.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<bool?>(this, newValue => UpdateModel(editField.Name, newValue)));
                __builder2.CloseComponent();
              }
              else
              {
                // This wrapper opens for every non-boolean, non-hidden field and closes after the
                // branch chain. A field that matches no branch renders only its label.
                __builder2.OpenElement(40, "div");
                __builder2.AddAttribute(41, "class", "form-row " + (IsOneRecord ? "input-group" : "form-group"));
                __builder2.AddAttribute(42, "id", "row_" + editField.SimplifiedName + "-" + ComponentID);
                __builder2.OpenElement(43, "label");
                __builder2.AddAttribute(44, "class", "e-control " + (IsOneRecord ? "mt-2 mr-2" : ""));
                __builder2.AddAttribute(45, "for", "data_" + editField.SimplifiedName + "-" + ComponentID);
                __builder2.AddContent(46, editField.DisplayName + displayDelimiter);
                __builder2.CloseElement();
                // The branch order decides the control: date types first, then foreign keys, then
                // names that look like images, then number definitions, text definitions and
                // read-only text.
                if (editField.Type.IsDateTime() || editField.Type.IsLocalDate())
                {
                  __builder2.OpenComponent<DateField>(47);
                  __builder2.AddComponentParameter(48, "ID", "data_" + editField.SimplifiedName + "-" + ComponentID);
                  __builder2.AddComponentParameter(49, "Value", Record[editField.Name]);
                  __builder2.AddComponentParameter(50, "IsRequired", editField.IsRequired);
                  __builder2.AddComponentParameter(51, "ValidationCssClasses", GetValidationCssClass(editField.Name));
                  __builder2.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, newValue => UpdateModel(editField.Name, newValue)));
                  // Errors raised inside the input are routed through HandleExceptionAsync with
                  // the same fallback message used for submit failures.
                  __builder2.AddComponentParameter(53, "OnException", EventCallback.Factory.Create<Exception>(this, ex => HandleExceptionAsync(ex, "Sorry, we couldn't submit the record because an error occurred!")));
                  __builder2.CloseComponent();
                  __builder2.AddMarkupContent(54, "\r\n                                                ");
                  __builder2.OpenComponent<FieldValidationMessage>(55);
                  __builder2.AddComponentParameter(56, "For", editField.Name);
                  __builder2.CloseComponent();
                }
                else if (editField.IsForeignKey && editField.FieldDefinition is ForeignKeyFieldDefinition foreignKeyDefinition)
                {
                  __builder2.OpenComponent<DropDown>(57);
                  __builder2.AddComponentParameter(58, "ID", "data_" + editField.SimplifiedName + "-" + ComponentID);
                  __builder2.AddComponentParameter(59, "Value", Record[editField.Name]);
                  __builder2.AddComponentParameter(60, "Items", foreignKeyDefinition.Items);
                  __builder2.AddComponentParameter(61, "IsRequired", editField.IsRequired);
                  __builder2.AddComponentParameter(62, "ValidationCssClasses", GetValidationCssClass(editField.Name));
                  // The record stores the selected item's FriendlyID, not the item itself, so
                  // Validate and the submit events see that id.
                  __builder2.AddComponentParameter(63, "SelectedItemChanged", EventCallback.Factory.Create<SelectListItem>(this, newItem => UpdateModel(editField.Name, newItem.FriendlyID)));
                  __builder2.AddComponentParameter(64, "OnException", EventCallback.Factory.Create<Exception>(this, ex => HandleExceptionAsync(ex, "Sorry, we couldn't submit the record because an error occurred!")));
                  __builder2.CloseComponent();
                  __builder2.AddMarkupContent(65, "\r\n                                                ");
                  __builder2.OpenComponent<FieldValidationMessage>(66);
                  __builder2.AddComponentParameter(67, "For", editField.Name);
                  __builder2.CloseComponent();
                }
                else if (IsImage(editField.Name))
                {
                  __builder2.OpenComponent<ImageControl>(68);
                  __builder2.AddComponentParameter(69, "ID", "data_" + editField.SimplifiedName + "-" + ComponentID);
                  __builder2.AddComponentParameter(70, "Value", Record[editField.Name]);
                  __builder2.AddComponentParameter(71, "IsRequired", editField.IsRequired);
                  __builder2.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => UpdateModel(editField.Name, newValue)));
                  __builder2.CloseComponent();
                  __builder2.AddMarkupContent(73, "\r\n                                                ");
                  __builder2.OpenComponent<FieldValidationMessage>(74);
                  __builder2.AddComponentParameter(75, "For", editField.Name);
                  __builder2.CloseComponent();
                }
                else if (editField.FieldDefinition is NumberFieldDefinition numberDefinition)
                {
                  __builder2.OpenComponent<NumberField>(76);
                  __builder2.AddComponentParameter(77, "ID", "data_" + editField.SimplifiedName + "-" + ComponentID);
                  // Min, Max and Step come from the number definition and are passed to the input
                  // unchanged.
                  __builder2.AddComponentParameter(78, "HtmlInputType", numberDefinition.InputType);
                  __builder2.AddComponentParameter(79, "Value", Record[editField.Name]);
                  __builder2.AddComponentParameter(80, "Min", numberDefinition.MinValue);
                  __builder2.AddComponentParameter(81, "Max", numberDefinition.MaxValue);
                  __builder2.AddComponentParameter(82, "Step", numberDefinition.Step);
                  __builder2.AddComponentParameter(83, "IsRequired", editField.IsRequired);
                  __builder2.AddComponentParameter(84, "ValidationCssClasses", GetValidationCssClass(editField.Name));
                  __builder2.AddComponentParameter(85, "ValueChanged", EventCallback.Factory.Create<object>(this, newValue => UpdateModel(editField.Name, newValue)));
                  __builder2.CloseComponent();
                  __builder2.AddMarkupContent(86, "\r\n                                                ");
                  __builder2.OpenComponent<FieldValidationMessage>(87);
                  __builder2.AddComponentParameter(88, "For", editField.Name);
                  __builder2.CloseComponent();
                }
                else if (editField.FieldDefinition is TextFieldDefinition textDefinition)
                {
                  __builder2.OpenComponent<TextField>(89);
                  __builder2.AddComponentParameter(90, "ID", "data_" + editField.SimplifiedName + "-" + ComponentID);
                  __builder2.AddComponentParameter(91, "HtmlInputType", textDefinition.InputType);
                  __builder2.AddComponentParameter(92, "Value", Record[editField.Name]);
                  __builder2.AddComponentParameter(93, "IsRequired", editField.IsRequired);
                  // The lengths are cast to decimal? to match the TextField parameter type.
                  __builder2.AddComponentParameter(94, "MinLength", (decimal?)textDefinition.MinLength);
                  __builder2.AddComponentParameter(95, "MaxLength", (decimal?)textDefinition.MaxLength);
                  __builder2.AddComponentParameter(96, "Pattern", textDefinition.RegexPattern);
                  __builder2.AddComponentParameter(97, "ValidationCssClasses", GetValidationCssClass(editField.Name));
                  __builder2.AddComponentParameter(98, "ValueChanged", EventCallback.Factory.Create<object>(this, newValue => UpdateModel(editField.Name, newValue)));
                  __builder2.CloseComponent();
                  __builder2.AddMarkupContent(99, "\r\n                                                ");
                  __builder2.OpenComponent<FieldValidationMessage>(100);
                  __builder2.AddComponentParameter(101, "For", editField.Name);
                  __builder2.CloseComponent();
                }
                else if (editField.FieldDefinition is ReadOnlyTextFieldDefinition)
                {
                  __builder2.OpenElement(102, "div");
                  __builder2.AddAttribute(103, "class", "e-control font-weight-bold " + (IsOneRecord ? "mt-2 mr-2" : ""));
                  __builder2.AddAttribute(104, "id", "data_" + editField.SimplifiedName + "-" + ComponentID);
                  // Read-only values are shown through GetSafeStringValue and have no change
                  // callback, so they never go through UpdateModel.
                  __builder2.AddContent(105, Record.GetSafeStringValue(editField.Name));
                  __builder2.CloseElement();
                }
                __builder2.CloseElement();
              }
            }
          }
        }
        __builder2.CloseElement();
      }
      __builder2.CloseElement();
      __builder2.CloseElement();
      // Without SubmitButtonText, no button row is rendered at all, including the cancel button.
      if (!string.IsNullOrEmpty(SubmitButtonText))
      {
        __builder2.OpenElement(106, "div");
        __builder2.AddAttribute(107, "class", "px-0 " + (IsOneRecord ? "flex-column float-right" : ""));
        __builder2.OpenElement(108, "div");
        __builder2.AddAttribute(109, "class", "d-flex justify-content-end");
        // The cancel button is omitted for single-field forms even when PreviousCancelButtonText
        // is set.
        if (!string.IsNullOrEmpty(PreviousCancelButtonText) && !IsOneRecord)
        {
          __builder2.OpenElement(110, "div");
          __builder2.AddAttribute(111, "class", "flex-column");
          __builder2.OpenElement(112, "button");
          // A "reset" button does not submit the form; its click raises PreviousCancelClicked
          // through HandlePreviousCancelClicked.
          __builder2.AddAttribute(113, "type", "reset");
          __builder2.AddAttribute(114, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandlePreviousCancelClicked));
          __builder2.AddAttribute(115, "class", "btn btn-link btn-sm b3-btn-cancel");
          __builder2.AddContent(116, PreviousCancelButtonText);
          __builder2.CloseElement();
          __builder2.CloseElement();
        }
        __builder2.OpenElement(117, "div");
        __builder2.AddAttribute(118, "class", "px-0");
        __builder2.OpenElement(119, "button");
        __builder2.AddAttribute(120, "type", "submit");
        // An invalid form adds the "disabled" class to the submit button. For a single-field form,
        // " mt-1" is also added to line the button up with the input.
        __builder2.AddAttribute(121, "class", "btn btn-primary btn-sm mx-1 b3-btn-submit" + (IsFormValid ? "" : " disabled") + (IsOneRecord ? " mt-1" : ""));
        __builder2.AddContent(122, SubmitButtonText);
        __builder2.CloseElement();
        __builder2.CloseElement();
        __builder2.CloseElement();
        __builder2.CloseElement();
      }
      __builder2.CloseElement();
     }
    ));
        __builder.CloseComponent();
      }
      __builder.CloseElement();
   }
}
