using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Calendars;

namespace TELTATRO.UI.Components.InputComponents;

/// <summary>
/// Syncfusion-backed date input. Binds to @bind-Value in a form.
/// Companion: C# partial class for DateFieldSF.razor.
/// </summary>
public partial class DateFieldSF<TValue> : ComponentBase
{
    /// <summary>
    /// Copy that the picker actually binds to; it always holds the normalized form of the host's
    /// value.
    /// </summary>
    private TValue _currentValue = default!;

    /// <summary>
    /// Gets or sets the HTML element ID.
    /// </summary>
    [Parameter] public string? ID { get; set; }

    /// <summary>
    /// Gets or sets the bound date/time value.
    /// </summary>
    [Parameter] public TValue Value { get; set; } = default!;

    /// <summary>
    /// Gets or sets the callback that is invoked when the value changes.
    /// </summary>
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }

    /// <summary>
    /// Gets or sets the placeholder text displayed when the input is empty.
    /// </summary>
    [Parameter] public string? PlaceHolderText { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the masked text placeholder is enabled.
    /// </summary>
    [Parameter] public bool EnableMask { get; set; } = true;

    /// <summary>
    /// Gets or sets the minimum selectable date.
    /// </summary>
    [Parameter] public DateTime? Min { get; set; }

    /// <summary>
    /// Gets or sets the maximum selectable date.
    /// </summary>
    [Parameter] public DateTime? Max { get; set; }

    /// <summary>
    /// Gets the effective minimum date used by the Syncfusion DatePicker.
    /// When <see cref="Min"/> is null, defaults to Jan 1, 1950.
    /// </summary>
    private DateTime EffectiveMin => Min ?? new DateTime(1950, 1, 1);

    /// <summary>
    /// Gets the effective maximum date used by the Syncfusion DatePicker.
    /// When <see cref="Max"/> is null, defaults to Dec 31, 2099.
    /// </summary>
    private DateTime EffectiveMax => Max ?? new DateTime(2099, 12, 31);

    /// <summary>
    /// Gets or sets the width of the input element.
    /// </summary>
    [Parameter] public string Width { get; set; } = "100%";

    /// <summary>
    /// Gets or sets a value indicating whether the input is read-only.
    /// </summary>
    [Parameter] public bool Readonly { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the input is enabled.
    /// </summary>
    [Parameter] public bool Enabled { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether the clear button is displayed.
    /// </summary>
    [Parameter] public bool ShowClearButton { get; set; }

    /// <summary>
    /// Gets or sets the display format of the date/time value.
    /// </summary>
    [Parameter] public string Format { get; set; } = "MM/dd/yyyy";

    /// <summary>
    /// Gets or sets a value indicating whether the input is required.
    /// </summary>
    [Parameter] public bool IsRequired { get; set; }

    /// <summary>
    /// Gets or sets additional CSS classes for the input element.
    /// </summary>
    [Parameter] public string? CssClasses { get; set; }

    /// <summary>
    /// Gets or sets additional CSS classes emitted by validation logic (for example: "error-input-field").
    /// </summary>
    [Parameter] public string? ValidationCssClasses { get; set; }

    /// <summary>
    /// Tracks whether the required field has been interacted with by the user.
    /// </summary>
    private bool _hasRequiredDateChanged = false;

    /// <summary>
    /// Gets or sets the callback that is invoked when an error occurs within this component.
    /// </summary>
    [Parameter] public EventCallback<Exception> OnException { get; set; }

    /// <summary>
    /// Normalizes the incoming value and pushes it back to the host when needed.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Runs on every parameter set, so a host value outside the picker's rules is corrected
        // before render.
        TValue normalizedValue = Normalize(Value);

        // Assign only on a real change, so a re-render with the same value leaves the picker's
        // state alone.
        if (!EqualityComparer<TValue>.Default.Equals(_currentValue, normalizedValue))
        {
            _currentValue = normalizedValue;
        }

        // Only push the normalized value back when the host's binding is semantically different.
        if (NeedsNormalizationPushback(Value, normalizedValue))
        {
            // Pushing back on every pass would make the host re-render and call back here in a
            // loop; NeedsNormalizationPushback limits it to real differences.
            await ValueChanged.InvokeAsync(normalizedValue);
        }
    }

    /// <summary>
    /// Handles the Value (@bind-Value) when the internal value is changed by user interactions with the input.
    /// </summary>
    /// <param name="newValue">Updated value from the Syncfusion picker.</param>
    private async Task HandleValueChanged(TValue newValue)
    {
        // Set before the equality check, so even picking the same value or clearing an empty field
        // counts as interaction and allows the required highlight.
        _hasRequiredDateChanged = true;

        TValue normalized = Normalize(newValue);

        // Skip the callback when normalization yields the current value, so the host gets no
        // duplicate change event.
        if (EqualityComparer<TValue>.Default.Equals(_currentValue, normalized))
        {
            return;
        }

        _currentValue = normalized;
        // Send the normalized value, not the raw picker value, so the host and this component stay
        // in agreement.
        await ValueChanged.InvokeAsync(_currentValue);
    }

    /// <summary>
    /// Returns the CSS classes for the outer DatePicker element, which renders the
    /// error border and required tag. Includes border-danger when IsRequired is true,
    /// the field has been interacted with, and the current value is null.
    /// </summary>
    protected virtual string GetInputCssClass()
    {
        // The red border shows only once the user has touched the field, so an empty required
        // field is not flagged when the page first loads.
        string? requiredCssStyle = IsRequired &&
            _hasRequiredDateChanged &&
            _currentValue is null ? "border border-danger" : string.Empty;

        IEnumerable<string?> cssClasses = new string?[]
        {
            CssClasses,
            ValidationCssClasses,
            requiredCssStyle,
        };

        // Empty and whitespace entries are dropped, so no stray spaces appear; for example, null,
        // "x" and "" give "x".
        return string.Join(" ", cssClasses.Where(s => !string.IsNullOrWhiteSpace(s)));
    }

    /// <summary>
    /// Applies the picker's rules: a date before EffectiveMin becomes EffectiveMin and one after
    /// EffectiveMax becomes EffectiveMax; an empty value stays empty.
    /// </summary>
    private TValue Normalize(TValue value)
    {
        if (value is not DateTime date) return value;

        DateTime normalized = date < EffectiveMin ? EffectiveMin : date > EffectiveMax ? EffectiveMax : date;
        return (TValue)(object)normalized;
    }

    /// <summary>
    /// The host must hear of the normalized value only when normalizing changed what it holds.
    /// </summary>
    private static bool NeedsNormalizationPushback(TValue hostValue, TValue normalizedValue) =>
        !EqualityComparer<TValue>.Default.Equals(hostValue, normalizedValue);
}
