// Stand-in for Syncfusion's date picker (the product is not available here): a date input limited
// to Min..Max whose change raises ValueChanged with the picked date.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Calendars
{
    public class SfDatePicker<TValue> : ComponentBase
    {
        private const string IsoDate = "yyyy-MM-dd";

        [Parameter] public string ID { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        /// <summary>
        /// Ignored in this stub: no day, month and year mask is ever drawn, whereas Syncfusion's
        /// picker shows one when this is set.
        /// </summary>
        [Parameter] public bool EnableMask { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string Placeholder { get; set; }
        /// <summary>
        /// The browser shows a date input in the reader's own format, so this one is not applied.
        /// </summary>
        [Parameter] public string Format { get; set; }
        [Parameter] public DateTime Min { get; set; }
        [Parameter] public DateTime Max { get; set; }
        [Parameter] public bool Readonly { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool ShowClearButton { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"e-datepicker {CssClass}".Trim());
            builder.AddAttribute(2, "style", $"width: {Width}");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "date");
            builder.AddAttribute(5, "id", ID);
            // Only a DateTime or DateTime? value is written; Syncfusion's picker also accepts
            // DateTimeOffset, which this stub shows as an empty input.
            builder.AddAttribute(6, "value", (Value as DateTime?)?.ToString(IsoDate, CultureInfo.InvariantCulture));
            builder.AddAttribute(7, "min", Min.ToString(IsoDate, CultureInfo.InvariantCulture));
            builder.AddAttribute(8, "max", Max.ToString(IsoDate, CultureInfo.InvariantCulture));
            builder.AddAttribute(9, "placeholder", Placeholder);
            builder.AddAttribute(10, "readonly", Readonly);
            builder.AddAttribute(11, "disabled", !Enabled);
            builder.AddAttribute(12, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Pick((string)e.Value)));
            builder.CloseElement();
            if (ShowClearButton)
            {
                builder.OpenElement(13, "button");
                builder.AddAttribute(14, "type", "button");
                builder.AddAttribute(15, "class", "e-clear-icon");
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, () => Pick(null)));
                builder.AddContent(17, "×");
                builder.CloseElement();
            }
            builder.AddContent(18, ChildContent);
            builder.CloseElement();
        }

        private Task Pick(string text)
        {
            Value = DateTime.TryParseExact(text, IsoDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                ? (TValue)(object)date
                : default;
            return ValueChanged.InvokeAsync(Value);
        }
    }

    /// <summary>
    /// The mask's day, month and year placeholders; the date input shows its own.
    /// </summary>
    public class DatePickerMaskPlaceholder : ComponentBase
    {
        [Parameter] public string Day { get; set; }
        [Parameter] public string Month { get; set; }
        [Parameter] public string Year { get; set; }
    }
}
