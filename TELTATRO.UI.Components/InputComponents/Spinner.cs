/*
 * Builds a status row by hand: a small spinning span followed by Text, or no markup at all while
 * Show is false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.UI.Components.InputComponents
{
    /// <summary>
    /// Busy marker with a short text, shown while Show is set.
    /// </summary>
    public class Spinner : ComponentBase
    {
        [Parameter] public bool Show { get; set; }

        [Parameter] public string Text { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Show) return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center");
            builder.AddAttribute(2, "role", "status");
            // The fixed spinner span goes in as raw markup, while Text below is added as content
            // and so is HTML-encoded.
            builder.AddMarkupContent(3, "<span class=\"spinner-border spinner-border-sm mr-2\"></span>");
            builder.AddContent(4, Text);
            builder.CloseElement();
        }
    }
}
