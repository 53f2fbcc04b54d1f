/*
 * Lets code outside the form's own validators push error messages into an EditForm's validation
 * state. On initialization it takes the cascaded EditContext and creates a message store. Messages
 * for a field are cleared when that field changes, and all messages are cleared when validation is
 * requested. DisplayErrors adds messages by field name, then notifies the context so validation
 * message components re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;

namespace TELTATRO.UI.Components.Basic.Validators;

public class CustomValidator : ComponentBase, IDisposable
{
    private ValidationMessageStore? _messageStore;

    [CascadingParameter]
    private EditContext? CurrentEditContext { get; set; }

    protected override void OnInitialized()
    {
        // Fails fast when the component is placed outside any EditForm or other cascading
        // EditContext.
        if (CurrentEditContext == null)
        {
            throw new InvalidOperationException(
                $"{nameof(CustomValidator)} requires a cascading " +
                $"parameter of type {nameof(EditContext)}. For example, you can use {nameof(CustomValidator)} " +
                $"inside an {nameof(EditForm)}.");
        }

        _messageStore = new ValidationMessageStore(CurrentEditContext);

        CurrentEditContext.OnValidationRequested += OnValidationRequested;
        CurrentEditContext.OnFieldChanged += OnFieldChanged;

    }

    private void OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        _messageStore!.Clear(e.FieldIdentifier);
    }

    private void OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        _messageStore!.Clear();
    }


    public void DisplayErrors(Dictionary<string, List<string>> errors)
    {
        foreach (var err in errors)
        {
            // Field(err.Key) builds an identifier on the context's model, so keys must be property
            // names such as "Email". Add appends to existing messages rather than replacing them.
            _messageStore!.Add(CurrentEditContext!.Field(err.Key), err.Value);
        }

        // Without this notification, ValidationMessage and ValidationSummary components would not
        // re-render to show the new messages.
        CurrentEditContext!.NotifyValidationStateChanged();
    }

    public void ClearErrors()
    {
        _messageStore!.Clear();
        CurrentEditContext!.NotifyValidationStateChanged();
    }


    protected virtual void Dispose(bool disposing) { }
    /// <summary>
    /// Detaches both handlers so the EditContext no longer calls into this component after it is
    /// disposed.
    /// </summary>
    void IDisposable.Dispose()
    {
        CurrentEditContext!.OnValidationRequested -= OnValidationRequested;
        CurrentEditContext.OnFieldChanged -= OnFieldChanged;

        Dispose(true);
    }
}
