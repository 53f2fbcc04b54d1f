using Microsoft.AspNetCore.Components;

namespace TELTATRO.UI.Components.InputComponents
{
    /// <summary>
    /// The base class for all input components (i.e. controls) in TELTATRO
    /// </summary>
    /// <typeparam name="TValue">The data type of the value of to be handled by the input component</typeparam>
    public abstract class InputFieldBase<TValue> : ComponentBase
    {

        /// <summary>
        /// Thhe id of the input component/control to be used in html markup and sent back to the browser during render
        /// </summary>
        [Parameter]
        public string ID { get; set; } = default!;

        /// <summary>
        /// The value of the input component/control usually coming from outside during setting up of the control
        /// </summary>
        [Parameter]
        public object? Value { get; set; }

        /// <summary>
        /// Indicates if the value should not be null to be valid or not
        /// </summary>
        [Parameter]
        public bool IsRequired { get; set; }

        /// <summary>
        /// The css classes to be applied if the value if the is not valid
        /// </summary>
        [Parameter]
        public string? ValidationCssClasses { get; set; }

        /// <summary>
        /// The CSS classes to be applied to the HTML markup tag
        /// </summary>
        [Parameter]
        public string? CssClasses { get; set; }

        /// <summary>
        /// Event callback allowing the parent to be notified of changes to the input Value
        /// </summary>
        [Parameter]
        public EventCallback<TValue> ValueChanged { get; set; }

        /// <summary>
        /// The event callback to raised if an exception is encountered during a handled event process
        /// </summary>
        [Parameter]
        public EventCallback<Exception> OnException { get; set; } = default!;

        /// <summary>
        /// Gets or sets the current value of the input of the appropriate type
        /// </summary>
        protected TValue? CurrentValue
        {
            // The getter is a direct cast of Value, so a Value of another runtime type throws an
            // InvalidCastException here.
            get => GetConvertedValue();
            set
            {
                // Value is compared as an object, so the parent is only notified when the value
                // actually changes, which avoids needless re-renders.
                var hasChanged = !EqualityComparer<object>.Default.Equals(value, Value);

                if (hasChanged)
                {
                    Value = value;
                    // The callback is started but not awaited; a failure of the parent handler
                    // still reaches OnException.
                    _ = NotifyValueChangedAsync((TValue)Value!);
                }
            }
        }

        private async Task NotifyValueChangedAsync(TValue value)
        {
            try
            {
                await ValueChanged.InvokeAsync(value);
            }
            catch (Exception ex)
            {
                await OnException.InvokeAsync(ex);
            }
        }

        private TValue? GetConvertedValue() =>
            (TValue)Value!;

        /// <summary>
        /// Gets or sets the current value of the input as a string
        /// </summary>
        protected string? CurrentValueAsString
        {
            get => FormatValueAsString(CurrentValue);
            set
            {
                // An empty or null string is turned into the default value without calling
                // TryParseValueFromString, so derived parsers never receive empty input.
                if (string.IsNullOrEmpty(value))
                {
                    CurrentValue = default;
                    return;
                }

                // When parsing fails, Value keeps its previous content and the parent is not
                // notified.
                if (TryParseValueFromString(value, out var result))
                {
                    CurrentValue = result;
                }
            }
        }

        /// <summary>
        /// Handles event triggered when value is changed in the input
        /// </summary>
        /// <param name="changeEventArgs">The parameter containing information about the new/changed value</param>
        protected virtual Task OnValueChanged(ChangeEventArgs changeEventArgs)
        {
            CurrentValueAsString = changeEventArgs.Value?.ToString();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Gets the css classes to be applied to the html markup dtag
        /// </summary>
        protected virtual string GetInputCssClass()
        {
            string appendCSS = string.Empty;
            // A required field is highlighted when its value is null or formats to an empty
            // string, so an empty string counts as missing.
            if (IsRequired && (Value == null || string.IsNullOrEmpty(Value.ToString())))
                appendCSS = "border border-danger";
            
            // Empty class parts still leave their separating spaces, so the result can contain
            // repeated spaces, which browsers ignore.
            return $"form-control {CssClasses} {ValidationCssClasses} {appendCSS}";
        }

        /// <summary>
        /// Called when setting the value of the <paramref name="CurrentValueAsString"/> property
        /// </summary>
        /// <param name="value">The string) value to be converted into target</param>
        /// <param name="result">The converted value</param>
        /// <returns>True if the conversion is successful, otherwise false</returns>
        protected abstract bool TryParseValueFromString(string? value, out TValue result);

        /// <summary>
        /// Called when getting the value of the <paramref name="CurrentValueAsString"/> property
        /// </summary>
        /// <param name="value">The value to be formatted</param>
        /// <returns>The formatted string from a the given type value</returns>
        protected virtual string? FormatValueAsString(TValue? value) =>
            value != null ? value.ToString() : null;
    }
}
