using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.UI.Components
{
    /// <summary>
    /// Displays the validation messages of a single field of the cascaded <see cref="EditContext"/>.
    /// </summary>
    public class FieldValidationMessage : ComponentBase, IDisposable
    {

        EditContext? _previousEditContext;
        readonly EventHandler<ValidationStateChangedEventArgs> _validationStateChangedHandler;

        /// <summary>
        /// The name of the field whose validation messages are displayed.
        /// </summary>
        [Parameter] public string? For { get; set; }

        [CascadingParameter] EditContext CurrentEditContext { get; set; } = null!;

        FieldIdentifier _fieldIdentifier;

        /// <summary>
        /// Constructs an instance of <see cref="FieldValidationMessage"/>.
        /// </summary>
        public FieldValidationMessage()
        {
            // Kept in a field so the same delegate instance can later be unsubscribed.
            _validationStateChangedHandler = (sender, eventArgs) => StateHasChanged();
        }

        /// <inheritdoc />
        protected override void OnParametersSet()
        {
            // Checked on every parameter set, not only the first.
            if (CurrentEditContext == null)
            {
                throw new InvalidOperationException($"{GetType()} requires a cascading " +
                    $"parameter of type {nameof(EditContext)}. For example, you can use {GetType()} inside " +
                    $"an {nameof(EditForm)}.");
            }

            // Determine which field to report on
            if (For == null)
            {
                throw new InvalidOperationException($"{GetType()} requires a value for the " +
                    $"{nameof(For)} parameter.");
            }

            // The field is resolved against the form's root model, so For must name a member of
            // that model.
            _fieldIdentifier = CurrentEditContext.Field(For);

            // Subscribes only when the context changes, so repeated parameter sets add no
            // duplicate handlers.
            if (CurrentEditContext != _previousEditContext)
            {
                DetachValidationStateChangedListener();
                CurrentEditContext.OnValidationStateChanged += _validationStateChangedHandler;
                _previousEditContext = CurrentEditContext;
            }
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {

            // Retrieve validation messages and display
            IEnumerable<string> messages = CurrentEditContext.GetValidationMessages(_fieldIdentifier);
            foreach (string message in messages)
            {
                // Constant sequence numbers are used because every message renders the same
                // element structure.
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "validation-message invalid-feedback");
                builder.AddContent(2, message);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Called to dispose this instance.
        /// </summary>
        /// <param name="disposing">True if called from <see cref="IDisposable.Dispose"/>, otherwise false.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        void IDisposable.Dispose()
        {
            // Unsubscribing stops the edit context from calling StateHasChanged on a disposed
            // component.
            DetachValidationStateChangedListener();
            Dispose(true);
        }

        private void DetachValidationStateChangedListener()
        {
            if (_previousEditContext != null)
            {
                _previousEditContext.OnValidationStateChanged -= _validationStateChangedHandler;
            }
        }
    }
}
