using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TELTATRO.UI.Core.Model;

namespace TELTATRO.UI.Components.InputComponents
{
    /// <summary>
    /// Input control for entring most regular text fields
    /// </summary>
    public class TextField : InputFieldBase<object>
    {
        /// <summary>
        /// The data input type
        /// </summary>
        [Parameter]
        public DataInputType HtmlInputType { get; set; }

        /// <summary>
        /// Minimum number of characters in the content
        /// </summary>
        [Parameter]
        public decimal? MinLength { get; set; }

        /// <summary>
        /// Maximum number of characters in the content
        /// </summary>
        [Parameter]
        public decimal? MaxLength { get; set; }

        /// <summary>
        /// Validation pattern 
        /// </summary>
        [Parameter]
        public string Pattern { get; set; } = default!;

        /// <summary>
        /// Render the main content that will be sent to the browser
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This follows the same sequence layout as NumberField, with length limits in place of
            // numeric bounds.
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", HtmlInputType.ToString().ToLower());
            builder.AddAttribute(2, "id", ID);
            builder.AddAttribute(3, "class", GetInputCssClass());
            builder.AddAttribute(4, "value", CurrentValueAsString);

            if (MinLength.HasValue)
            {
                builder.AddAttribute(5, "minlength", MinLength);
            }

            if(MaxLength.HasValue)
            {
                builder.AddAttribute(6, "maxlength", MaxLength);
            }

            builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnValueChanged));

            // The pattern attribute is left out when it is empty, because an empty pattern would
            // only match empty text.
            if(!string.IsNullOrEmpty(Pattern))
            {
                builder.AddAttribute(8, "pattern", Pattern);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Tries to convert the string value received from the browser and assign it to the <paramref name="result" />
        /// </summary>
        /// <param name="value">The value to be converted to target datatype</param>
        /// <param name="result">The result of the converted value</param>
        /// <returns>True if successfully converted</returns>
        protected override bool TryParseValueFromString(string? value, out object? result)
        {
            // Text is stored exactly as typed, with no trimming and no check against the pattern
            // or the length limits.
            result = value;

            return true;
        }
    }
}
