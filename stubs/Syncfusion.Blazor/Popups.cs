// Stand-in for Syncfusion's dialog (the product is not available here): dialog markup drawn while
// Visible; its close icon hides it and raises VisibleChanged.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Popups
{
    public class SfDialog : ComponentBase
    {
        [Parameter] public string ID { get; set; }
        /// <summary>
        /// IsModal only adds a class in this stub; Syncfusion's modal dialog also covers the page
        /// with an overlay.
        /// </summary>
        [Parameter] public bool IsModal { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public bool ShowCloseIcon { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible) return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", IsModal ? "e-dlg-container e-dlg-modal" : "e-dlg-container");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "id", ID);
            builder.AddAttribute(4, "class", "e-dialog");
            builder.AddAttribute(5, "role", "dialog");
            builder.AddAttribute(6, "style", $"width: {Width}; height: {Height}");
            if (ShowCloseIcon)
            {
                builder.OpenElement(7, "button");
                builder.AddAttribute(8, "type", "button");
                builder.AddAttribute(9, "class", "e-dlg-closeicon-btn");
                builder.AddAttribute(10, "aria-label", "Close");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create(this, Close));
                builder.AddContent(12, "×");
                builder.CloseElement();
            }
            builder.AddContent(13, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Only the close icon hides the dialog in this stub; Syncfusion's dialog also closes on
        /// Escape unless CloseOnEscape is turned off.
        /// </summary>
        private Task Close()
        {
            Visible = false;
            return VisibleChanged.InvokeAsync(false);
        }
    }

    public class DialogTemplates : ComponentBase
    {
        [Parameter] public RenderFragment Header { get; set; }
        [Parameter] public RenderFragment Content { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-dlg-header");
            builder.AddContent(2, Header);
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "e-dlg-content");
            builder.AddContent(5, Content);
            builder.CloseElement();
        }
    }

    public class DialogButtons : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-footer-content");
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }
    }

    public class DialogButton : ComponentBase
    {
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public string Content { get; set; }
        [Parameter] public bool IsPrimary { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", IsPrimary ? "e-btn e-primary" : "e-btn");
            builder.AddAttribute(3, "onclick", OnClick);
            builder.AddContent(4, Content);
            builder.CloseElement();
        }
    }
}
