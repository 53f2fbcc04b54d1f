// Stand-in for Syncfusion's check box (the product is not available here): a plain checkbox whose
// change raises ValueChange.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Buttons
{
    public class ChangeEventArgs<TChecked>
    {
        public TChecked Checked { get; set; }
    }

    /// <summary>
    /// Unlike Syncfusion's SfCheckBox, this stub has no CheckedChanged callback, so Checked cannot
    /// be two-way bound and changes reach a parent only through ValueChange.
    /// </summary>
    public class SfCheckBox<TChecked> : ComponentBase
    {
        [Parameter] public TChecked Checked { get; set; }
        [Parameter] public EventCallback<ChangeEventArgs<TChecked>> ValueChange { get; set; }
        [Parameter] public string Label { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "e-checkbox-wrapper");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "checkbox");
            builder.AddAttribute(4, "checked", Checked is true);
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            builder.CloseElement();
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "e-label");
            builder.AddContent(8, Label);
            builder.CloseElement();
            builder.CloseElement();
        }

        private Task OnChange(ChangeEventArgs e)
        {
            Checked = (TChecked)(object)Convert.ToBoolean(e.Value);
            return ValueChange.InvokeAsync(new ChangeEventArgs<TChecked> { Checked = Checked });
        }
    }
}
