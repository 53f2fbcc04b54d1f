using System;
using System.Globalization;
using System.Threading.Tasks;
using TELTATRO.UI.Components.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.UI.Components.InputComponents;

/// <summary>
/// Defines a specific input field of type date.
/// </summary>
public class DateField : InputFieldBase<DateTime?>
{
    /// <summary>
    /// The ISO date form expected by the HTML date input, used for both formatting and parsing.
    /// </summary>
    private static string _dateFormatString = "yyyy-MM-dd";
    private object _origDate;

    /// <summary>
    /// Reverts the current value to the initial given one!
    /// </summary>
    private void Revert()
    {
        // _origDate is captured once in OnInitialized, so later parameter changes do not move the
        // revert target.
        if ((DateTime?)Value != (DateTime?)_origDate)
            CurrentValue = (DateTime?)_origDate;
    }

    /// <summary>
    /// Event that handles value changes
    /// </summary>
    /// <param name="e"></param>
    public void OnDateChanged(ChangeEventArgs e)
    {
        // Throws if the change event carries a null value.
        CurrentValueAsString = e.Value.ToString();
    }

    public override async Task SetParametersAsync(ParameterView parameters)
    {
        try
        {
            if (parameters.TryGetValue<object>(nameof(Value), out var inputDate))
            {
                // The check runs on the value's string form, before the base class applies
                // parameters.
                if (inputDate != null && !inputDate.ToString().IsValidDateTime())
                {
                    throw new ArgumentException("Invalid date", nameof(Value));
                }
            }
            
            await base.SetParametersAsync(parameters);
        }
        catch (Exception ex)
        {
            // The parameters are not applied yet, so the OnException they carry is used.
            await parameters.GetValueOrDefault(nameof(OnException), OnException).InvokeAsync(ex);
        }
    }

    /// <summary>
    /// Initialize the date field
    /// </summary>
    protected override void OnInitialized()
    {
        // Snapshots the first value for Revert; null is a valid snapshot and reverts to empty.
        _origDate = Value;
    }

    /// <summary>
    /// Formatts the value as string
    /// </summary>
    /// <param name="value">The value</param>
    protected override string FormatValueAsString(DateTime? value)
    {
        // This checks Value, not the argument, so a non-null argument still formats as null
        // whenever Value is null.
        if (Value == null)
            return null;

        return BindConverter.FormatValue(value, _dateFormatString, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Try parsing value from string
    /// </summary>
    /// <param name="value">The string value to parse to a valid C# date value.</param>
    /// <param name="result">The resulting parsed value</param>
    protected override bool TryParseValueFromString(string value, out DateTime? result)
    {
        // GetUnderlyingType of the non-nullable DateTime returns null, so this always resolves to
        // DateTime.
        var nonNullableTargetType = Nullable.GetUnderlyingType(typeof(DateTime)) ?? typeof(DateTime);
        bool success;

        if (nonNullableTargetType == typeof(DateTime))
        {
            success = TryParseDateTime(value, out DateTime parsedDateTime);
            // On failure the result is default(DateTime) rather than null, so callers must check
            // the returned flag.
            result = parsedDateTime;
        }
        else
        {
            throw new InvalidOperationException(
                $"The type '{nonNullableTargetType}' is not a supported date type.");
        }

        return success;
    }

    /// <summary>
    /// Parses C# DateTime from string regardless whether nullable or not
    /// </summary>
    /// <param name="value">The value to parse</param>
    /// <param name="result">The resulting value</param>
    /// <returns></returns>
    private static bool TryParseDateTime(string value, out DateTime result)
    {
        // Parsing is culture-invariant and uses the same format as output, so formatted values
        // round-trip.
        if (BindConverter.TryConvertToDateTime(value, CultureInfo.InvariantCulture, _dateFormatString, out var parsedValue))
        {
            result = parsedValue;
            return true;
        }
        else
        {
            result = default;
            return false;
        }
    }

    /// <summary>
    /// Builds the HTML for the date field
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "input-group p-0");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "id", ID);
        builder.AddAttribute(4, "type", "date");
        builder.AddAttribute(5, "class", GetInputCssClass());
        builder.AddAttribute(6, "value", CurrentValueAsString);
        builder.AddAttribute(7, "format-value", _dateFormatString);
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnValueChanged));
        builder.CloseElement();
        builder.OpenElement(9, "button");
        builder.AddAttribute(10, "type", "button");
        builder.AddAttribute(11, "class", "btn btn-sm");
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create(this, () => Revert()));
        builder.AddMarkupContent(12, "<i class='fas fa-undo'></i>");
        builder.CloseElement();
        builder.CloseElement();
    }
}
