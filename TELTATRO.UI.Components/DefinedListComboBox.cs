/*
 * Renders an HTML select whose options are records of one list type, read from a named data store
 * through IDataListQuery. SetParametersAsync checks the required parameters before the base class
 * applies them. After the first render, RebuildComboBoxOptions queries the "DefinedList" list,
 * builds items sorted by DefinedListSort, marks the selected one and announces it. Browser changes
 * go through OnValueChanged, which stores the matching item and raises the same announcement.
 * Listeners are SelectedItemChanged plus handlers added through AddItemChangedHandler, which the
 * child components use to reload their own options when this one changes.
 */
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.UI.Components.InputComponents;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.Common;
using TELTATRO.Common.Logging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Core.Model;

namespace TELTATRO.UI.Components
{

    /// <summary>
    /// The bound value is typed as object, so it can hold a DefinedListItem set in OnValueChanged.
    /// </summary>
    public class DefinedListComboBox : InputFieldBase<object>
    {
        [Inject]
        public IEventLogger EventLogger { get; set; }

        [Inject]
        public IDataListQuery DataListQuery { get; set; }

        [Parameter]
        [EditorRequired]
        public string DataStoreName { get; set; }
        [Parameter]
        public string DefinedListType { get; set; }

        /// <summary>
        /// Subclasses return false so DefinedListType may be absent at parameter time; the child
        /// components compute it from the parent's selection instead.
        /// </summary>
        protected virtual bool RequireDefinedListType => true;

        [Parameter]
        public EventCallback<DefinedListItem> SelectedItemChanged { get; set; }
        [Parameter]
        public string PlaceHolderText { get; set;}
        /// <summary>
        /// When true, the first render does not query, and options appear only after some caller
        /// invokes RebuildComboBoxOptions.
        /// </summary>
        [Parameter]
        public Boolean DoNotLoadDropDownItemsOnRender { get; set; }

        /// <summary>
        /// Data list read inside DataStoreName; its records are filtered on their DefinedListType
        /// field.
        /// </summary>
        private readonly string _dataListName = "DefinedList";

        /// <summary>
        /// Gets a value indicating whether this instance is disabled.
        /// 
        /// That means whether the user can change the current selected
        /// value or cannot.
        /// </summary>
        protected virtual bool IsDisabled => false;

        protected List<DefinedListItem> Items { get; set; }

        /// <summary>
        /// Extra handlers run after SelectedItemChanged, in the order they were added; the code
        /// here only adds to this list.
        /// </summary>
        private List<Func<DefinedListItem, Task>> _additionalItemChangedHandlers = new List<Func<DefinedListItem, Task>>();

        public DefinedListComboBox()
        {
            Items = new List<DefinedListItem>();
        }

        /// <summary>
        /// An absent or empty DataStoreName throws ArgumentNullException, as does DefinedListType
        /// unless a subclass turns RequireDefinedListType off.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            if (parameters.TryGetValue<string>(nameof(DataStoreName), out var DataStoreValue))
            {
                if (DataStoreValue.IsNullOrEmpty())
                {
                    throw new ArgumentNullException(nameof(DataStoreName));
                }
            }
            else
            {
                throw new ArgumentNullException(nameof(DataStoreName));
            }

            if (RequireDefinedListType)
            {
                if (parameters.TryGetValue<string>(nameof(DefinedListType), out var DefinedListTypeValue))
                {
                    if (DefinedListTypeValue.IsNullOrEmpty())
                    {
                        throw new ArgumentNullException(nameof(DefinedListType));
                    }
                }
                else
                {
                    throw new ArgumentNullException(nameof(DefinedListType));
                }
            }

            return base.SetParametersAsync(parameters);
        }

        /// <summary>
        /// Options load once, after the first render; later reloads need an explicit
        /// RebuildComboBoxOptions call.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                if (!DoNotLoadDropDownItemsOnRender)
                {
                    //load dropdown items
                    await RebuildComboBoxOptions();
                }
            }
        }

        public async Task RebuildComboBoxOptions()
        {
            try
            {
                // Items is replaced first, so options from an earlier list type never survive a
                // rebuild.
                Items = new List<DefinedListItem>();

                // A blank type skips the query and yields no options, which is how an unbound
                // child ends up empty.
                var itemsRaw = string.IsNullOrWhiteSpace(DefinedListType)
                    ? Array.Empty<IDictionary<string, object>>()
                    : await DataListQuery.GetByFieldValue(DataStoreName, _dataListName, "DefinedListType", DefinedListType);

                if(itemsRaw != null && itemsRaw.Any())
                {
                    bool isSelected;
                    foreach (IDictionary<string, object> definedListItem in itemsRaw)
                    {
                        isSelected = false;

                        // An item counts as selected when the bound value's string form equals its
                        // DefinedListValue.
                        if (Value?.ToString() == SafeDictionaryValues.GetSafeStringValue(definedListItem, "DefinedListValue"))
                        {
                            isSelected = true;
                        }

                        // The default item is chosen only while no value is bound.
                        bool isDefaultValue = SafeDictionaryValues.GetSafeBooleanValue(definedListItem, "DefinedListDefault") ?? false;

                        Items.Add(new DefinedListItem
                        {
                            ID = SafeDictionaryValues.GetSafeStringValue(definedListItem, "_id"),
                            DefinedListValue = SafeDictionaryValues.GetSafeStringValue(definedListItem, "DefinedListValue"),
                            DefinedListDescription = SafeDictionaryValues.GetSafeStringValue(definedListItem, "DefinedListDescription"),
                            DefinedListType = SafeDictionaryValues.GetSafeStringValue(definedListItem, "DefinedListType"),
                            DefinedListDefault = isDefaultValue,
                            DefinedListSort = SafeDictionaryValues.GetSafeIntValue(definedListItem, "DefinedListSort"),

                            Selected = isSelected || (isDefaultValue && string.IsNullOrWhiteSpace(Value?.ToString()))
                        });
                    }

                    // OrderBy is stable, so items with equal DefinedListSort keep query order;
                    // sorts 2, 1, 2 become 1, 2, 2.
                    Items = Items.OrderBy(x => x.DefinedListSort).ToList();

                    // When an item is selected, IsRequired is cleared. Otherwise a blank item
                    // heads the list, unless a placeholder option will be rendered in its place.
                    if (Items.Exists(i => i.Selected))
                    {
                        IsRequired = false;
                    }
                    else
                    {
                        var hasPlaceHolder = !string.IsNullOrWhiteSpace(PlaceHolderText);
                        if (!hasPlaceHolder)
                        {
                            Items.Insert(0, new DefinedListItem());
                        }
                    }
                }

                // Only the first selected item is announced. With none selected, listeners are not
                // called, so a bound child keeps its previous list.
                var selectedItem = Items.FirstOrDefault(x => x.Selected);

                if(selectedItem != null)
                {
                    //fire the SelectedItemChanged event
                    await InvokeSelectedItemChanged(selectedItem);
                }
            }
            catch (SimpleFriendlyException fex)
            {
                // Errors are logged and passed to OnException; the component still re-renders
                // afterwards with whatever Items holds.
                EventLogger.AddToErrorLog(fex, LogMetaData.None);
                await OnException.InvokeAsync(fex);
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex, LogMetaData.None);
                await OnException.InvokeAsync(ex);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Invokes the SelectedItemChanged callback Event, and all additional registered event callbacks
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task InvokeSelectedItemChanged(DefinedListItem item)
        {
            // Each handler is awaited in turn, so a child's rebuild finishes before the next
            // handler runs.
            await SelectedItemChanged.InvokeAsync(item);

            foreach (var h in _additionalItemChangedHandlers)
            {
                await h(item);
            }
        }

        /// <summary>
        /// Binds the item changed handler of another defined list comx box to this instance.
        /// An event handler which is registered here will also be called on change of the selected item of this instance.
        /// </summary>
        /// <param name="handler">The handler function to call on selected item changed on this instance.</param>
        internal void AddItemChangedHandler(Func<DefinedListItem, Task> handler)
        {
            _additionalItemChangedHandlers.Add(handler);
        }

        protected override async Task OnValueChanged(ChangeEventArgs e)
        {
            // Option values are item IDs. An ID not found in Items gives null, which is stored as
            // the value and passed to listeners, so bound children empty and disable.
            var selectedItem = Items.FirstOrDefault(x => x.ID == (string)e.Value);
            CurrentValue = selectedItem;

            //fire the SelectedItemChanged event
            await InvokeSelectedItemChanged(selectedItem);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "select");
            builder.AddAttribute(1, "id", this.ID);
            builder.AddAttribute(2, "class", GetInputCssClass());
            builder.AddAttribute(3, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnValueChanged));

            if (this.IsDisabled)
            {
                builder.AddAttribute(4, "disabled", "disabled");
            }

            // Decides whether the placeholder option is shown as the selected option.
            var isSelectedItemSet = Items.Exists(i => i.Selected);

            // While Items is empty the placeholder stays visible and choosable; once items exist
            // it is hidden and disabled, and it is selected only when no item is.
            if (!string.IsNullOrWhiteSpace(this.PlaceHolderText))
            {
                builder.OpenElement(5, "option");
                builder.AddAttribute(6, "value", (string)null);
                builder.AddAttribute(7, "disabled", Items.Any());
                builder.AddAttribute(8, "selected", !isSelectedItemSet);
                builder.AddAttribute(9, "hidden", Items.Any());

                builder.AddContent(10, this.PlaceHolderText);

                builder.CloseElement();
            }

            if (Items != null)
            {
                foreach (var item in Items)
                {
                    // Item options reuse the sequence numbers 5 to 8 of the placeholder, and each
                    // is marked selected from its Selected flag.
                    builder.OpenElement(5, "option");
                    builder.AddAttribute(6, "value", item.ID);
                    builder.AddAttribute(7, "selected", item.Selected);

                    builder.AddContent(8, item.DefinedListDescription);

                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The value is set from item objects in OnValueChanged and is never parsed from text, so
        /// any string conversion throws.
        /// </summary>
        protected override bool TryParseValueFromString(string value, out object result)
        {
            throw new InvalidOperationException("Converting from string is not supported for dropdowns!");
        }
    }
}
