using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.UI.Components.InputComponents
{
    /// <summary>
    /// Container used to house a group of control
    /// </summary>
    public class FieldSet : ComponentBase
    {
        /// <summary>
        /// Header text to be rendered as part of the container
        /// </summary>
        [Parameter]
        public string? HeaderText { get; set; }

        /// <summary>
        /// The content to be displayed in the container
        /// </summary>
        [Parameter]
        public RenderFragment? ContentTemplate { get; set; }

        /// <summary>
        /// The CSS classes to be applied to the HTML markup
        /// </summary>
        [Parameter]
        public string? ContainerCssClass { get; set; }

        /// <summary>
        /// Indicates if the container is visible or not
        /// </summary>
        [Parameter]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Render the main body of the control that will be sent to the browser
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
#nullable disable warnings
            // When the field set is hidden nothing is rendered, so the content template is removed
            // from the page rather than hidden with CSS.
            if (Visible)
            {
                __builder.OpenElement(0, "fieldset");
                __builder.AddAttribute(1, "class", ContainerCssClass);
                // The legend is left out for whitespace-only header text, so no empty caption is
                // drawn.
                if (!string.IsNullOrWhiteSpace(HeaderText))
                {
                    __builder.OpenElement(2, "legend");
                    __builder.AddContent(3, HeaderText);
                    __builder.CloseElement();
                }
                __builder.AddContent(4, ContentTemplate);
                __builder.CloseElement();
            }
#nullable restore
        }
    }
}
