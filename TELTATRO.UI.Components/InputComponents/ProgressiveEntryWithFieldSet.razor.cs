/*
 * Renders a labelled input described by a text field definition, followed by a fieldset whose
 * content appears or disappears depending on what has been typed. The input's text is kept in a
 * private string through the change binder. A visibility flag is set in two places: on every
 * keystroke when a minimum length is given, and on blur from the stored text and the definition's
 * maximum length. The flag is passed to FieldSet as its Visible parameter, so the content is not
 * rendered at all while it is false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TELTATRO.UI.Core.Model.FieldDefinitions;

namespace TELTATRO.UI.Components.InputComponents
{
    public class ProgressiveEntryWithFieldSet : ComponentBase
    {
        [Parameter]
        public TextFieldDefinition InputParameter { get; set; } = default!;

        [Parameter]
        public RenderFragment FieldSetContent { get; set; } = default!;

        [Parameter]
        public int? ShowFieldSetWhenMinLengthOnInputParameter { get; set; }

        /// <summary>
        /// Applies only to number inputs with a positive MaxLength, giving a pattern for an
        /// optionally signed decimal. It is used only when the definition's RegexPattern is null;
        /// otherwise the result is an empty string.
        /// </summary>
        private string? DefaultPatternSpec =>
            (InputParameter.InputType == Core.Model.DataInputType.Number && InputParameter.MaxLength.GetValueOrDefault() > 0)
                ? @"/^-?\d+\.?\d*$/"
                : string.Empty;

        /// <summary>
        /// Blocks further keys once the field is full; for example, a MaxLength of 4 gives
        /// "if(this.value.length==4) return false;".
        /// </summary>
        private string? OnKeyPress =>
            (InputParameter.InputType == Core.Model.DataInputType.Number && InputParameter.MaxLength.GetValueOrDefault() > 0)
                ? $"if(this.value.length=={InputParameter.MaxLength.GetValueOrDefault()}) return false;"
                : string.Empty;

        /// <summary>
        /// Gets or sets the visibility state of the fieldset
        /// </summary>
        private bool _isFieldSetVisible;

        /// <summary>
        /// Gets or sets the value of the target control
        /// </summary>
        private string? _value = null;

        private void OnBlur(FocusEventArgs args)
        {
            // Without a maximum length, any non-empty text shows the fieldset.
            _isFieldSetVisible = !string.IsNullOrEmpty(_value);

            if(InputParameter.MaxLength.HasValue)
            {
                // With a maximum length, the text must reach it; for example, a MaxLength of 5
                // with "123" keeps the fieldset hidden.
                _isFieldSetVisible = _value != null && _value.Length >= InputParameter.MaxLength.Value;
            }
        }

        private void OnInput(ChangeEventArgs args)
        {
            // This reads the live text from the event instead of _value, because the binder
            // updates _value only on change.
            if (ShowFieldSetWhenMinLengthOnInputParameter.HasValue)
            {
                // A null or non-string value counts as empty, so it has a length of 0.
                var tempValue = args.Value as string ?? string.Empty;
                _isFieldSetVisible = tempValue.Length >= ShowFieldSetWhenMinLengthOnInputParameter.Value;
            }
        }

        #region Render content
#nullable disable
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "form-group");
            __builder.OpenElement(2, "label");
            __builder.AddAttribute(3, "id", "label-" + InputParameter.FieldName);
            __builder.AddAttribute(4, "for", InputParameter.FieldName);
            __builder.AddContent(5, InputParameter.FieldName);
            __builder.CloseElement();
            __builder.AddMarkupContent(6, "\n        ");
            __builder.OpenElement(7, "input");
            __builder.AddAttribute(8, "type", InputParameter.InputType.ToString().ToLower());
            __builder.AddAttribute(9, "class", "form-control");
            __builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            __builder.AddAttribute(11, "id", InputParameter.FieldName);
            __builder.AddAttribute(12, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
            __builder.AddAttribute(13, "pattern", InputParameter.RegexPattern ?? DefaultPatternSpec);
            __builder.AddAttribute(14, "onkeypress", OnKeyPress);
            __builder.AddAttribute(15, "maxlength", InputParameter.MaxLength);
            __builder.AddAttribute(16, "value", _value);
            // The binder writes the browser's text back into _value. SetUpdatesAttributeName marks
            // "value" as the attribute this event keeps in step.
            __builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder(this, __value => _value = __value, _value));
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(18, "\n     ");
            __builder.OpenComponent<FieldSet>(19);
            __builder.AddAttribute(20, "Visible", _isFieldSetVisible);
            __builder.AddAttribute(21, "HeaderText", (string)null);
            __builder.AddAttribute(22, "ContentTemplate", (RenderFragment)((__builder2) => {
                __builder2.AddContent(23, FieldSetContent);
            }));
            __builder.CloseComponent();
        }
#nullable restore 
        #endregion
    }
}
