// Stand-in for Syncfusion's spinner (the product is not available here): a busy marker with its
// label, drawn while Visible.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Spinner
{
    public enum SpinnerType
    {
        Bootstrap
    }

    public class SfSpinner : ComponentBase
    {
        [Parameter] public SpinnerType Type { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible) return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-spinner-pane e-spin-show");
            builder.AddAttribute(2, "role", "status");
            builder.AddContent(3, Label);
            builder.CloseElement();
        }
    }
}
