// Stand-in for Syncfusion's drop-down controls (the product is not available here): a drop-down
// list renders a select, a combo box a text input with a datalist, a multi-select a select with
// several choices. Items are read through the Text / Value / GroupBy field names given by the
// field settings; the item and group templates fill the options; the value events are raised
// from the DOM's change event.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.DropDowns
{
    public class ChangeEventArgs<TValue, TItem>
    {
        public TValue Value { get; set; }

        public TItem ItemData { get; set; }
    }

    public class MultiSelectChangeEventArgs<TValue>
    {
        public TValue Value { get; set; }
    }

    public class ComposedItemModel<T>
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// Only Default exists in this stub; Syncfusion's VisualMode also offers Box, Delimiter and
    /// CheckBox.
    /// </summary>
    public enum VisualMode
    {
        Default
    }

    /// <summary>
    /// What the settings, template and event children hand to the control they sit in.
    /// </summary>
    public interface IDropDownHost
    {
        void SetFields(string text, string value, string groupBy);

        void SetTemplates(object itemTemplate, object groupTemplate);

        void SetValueChange(Func<object, Task> handler);

        void Refresh();
    }

    public abstract class DropDownBase<TValue, TItem> : ComponentBase, IDropDownHost
    {
        private string _textField = "Text", _valueField = "Value", _groupByField;
        private RenderFragment<TItem> _itemTemplate;
        private RenderFragment<ComposedItemModel<TItem>> _groupTemplate;
        protected Func<object, Task> ValueChangeHandler;

        [Parameter] public string ID { get; set; }
        [Parameter] public IEnumerable<TItem> DataSource { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string CssClass { get; set; }
        /// <summary>
        /// AllowFiltering is accepted and then ignored, so no search box is drawn, whereas
        /// Syncfusion's control filters its list as the user types.
        /// </summary>
        [Parameter] public bool AllowFiltering { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        public void SetFields(string text, string value, string groupBy) =>
            (_textField, _valueField, _groupByField) = (text ?? _textField, value ?? _valueField, groupBy);

        public void SetTemplates(object itemTemplate, object groupTemplate) =>
            (_itemTemplate, _groupTemplate) = ((RenderFragment<TItem>)itemTemplate, (RenderFragment<ComposedItemModel<TItem>>)groupTemplate);

        public void SetValueChange(Func<object, Task> handler) => ValueChangeHandler = handler;

        public void Refresh() => StateHasChanged();

        protected IEnumerable<TItem> Items => DataSource ?? [];

        protected string TextOf(TItem item) => Read(item, _textField);

        protected string ValueOf(TItem item) => Read(item, _valueField);

        private static string Read(TItem item, string field) =>
            item == null || field == null ? null : typeof(TItem).GetProperty(field)?.GetValue(item)?.ToString();

        protected async Task Raise(TValue value, object eventArgs)
        {
            Value = value;
            await ValueChanged.InvokeAsync(value);
            if (ValueChangeHandler != null) await ValueChangeHandler(eventArgs);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<IDropDownHost>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
            BuildControl(builder);
        }

        protected abstract void BuildControl(RenderTreeBuilder builder);

        /// <summary>
        /// Options in DataSource order; with a GroupBy field, each group starts with a disabled
        /// heading option.
        /// </summary>
        protected void BuildOptions(RenderTreeBuilder builder, Func<TItem, string> optionValue, Func<TItem, bool> isSelected)
        {
            foreach (var group in Items.GroupBy(i => _groupByField == null ? null : Read(i, _groupByField)))
            {
                if (group.Key != null)
                {
                    builder.OpenElement(10, "option");
                    builder.AddAttribute(11, "class", "e-list-group-item");
                    builder.AddAttribute(12, "disabled", true);
                    if (_groupTemplate != null) builder.AddContent(13, _groupTemplate(new ComposedItemModel<TItem> { Text = group.Key }));
                    else builder.AddContent(14, group.Key);
                    builder.CloseElement();
                }

                foreach (var item in group)
                {
                    builder.OpenElement(15, "option");
                    builder.AddAttribute(16, "value", optionValue(item));
                    builder.AddAttribute(17, "selected", isSelected(item));
                    if (_itemTemplate != null) builder.AddContent(18, _itemTemplate(item));
                    else builder.AddContent(19, TextOf(item));
                    builder.CloseElement();
                }
            }
        }
    }

    public class SfDropDownList<TValue, TItem> : DropDownBase<TValue, TItem>
    {
        protected override void BuildControl(RenderTreeBuilder builder)
        {
            var value = Value?.ToString();
            builder.OpenElement(0, "select");
            builder.AddAttribute(1, "id", ID);
            builder.AddAttribute(2, "class", $"e-dropdownlist {CssClass}".Trim());
            builder.AddAttribute(3, "disabled", !Enabled);
            builder.AddAttribute(4, "value", value);
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            if (!string.IsNullOrEmpty(Placeholder))
            {
                builder.OpenElement(6, "option");
                builder.AddAttribute(7, "value", "");
                builder.AddAttribute(8, "disabled", true);
                builder.AddAttribute(9, "selected", string.IsNullOrEmpty(value));
                builder.AddContent(10, Placeholder);
                builder.CloseElement();
            }
            BuildOptions(builder, ValueOf, item => ValueOf(item) == value);
            builder.CloseElement();
        }

        private Task OnChange(ChangeEventArgs e)
        {
            var item = Items.FirstOrDefault(i => ValueOf(i) == (string)e.Value);
            // Values pass through their text, so only a string TValue works in this stub;
            // Syncfusion's drop-down list also binds other value types such as int.
            var value = item == null ? default : (TValue)(object)ValueOf(item);
            return Raise(value, new ChangeEventArgs<TValue, TItem> { Value = value, ItemData = item });
        }
    }

    public class SfComboBox<TValue, TItem> : DropDownBase<TValue, TItem>
    {
        /// <summary>
        /// With AllowCustom (on unless turned off), typed text that is no item's text becomes the
        /// value as it is.
        /// </summary>
        [Parameter] public bool AllowCustom { get; set; } = true;
        [Parameter] public bool ShowClearButton { get; set; }

        protected override void BuildControl(RenderTreeBuilder builder)
        {
            var value = Value?.ToString();
            var listId = $"{ID ?? GetHashCode().ToString()}-options";
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "id", ID);
            builder.AddAttribute(2, "class", $"e-combobox {CssClass}".Trim());
            builder.AddAttribute(3, "list", listId);
            builder.AddAttribute(4, "disabled", !Enabled);
            builder.AddAttribute(5, "placeholder", Placeholder);
            builder.AddAttribute(6, "value", Items.Where(i => ValueOf(i) == value).Select(TextOf).FirstOrDefault() ?? value);
            builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            builder.CloseElement();
            if (ShowClearButton)
            {
                builder.OpenElement(8, "button");
                builder.AddAttribute(9, "type", "button");
                builder.AddAttribute(10, "class", "e-clear-icon");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create(this, () => Pick(null, default)));
                builder.AddContent(12, "×");
                builder.CloseElement();
            }
            builder.OpenElement(13, "datalist");
            builder.AddAttribute(14, "id", listId);
            BuildOptions(builder, TextOf, item => ValueOf(item) == value);
            builder.CloseElement();
        }

        private Task OnChange(ChangeEventArgs e)
        {
            var text = (string)e.Value;
            var item = Items.FirstOrDefault(i => TextOf(i) == text) ?? Items.FirstOrDefault(i => ValueOf(i) == text);
            if (item != null) return Pick(ValueOf(item), item);
            if (string.IsNullOrEmpty(text)) return Pick(null, default);
            // Text that matches nothing is taken only where custom values are allowed.
            return AllowCustom ? Pick(text, default) : Task.CompletedTask;
        }

        private Task Pick(string text, TItem item)
        {
            var value = text == null ? default : (TValue)(object)text;
            return Raise(value, new ChangeEventArgs<TValue, TItem> { Value = value, ItemData = item });
        }
    }

    public class SfMultiSelect<TValue, TItem> : DropDownBase<TValue, TItem>
    {
        /// <summary>
        /// EnableChangeOnBlur and Mode are ignored in this stub, so ValueChange follows every DOM
        /// change event. Syncfusion's multi-select, with EnableChangeOnBlur on, raises ValueChange
        /// when focus leaves, and it draws the chosen values according to Mode.
        /// </summary>
        [Parameter] public bool EnableChangeOnBlur { get; set; }
        [Parameter] public VisualMode Mode { get; set; }

        protected override void BuildControl(RenderTreeBuilder builder)
        {
            var values = (Value as IEnumerable<string>)?.ToList() ?? [];
            builder.OpenElement(0, "select");
            builder.AddAttribute(1, "id", ID);
            builder.AddAttribute(2, "multiple", true);
            builder.AddAttribute(3, "class", $"e-multiselect {CssClass}".Trim());
            builder.AddAttribute(4, "disabled", !Enabled);
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            if (!string.IsNullOrEmpty(Placeholder))
            {
                builder.OpenElement(6, "option");
                builder.AddAttribute(7, "disabled", true);
                builder.AddContent(8, Placeholder);
                builder.CloseElement();
            }
            BuildOptions(builder, ValueOf, item => values.Contains(ValueOf(item)));
            builder.CloseElement();
        }

        /// <summary>
        /// The browser reports the chosen values in list order.
        /// </summary>
        private Task OnChange(ChangeEventArgs e)
        {
            var picked = ((IEnumerable<object>)e.Value).OfType<string>().Where(v => v.Length > 0).ToArray();
            // The choice becomes a string array, so TValue must be string[] in this stub;
            // Syncfusion's multi-select also binds lists and other element types.
            var value = (TValue)(object)picked;
            return Raise(value, new MultiSelectChangeEventArgs<TValue> { Value = value });
        }
    }

    /// <summary>
    /// Base of the children that configure the control they sit in; the control draws again once
    /// a child has joined it.
    /// </summary>
    public abstract class DropDownPart : ComponentBase
    {
        [CascadingParameter] public IDropDownHost Host { get; set; }

        protected abstract void Apply();

        protected override void OnInitialized()
        {
            Apply();
            Host?.Refresh();
        }

        protected override void OnParametersSet() => Apply();
    }

    public class FieldSettingsBase : DropDownPart
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public string GroupBy { get; set; }

        protected override void Apply() => Host?.SetFields(Text, Value, GroupBy);
    }

    public class DropDownListFieldSettings : FieldSettingsBase;

    public class ComboBoxFieldSettings : FieldSettingsBase;

    public class MultiSelectFieldSettings : FieldSettingsBase;

    public class ComboBoxTemplates<TItem> : DropDownPart
    {
        [Parameter] public RenderFragment<TItem> ItemTemplate { get; set; }
        [Parameter] public RenderFragment<ComposedItemModel<TItem>> GroupTemplate { get; set; }

        protected override void Apply() => Host?.SetTemplates(ItemTemplate, GroupTemplate);
    }

    public class DropDownListEvents<TValue, TItem> : DropDownPart
    {
        [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

        protected override void Apply() => Host?.SetValueChange(args => ValueChange.InvokeAsync((ChangeEventArgs<TValue, TItem>)args));
    }

    public class ComboBoxEvents<TValue, TItem> : DropDownListEvents<TValue, TItem>;

    public class MultiSelectEvents<TValue, TItem> : DropDownPart
    {
        [Parameter] public EventCallback<MultiSelectChangeEventArgs<TValue>> ValueChange { get; set; }

        protected override void Apply() => Host?.SetValueChange(args => ValueChange.InvokeAsync((MultiSelectChangeEventArgs<TValue>)args));
    }
}
