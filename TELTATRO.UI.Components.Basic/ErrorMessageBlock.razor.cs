/*
 * Renders a red alert only when ErrorMessage has text. With no FriendlyMessage the alert holds
 * just the error text. Otherwise it holds two paragraphs: the friendly text, then the error
 * prefixed with "ERROR: ".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.UI.Components.Basic;

public class ErrorMessageBlock : ComponentBase
{
    [Parameter] public string? FriendlyMessage { get; set; }

    [Parameter] public string? ErrorMessage { get; set; } = null;
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // A null or empty ErrorMessage renders nothing at all, even when FriendlyMessage is set.
        if (!string.IsNullOrEmpty(ErrorMessage))
        {
            if (string.IsNullOrEmpty(FriendlyMessage))
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "alert alert-danger");
                __builder.AddContent(2, ErrorMessage);
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "alert alert-danger");
                __builder.OpenElement(5, "p");
                // The cast to MarkupString makes Blazor insert FriendlyMessage as raw HTML.
                // ErrorMessage, added as a plain string below, is HTML-encoded instead.
                __builder.AddContent(6, (MarkupString)FriendlyMessage);
                __builder.CloseElement();
                __builder.AddMarkupContent(7, "\n            ");
                __builder.OpenElement(8, "p");
                __builder.AddContent(9, "ERROR: ");
                __builder.AddContent(10, ErrorMessage);
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }
}
