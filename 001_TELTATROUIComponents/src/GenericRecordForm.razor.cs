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

/// <summary>
/// This form draws a record's fields in columns from the field definitions and validates every
/// field on each edit and on submit. The host can cancel a submit before saving. After a save, the
/// fields reset to their defaults.
/// </summary>
public class GenericRecordForm : ComponentBase
{
   protected EditContext editContext;
   public string ComponentID;

   protected CustomValidator CustomValidator;

   protected bool ShowReloadError;

   private GenericEditFieldValidator _genericEditFieldValidator;

   [Inject] public NavigationManager NavigationManager { get; set; }

   [Parameter] public GenericEditFieldModel[][] Fields { get; set; }

   [Parameter] public IDictionary<string, object> Record { get; set; } = new Dictionary<string, object>();

   [Parameter] public IDictionary<string, object> DefaultValues { get; set; }

   [Parameter] public EventCallback<RecordBeforeSubmitEventArgs> RecordBeforeSubmit { get; set; }

   [Parameter] public EventCallback<RecordSubmitEventArgs> RecordSubmitted { get; set; }

   [Parameter] public EventCallback<MouseEventArgs> PreviousCancelClicked { get; set; }

   [Parameter] public EventCallback<Exception> OnException { get; set; }

   [Parameter] public string SubmitButtonText { get; set; }

   [Parameter] public string PreviousCancelButtonText { get; set; }

   protected string Error { get; set; }

   protected bool ShowSpinner = true;

   protected string SpinnerText = "";

   protected bool IsFormValid = true;

   protected bool IsOneRecord => Record.Count == 1;

   protected bool AreParametersSet = false;

   private bool IsInitialized { get; set; }

   protected override void OnInitialized()
   {
      IsInitialized = false;

      // The dashes are removed, leaving 32 hex characters. This suffix keeps element ids unique
      // when several forms share a page.
      ComponentID = Guid.NewGuid().ToString().Replace("-", "");
      DefaultValues ??= new Dictionary<string, object>();
      Record ??= new Dictionary<string, object>();
      _genericEditFieldValidator = new GenericEditFieldValidator();
   }

   protected override void OnAfterRender(bool firstRender)
   {
      // The EditContext is built here rather than in OnInitialized because Fields may arrive after
      // the first render. Until this runs, editContext is null and the form is not drawn.
      // IsInitialized makes it run once, so the StateHasChanged below cannot loop.
      if (Fields != null && Fields.Length != 0 && Fields.FirstOrDefault() != null && !IsInitialized)
      {
         DefaultValues ??= new Dictionary<string, object>();
         Record ??= new Dictionary<string, object>();
         _genericEditFieldValidator = new GenericEditFieldValidator();

         foreach (var s in Fields.SelectMany(x => x))
         {
            // Every field key must exist in Record because rendering reads Record[editField.Name]
            // and would throw KeyNotFoundException. Values the host already supplied are kept. The
            // ContainsKey check also stops Add from throwing when a name repeats across columns.
            if (!Record.ContainsKey(s.Name))
            {
               // When no default exists, TryGetValue leaves v null, so the field starts empty.
               DefaultValues.TryGetValue(s.Name, out object v);
               Record.Add(s.Name, v);
            }
         }

         editContext = new EditContext(Record);
         editContext.SetFieldCssClassProvider(new MyFieldCssClassProvider());

         IsInitialized = true;
         // State changed after the render completed, so a second render is needed before the form
         // appears.
         StateHasChanged();
      }

      base.OnAfterRender(firstRender);
   }

   /// <summary>
   /// The spinner starts visible and is hidden only the first time parameters arrive. Later
   /// parameter updates leave it alone.
   /// </summary>
   protected override void OnParametersSet()
   {
      if (AreParametersSet == false)
      {
         AreParametersSet = true;
         ShowSpinner = false;
         SpinnerText = string.Empty;
      }
   }

   protected void HandleRefresh()
   {
      // forceLoad reloads the whole page from the server instead of navigating inside the app.
      NavigationManager.NavigateTo(NavigationManager.Uri, true);
   }

   protected async Task HandlePreviousCancelClicked(MouseEventArgs args)
   {
      // The click arguments are not forwarded. The host receives the default value, the same as
      // when a submit is cancelled.
      await PreviousCancelClicked.InvokeAsync();
   }

   // This method gets called when the form is submitted.
   protected async Task HandleValidSubmit(EditContext context)
   {
      try
      {
         ShowSpinner = true;
         SpinnerText = "Saving...";

         // A new id is generated on every attempt, including attempts that fail validation or are
         // cancelled.
         string id = Guid.NewGuid().ToString();
         Record["_id"] = id;

         // Validation runs after "_id" is written, but only the keys in Fields are checked.
         Validate();

         if (IsFormValid == false)
         {
            return;
         }

         // Invokes event before submit record to services and database.
         RecordBeforeSubmitEventArgs beforeSubmitEventArgs = new(id, true, Record);
         await RecordBeforeSubmit.InvokeAsync(beforeSubmitEventArgs);

         // A host cancellation is treated like the cancel button: RecordSubmitted is not raised
         // and the fields are not reset.
         if (beforeSubmitEventArgs.Cancelled)
         {
            await PreviousCancelClicked.InvokeAsync();
            return;
         }

         // Invokes event after submit record to services and database.
         await RecordSubmitted.InvokeAsync(new RecordSubmitEventArgs(id, true, Record));

         // Record is replaced rather than cleared, so the dictionary handed to RecordSubmitted
         // keeps the submitted values after the reset.
         ResetFields();

         // A save that went through clears the message of an earlier failed one.
         Error = null;
         ShowReloadError = false;
      }
      catch (Core.Exceptions.CouldNotConnectException)
      {
         // The wrapped exception takes the friendly-message branch of HandleExceptionAsync, so
         // this path shows the text as Error and leaves ShowReloadError unset. OnException
         // receives the wrapper, not the original exception.
         await HandleExceptionAsync(new Common.ErrorHandling.Exceptions.SimpleFriendlyException(
            "Could not save record due to a network or server problem.",
            "Please check your connection and try again after a few minutes"));

         return;
      }
      catch (Exception ex)
      {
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
      Dictionary<string, object> r = new();
      // Fields marked KeepsValueOnReset keep their current value. The others return to their
      // default, or to null when none is given. Keys that are not fields, such as "_id", are
      // dropped.
      foreach (var i in Fields.SelectMany(x => x))
      {
         // Gets default value of field.
         if (i.KeepsValueOnReset == false)
         {
            // The host may have set DefaultValues to null after initialization.
            DefaultValues ??= new Dictionary<string, object>();
            DefaultValues.TryGetValue(i.Name, out object s);
            r[i.Name] = s;
         }
         // Keeps the same value of the field.
         else
         {
            r[i.Name] = Record[i.Name];
         }
      }

      Record = r;
   }

   // Updates the field model and runs the validation actions.
   protected Task UpdateModel(string fieldName, object value)
   {
      // Each edit revalidates the whole form, so errors on every field are refreshed, not only the
      // one changed.
      Record[fieldName] = value;

      Validate();

      return Task.CompletedTask;
   }

   private void Validate()
   {
      // CustomValidator is set by the reference capture during render, so Validate needs the form
      // to have rendered once. Errors are cleared first so that fields that are now valid lose
      // their messages.
      CustomValidator.ClearErrors();

      // Creates errors.
      Dictionary<string, List<string>> errors = new();
      foreach (var i in Fields.SelectMany(x => x))
      {
         // Gets the validation response.
         (bool valid, string message) =
            _genericEditFieldValidator.IsValid(i, Record.GetSafeStringValue(i.Name));

         // Adds the error of the field.
         if (valid == false)
         {
            // Field names must be unique across all columns. A second invalid field with the same
            // name makes Add throw.
            errors.Add(i.Name, new List<string>() { message });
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
      return editContext.FieldCssClass(editContext.Field(columnName));
   }

   private bool IsImage(string fieldName)
   {
      // This is a case-insensitive substring match on the name, so "ProfilePhotoUrl" gets the
      // image control. It is checked only after the date and foreign-key cases.
      return fieldName.ContainsAny(StringComparison.InvariantCultureIgnoreCase, "Image", "Picture", "Photo");
   }

   private async Task HandleExceptionAsync(Exception ex,
      string error =
         "Sorry, we couldn't submit the record because an error occurred!")
   {
      // The order of the checks matters. A friendly exception shows its own message, a connection
      // failure shows the reload link, and anything else shows the caller's generic text and hides
      // the link.
      if (ex is Common.ErrorHandling.Exceptions.SimpleFriendlyException)
      {
         Error = ex.Message;
      }
      else if (ex is Core.Exceptions.CouldNotConnectException)
      {
         // The reload link appears only for a CouldNotConnectException that reaches here directly,
         // for example one reported by a child input through OnException. Error keeps whatever it
         // held before.
         ShowReloadError = true;
      }
      else
      {
         Error = error;
         ShowReloadError = false;
      }

      if (OnException.HasDelegate)
      {
         await OnException.InvokeAsync(ex);
      }
   }
   
   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
      // The sequence numbers are fixed per source position. Renumbering them or reusing one for
      // another element changes how renders are diffed.
      __builder.OpenElement(0, "div");
      __builder.AddAttribute(1, "class", "container-fluid b3-form-container p-2");
      __builder.AddAttribute(2, "data-test-id", "add-one");
      __builder.OpenComponent<TELTATRO.UI.Components.InputComponents.Spinner>(3);
      __builder.AddComponentParameter(4, "Show", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(this.ShowSpinner));
      __builder.AddComponentParameter(5, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.SpinnerText));
      __builder.CloseComponent();
      if (this.ShowReloadError)
      {
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", "px-0 m-2 row error text-danger");
        __builder.AddContent(8, " Could not connect to the server.  Please ");
        __builder.OpenElement(9, "a");
        __builder.AddAttribute(10, "class", "px-1");
        __builder.AddAttribute(11, "href", "#");
        __builder.AddAttribute<MouseEventArgs>(12, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, new Action(this.HandleRefresh)));
        __builder.AddContent(13, "refresh");
        __builder.CloseElement();
        __builder.AddContent(14, " to try again");
        __builder.CloseElement();
      }
      if (!string.IsNullOrEmpty(this.Error))
      {
        __builder.OpenElement(15, "div");
        __builder.AddAttribute(16, "class", "px-0 m-2 row error text-danger");
        __builder.AddContent(17, Error);
        __builder.CloseElement();
      }
      // The form waits until EditContext exists and Record has at least one key.
      if (this.Record != null && this.Record.Any() && this.editContext != null)
      {
        __builder.OpenComponent<EditForm>(18);
        __builder.AddComponentParameter(19, "EditContext", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.Forms.EditContext>(this.editContext));
        // OnSubmit is used, not OnValidSubmit, so EditForm does no gating of its own.
        // HandleValidSubmit runs on every submit and calls Validate itself.
        __builder.AddComponentParameter(20, "OnSubmit", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<EditContext>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<EditContext>(this, new Func<EditContext, Task>(this.HandleValidSubmit))));
        __builder.AddComponentParameter(21, "novalidate", (object) true);
        __builder.AddAttribute(22, "ChildContent", (RenderFragment<EditContext>) (context => (__builder2) =>
    {
      ForeignKeyFieldDefinition by = default;
      __builder2.OpenComponent<TELTATRO.UI.Components.Validators.CustomValidator>(23);
      __builder2.AddComponentReferenceCapture(24, __value => {
        this.CustomValidator = (global::TELTATRO.UI.Components.Validators.CustomValidator) __value;
      }
);
      __builder2.CloseComponent();
      __builder2.AddMarkupContent(25, "\r\n            ");
      __builder2.OpenElement(26, "div");
      __builder2.AddAttribute(27, "class", "px-0 " + (this.IsOneRecord ? "d-flex" : ""));
      __builder2.OpenElement(28, "div");
      __builder2.AddAttribute(29, "class", "px-0 " + (this.IsOneRecord ? "flex-column flex-fill" : ""));
      __builder2.OpenElement(30, "div");
      __builder2.AddAttribute(31, "class", "row");
      // When Fields is null, the lifted comparison is false and no columns are drawn.
      for (int index = 0; index < this.Fields?.Length; ++index)
      {
        __builder2.OpenElement(32, "div");
        __builder2.AddAttribute(33, "class", "col-md");
        __builder2.AddAttribute(34, "style", "min-width: 300px");
        __builder2.AddAttribute(35, "id", "form-column_" + (object) index);
        if (this.Fields[index] != null)
        {
          for (int i = 0; i < this.Fields[index].Length; ++i)
          {
            GenericEditFieldModel editField = this.Fields[index][i];
            string str = "";
            // Read-only fields get ": " after their label because their value is shown as plain
            // text.
            if (editField.FieldDefinition is ReadOnlyTextFieldDefinition)
              str = ": ";
            if (editField.FieldDefinition is HiddenTextFieldDefinition)
            {
              // Hidden fields are not drawn.
            }
            else
            {
              // Boolean fields are drawn without the label row. BoolField shows DisplayName
              // itself.
              if (editField.Type.IsBoolean())
              {
                __builder2.OpenComponent<TELTATRO.UI.Components.InputComponents.BoolField>(36);
                __builder2.AddComponentParameter(37, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(this.Record[editField.Name]));
                __builder2.AddComponentParameter(38, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(editField.DisplayName));
                // editField is declared inside the loop body, so each ValueChanged lambda captures
                // its own field. Capturing index or i instead would bind every callback to the
                // loop's final value.
                __builder2.AddComponentParameter(39, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<bool?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool?>(this, (Func<bool?, Task>) (newValue => this.UpdateModel(editField.Name, (object) newValue)))));
                __builder2.CloseComponent();
              }
              else
              {
                __builder2.OpenElement(40, "div");
                __builder2.AddAttribute(41, "class", "form-row " + (this.IsOneRecord ? "input-group" : "form-group"));
                __builder2.AddAttribute(42, "id", "row_" + editField.SimplifiedName + "-" + this.ComponentID);
                __builder2.OpenElement(43, "label");
                __builder2.AddAttribute(44, "class", "e-control " + (this.IsOneRecord ? "mt-2 mr-2" : ""));
                __builder2.AddAttribute(45, "for", "data_" + editField.SimplifiedName + "-" + this.ComponentID);
                __builder2.AddContent(46, editField.DisplayName + str);
                __builder2.CloseElement();
                // A field matching several cases is drawn by the first: date, then foreign key,
                // then image name, then number, then text.
                if (editField.Type.IsDateTime() || editField.Type.IsLocalDate())
                {
                  __builder2.OpenComponent<TELTATRO.UI.Components.InputComponents.DateField>(47);
                  __builder2.AddComponentParameter(48, "ID", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("data_" + editField.SimplifiedName + "-" + this.ComponentID));
                  __builder2.AddComponentParameter(49, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(this.Record[editField.Name]));
                  __builder2.AddComponentParameter(50, "IsRequired", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(editField.IsRequired));
                  __builder2.AddComponentParameter(51, "ValidationCssClasses", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.GetValidationCssClass(editField.Name)));
                  __builder2.AddComponentParameter(52, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<DateTime?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DateTime?>(this, (Func<DateTime?, Task>) (newValue => this.UpdateModel(editField.Name, (object) newValue)))));
                  __builder2.AddComponentParameter(53, "OnException", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<Exception>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Exception>(this, new Func<Exception, Task>(( Exception ex) => this.HandleExceptionAsync(ex, "Sorry, we couldn't submit the record because an error occurred!")))));
                  __builder2.CloseComponent();
                  __builder2.AddMarkupContent(54, "\r\n                                                ");
                  __builder2.OpenComponent<FieldValidationMessage>(55);
                  __builder2.AddComponentParameter(56, "For", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(editField.Name));
                  __builder2.CloseComponent();
                }
                else if (editField.IsForeignKey && editField.FieldDefinition is ForeignKeyFieldDefinition)
                {
                  by = (ForeignKeyFieldDefinition) editField.FieldDefinition;
                  __builder2.OpenComponent<DropDown>(57);
                  __builder2.AddComponentParameter(58, "ID", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("data_" + editField.SimplifiedName + "-" + this.ComponentID));
                  __builder2.AddComponentParameter(59, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(this.Record[editField.Name]));
                  __builder2.AddComponentParameter(60, "Items", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IList<SelectListItem>>(by.Items));
                  __builder2.AddComponentParameter(61, "IsRequired", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(editField.IsRequired));
                  __builder2.AddComponentParameter(62, "ValidationCssClasses", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.GetValidationCssClass(editField.Name)));
                  // The item's FriendlyID is stored in the record, not the item itself.
                  __builder2.AddComponentParameter(63, "SelectedItemChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<SelectListItem>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<SelectListItem>(this, (Func<SelectListItem, Task>) (newItem => this.UpdateModel(editField.Name, (object) newItem.FriendlyID)))));
                  __builder2.AddComponentParameter(64, "OnException", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<Exception>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Exception>(this, new Func<Exception, Task>(( Exception ex) => this.HandleExceptionAsync(ex, "Sorry, we couldn't submit the record because an error occurred!")))));
                  __builder2.CloseComponent();
                  __builder2.AddMarkupContent(65, "\r\n                                                ");
                  __builder2.OpenComponent<FieldValidationMessage>(66);
                  __builder2.AddComponentParameter(67, "For", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(editField.Name));
                  __builder2.CloseComponent();
                }
                else if (this.IsImage(editField.Name))
                {
                  __builder2.OpenComponent<TELTATRO.UI.Components.InputComponents.ImageControl>(68);
                  __builder2.AddComponentParameter(69, "ID", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("data_" + editField.SimplifiedName + "-" + this.ComponentID));
                  __builder2.AddComponentParameter(70, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(this.Record[editField.Name]));
                  __builder2.AddComponentParameter(71, "IsRequired", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(editField.IsRequired));
                  __builder2.AddComponentParameter(72, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, (Func<string, Task>) (newValue => this.UpdateModel(editField.Name, (object) newValue)))));
                  __builder2.CloseComponent();
                  __builder2.AddMarkupContent(73, "\r\n                                                ");
                  __builder2.OpenComponent<FieldValidationMessage>(74);
                  __builder2.AddComponentParameter(75, "For", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(editField.Name));
                  __builder2.CloseComponent();
                }
                else if (editField.FieldDefinition is NumberFieldDefinition fieldDefinition1)
                {
                  __builder2.OpenComponent<TELTATRO.UI.Components.InputComponents.NumberField>(76);
                  __builder2.AddComponentParameter(77, "ID", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("data_" + editField.SimplifiedName + "-" + this.ComponentID));
                  __builder2.AddComponentParameter(78, "HtmlInputType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataInputType>(((FieldDefinition) fieldDefinition1).InputType));
                  __builder2.AddComponentParameter(79, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(this.Record[editField.Name]));
                  __builder2.AddComponentParameter(80, "Min", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Decimal?>(fieldDefinition1.MinValue));
                  __builder2.AddComponentParameter(81, "Max", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Decimal?>(fieldDefinition1.MaxValue));
                  __builder2.AddComponentParameter(82, "Step", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Decimal?>(fieldDefinition1.Step));
                  __builder2.AddComponentParameter(83, "IsRequired", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(editField.IsRequired));
                  __builder2.AddComponentParameter(84, "ValidationCssClasses", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.GetValidationCssClass(editField.Name)));
                  __builder2.AddComponentParameter(85, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<object>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, (Func<object, Task>) (newValue => this.UpdateModel(editField.Name, newValue)))));
                  __builder2.CloseComponent();
                  __builder2.AddMarkupContent(86, "\r\n                                                ");
                  __builder2.OpenComponent<FieldValidationMessage>(87);
                  __builder2.AddComponentParameter(88, "For", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(editField.Name));
                  __builder2.CloseComponent();
                }
                else if (editField.FieldDefinition is TextFieldDefinition fieldDefinition2)
                {
                  __builder2.OpenComponent<TELTATRO.UI.Components.InputComponents.TextField>(89);
                  __builder2.AddComponentParameter(90, "ID", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("data_" + editField.SimplifiedName + "-" + this.ComponentID));
                  __builder2.AddComponentParameter(91, "HtmlInputType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataInputType>(((FieldDefinition) fieldDefinition2).InputType));
                  __builder2.AddComponentParameter(92, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(this.Record[editField.Name]));
                  __builder2.AddComponentParameter(93, "IsRequired", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(editField.IsRequired));
                  // The integer lengths become decimals, and null stays null, so no limit is
                  // applied. For example, 5 becomes 5m.
                  __builder2.AddComponentParameter(94, "MinLength", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Decimal?>(fieldDefinition2.MinLength.HasValue ? new Decimal?((Decimal) fieldDefinition2.MinLength.GetValueOrDefault()) : new Decimal?()));
                  __builder2.AddComponentParameter(95, "MaxLength", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Decimal?>(fieldDefinition2.MaxLength.HasValue ? new Decimal?((Decimal) fieldDefinition2.MaxLength.GetValueOrDefault()) : new Decimal?()));
                  __builder2.AddComponentParameter(96, "Pattern", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(fieldDefinition2.RegexPattern));
                  __builder2.AddComponentParameter(97, "ValidationCssClasses", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.GetValidationCssClass(editField.Name)));
                  __builder2.AddComponentParameter(98, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<object>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, (Func<object, Task>) (newValue => this.UpdateModel(editField.Name, newValue)))));
                  __builder2.CloseComponent();
                  __builder2.AddMarkupContent(99, "\r\n                                                ");
                  __builder2.OpenComponent<FieldValidationMessage>(100);
                  __builder2.AddComponentParameter(101, "For", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(editField.Name));
                  __builder2.CloseComponent();
                }
                else if (editField.FieldDefinition is ReadOnlyTextFieldDefinition)
                {
                  __builder2.OpenElement(102, "div");
                  __builder2.AddAttribute(103, "class", "e-control font-weight-bold " + (this.IsOneRecord ? "mt-2 mr-2" : ""));
                  __builder2.AddAttribute(104, "id", "data_" + editField.SimplifiedName + "-" + this.ComponentID);
                  __builder2.AddContent(105, this.Record.GetSafeStringValue(editField.Name));
                  __builder2.CloseElement();
                }
                // This closes the row opened for every non-boolean field, even when no input case
                // matched and only the label was drawn.
                __builder2.CloseElement();
              }
            }
          }
        }
        __builder2.CloseElement();
      }
      __builder2.CloseElement();
      __builder2.CloseElement();
      if (!string.IsNullOrEmpty(this.SubmitButtonText))
      {
        __builder2.OpenElement(106, "div");
        __builder2.AddAttribute(107, "class", "px-0 " + (this.IsOneRecord ? "flex-column float-right" : ""));
        __builder2.OpenElement(108, "div");
        __builder2.AddAttribute(109, "class", "d-flex justify-content-end");
        // The cancel button is hidden in the single-field layout, even when text is given.
        if (!string.IsNullOrEmpty(this.PreviousCancelButtonText) && !this.IsOneRecord)
        {
          __builder2.OpenElement(110, "div");
          __builder2.AddAttribute(111, "class", "flex-column");
          __builder2.OpenElement(112, "button");
          // As a reset button, it also clears the browser's form inputs before the host's handler
          // runs.
          __builder2.AddAttribute(113, "type", "reset");
          __builder2.AddAttribute<MouseEventArgs>(114, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(this.HandlePreviousCancelClicked)));
          __builder2.AddAttribute(115, "class", "btn btn-link btn-sm b3-btn-cancel");
          __builder2.AddContent(116, this.PreviousCancelButtonText);
          __builder2.CloseElement();
          __builder2.CloseElement();
        }
        __builder2.OpenElement(117, "div");
        __builder2.AddAttribute(118, "class", "px-0");
        __builder2.OpenElement(119, "button");
        __builder2.AddAttribute(120, "type", "submit");
        // The "disabled" class only changes the look and does not set the disabled attribute. A
        // click still submits, and HandleValidSubmit validates again before saving.
        __builder2.AddAttribute(121, "class", "btn btn-primary btn-sm mx-1 b3-btn-submit" + (this.IsFormValid ? "" : " disabled") + (this.IsOneRecord ? " mt-1" : ""));
        __builder2.AddContent(122, this.SubmitButtonText);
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
