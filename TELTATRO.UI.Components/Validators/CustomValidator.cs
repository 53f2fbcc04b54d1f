using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace TELTATRO.UI.Components.Validators
{
    /// <summary>
    ///     This custom validator for Blazor which can display validation messages separate from the form
    /// </summary>
    public class CustomValidator : ComponentBase, IDisposable
    {
        /// <summary>
        /// Created in OnInitialized from the cascading EditContext, so DisplayErrors and
        /// ClearErrors assume the component has been initialized first.
        /// </summary>
        private ValidationMessageStore _messageStore;
        [CascadingParameter] private EditContext CurrentEditContext { get; set; }


        /// <summary>
        ///     Construct the component. Note that the parent component must be wrapped in an EditForm component
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when used without a parent EditForm component</exception>
        protected override void OnInitialized()
        {
            // Fails fast here, since every later step dereferences CurrentEditContext.
            if (CurrentEditContext == null)
                throw new InvalidOperationException(
                    $"CustomValidator requires a cascading parameter of type {nameof(EditContext)}. For example, you can use CustomValidator inside an EditForm.");

            _messageStore = new ValidationMessageStore(CurrentEditContext);

            // Events for form validation requested/fields updated
            CurrentEditContext.OnValidationRequested += OnValidationRequested;
            // The same handlers are detached in Dispose, so each subscription made here has a
            // matching removal.
            CurrentEditContext.OnFieldChanged += OnFieldChanged;
        }

        /// <summary>
        /// Only the changed field's messages are dropped; errors on other fields stay visible until
        /// the next full validation.
        /// </summary>
        private void OnFieldChanged(object sender, FieldChangedEventArgs e)
        {
            // Clear the messages generated for a field if the field has since been changed.
            _messageStore.Clear(e.FieldIdentifier);
        }

        /// <summary>
        /// A full validation wipes every message this store holds, so errors shown through
        /// DisplayErrors last only until the next submit or Validate call.
        /// </summary>
        private void OnValidationRequested(object sender, ValidationRequestedEventArgs e)
        {
            // Clear the messages when the form is being validated.
            _messageStore.Clear();
        }

        /// <summary>
        ///     Display errors in an external component
        /// </summary>
        /// <param name="errors">A dictionary of field => error messages</param>
        public void DisplayErrors(Dictionary<string, List<string>> errors)
        {
            // Messages are added to any already stored for the same field, so calling this twice
            // without ClearErrors shows duplicates.
            foreach (var err in errors)
                _messageStore.Add(
                    CurrentEditContext.Field(err.Key),
                    err.Value);

            // Without this notification the validation summary and message components would not
            // re-render with the new errors.
            CurrentEditContext.NotifyValidationStateChanged();
        }

        /// <summary>
        ///     Clear errors shown in the external component
        /// </summary>
        public void ClearErrors()
        {
            _messageStore.Clear();
            CurrentEditContext.NotifyValidationStateChanged();
        }


        protected virtual void Dispose(bool disposing)
        {
        }


        /// <summary>
        ///     Must dispose of event handlers, or else we'll get memory leaks
        /// </summary>
        void IDisposable.Dispose()
        {
            CurrentEditContext.OnValidationRequested -= OnValidationRequested;
            CurrentEditContext.OnFieldChanged -= OnFieldChanged;
            Dispose(true);
        }
    }
}
