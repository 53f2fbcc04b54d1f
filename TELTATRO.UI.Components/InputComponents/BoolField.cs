using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Buttons;

namespace TELTATRO.UI.Components.InputComponents;

/// <summary>
/// Defines a specific input field which display a tshectbox and allows user to check or uncheck it.
/// </summary>
public class BoolField : InputFieldBase<bool?>
{
    /// <summary>
    /// Text to displa next to checkbox
    /// </summary>
    [Parameter]
    public string Text { get; set; }

    /// <summary>
    /// Event that handles changes of value
    /// </summary>
    public async Task OnValueChanged(ChangeEventArgs<bool?> changeEventArgs)
    {
        // A null checkbox state is stored as an empty string, which TryParseValueFromString maps
        // back to null.
        CurrentValueAsString = !changeEventArgs.Checked.HasValue ? string.Empty : changeEventArgs.Checked.ToString();
        await ValueChanged.InvokeAsync(changeEventArgs.Checked);
    }

    /// <summary>
    /// Sets the initial parameters
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        try
        {
            // Rejects non-boolean values before the base class assigns parameters.
            if (parameters.TryGetValue<object>(nameof(Value), out var inputValue))
            {
                if (inputValue != null && inputValue is not bool)
                {
                    throw new ArgumentException("Invalid value", nameof(Value));
                }
            }
            
            await base.SetParametersAsync(parameters);
        }
        catch (Exception ex)
        {
            // Errors, including the ArgumentException above, are routed to OnException, so the
            // base parameters are then never applied.
            await parameters.GetValueOrDefault(nameof(OnException), OnException).InvokeAsync(ex);
        }
        
    }

    /// <summary>
    /// Try to parse the value from the given string
    /// </summary>
    /// <param name="value">The string to parse to a value</param>
    /// <param name="result">The resulting parsed value</param>
    protected override bool TryParseValueFromString(string value, out bool? result)
    {
        // Convert.ToBoolean accepts only "True" or "False", ignoring case, and throws on other
        // text.
        result = !string.IsNullOrEmpty(value) ? Convert.ToBoolean(value) : default(bool?);
        return true;
    }

    /// <summary>
    /// Build the HTML for the bool input field
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group form-row px-0");
        builder.OpenComponent<SfCheckBox<bool?>>(2);
        builder.AddAttribute(3, "Checked", CurrentValue);
        builder.AddAttribute(4, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<bool?>>(this, OnValueChanged));
        builder.AddAttribute(5, "Label", Text);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
