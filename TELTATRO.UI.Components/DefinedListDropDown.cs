using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.Common.Logging;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.UI.Core.Model;
using System.Linq;
using Syncfusion.Blazor.DropDowns;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace TELTATRO.UI.Components
{
    /// <summary>
    /// Dropdown built on a native select element for one defined list. Options carry the item ID,
    /// and the bound value is set to the chosen DefinedListItem.
    /// </summary>
    public class DefinedListDropDown : InputComponents.InputFieldBase<object>
    {
        #region "Parameters"

        /// <summary>
        /// Logger injected
        /// </summary>   
        [Inject] public IEventLogger EventLogger { get; set; }

        /// <summary>
        /// Data List Query Searching tool
        /// </summary>
        [Inject] public IDataListQuery DataListQuery { get; set; }

        /// <summary>
        /// DataStore name where data is hosted
        /// </summary>
        [Parameter, EditorRequired]
        public string DataStoreName { get; set; }

        /// <summary>
        /// Defined list type name
        /// Will throw exceptions if missing
        /// </summary>
        [Parameter]
        public string DefinedListType { get; set; }

        /// <summary>
        /// Derived dropdowns can override this to false to allow no DefinedListType. In that case
        /// no query runs and the list stays empty.
        /// </summary>
        protected virtual bool RequireDefinedListType { get { return true; } }

        /// <summary>
        /// Event for when the selected item is changed!
        /// </summary>
        [Parameter]
        public EventCallback<DefinedListItem> SelectedItemChanged { get; set; }

        /// <summary>
        /// Will show a placeholder text for when theres nothing selected.
        /// NOTE: Not mandatory! Will disable the placeholder option!
        /// </summary>
        [Parameter]
        public string PlaceHolderText { get; set; }

        /// <summary>
        /// parameter to set if dropdown should load items on first render
        /// : used to prevent unnecessary queries when dropdown
        /// </summary>
        [Parameter]
        public bool DoNotLoadDropDownItemsOnRender { get; set; }

        /// <summary>
        /// Flags the element as disabled, and does not allow editing of the value
        /// </summary>
        protected virtual bool IsDisabled { get { return false; } }
        #endregion

        #region "Backed vars"
        /// <summary>
        /// Items built from the DB to show as selection
        /// </summary>
        protected List<DefinedListItem> Items { get; set; }

        /// <summary>
        /// Name of the defined lists Datalist
        /// </summary>
        private readonly string _dataListName = "DefinedList";
        #endregion

        /// <summary>
        /// Ctor
        /// </summary>
        public DefinedListDropDown()
        {
            Items = new();
        }
        private List<Func<DefinedListItem, Task>> _additionalItemChangedHandlers = new List<Func<DefinedListItem, Task>>();

        /// <summary>
        /// The last Value seen as a string. It is used to notice when the parent rebinds a
        /// different value.
        /// </summary>
        private string _newSelection;

        /// <summary>
        /// Set when Value changes. The next render that is not the first then reloads the items so
        /// that Selected matches the new value.
        /// </summary>
        private bool _reloadItemsOnSelectionChange = false;

        /// <summary>
        /// Blocks overlapping loads. A call made while a load is running returns without doing
        /// anything.
        /// </summary>
        private bool _isDataLoading = false;

        public override Task SetParametersAsync(ParameterView parameters)
        {
            if (parameters.TryGetValue<string>("DataStoreName", out var tenantCode))
            {
                if (tenantCode.IsNullOrEmpty()) throw new ArgumentNullException("DataStoreName");
            }
            else throw new ArgumentNullException("DataStoreName");

            if (RequireDefinedListType)
            {
                if (parameters.TryGetValue<string>("DefinedListType", out var definedListType))
                {
                    if (definedListType.IsNullOrEmpty()) throw new ArgumentNullException("DefinedListType");
                }
                else throw new ArgumentNullException("DefinedListType");
            }

            // Validation runs before the base call, so it reads the incoming parameters and not
            // the current property values.
            return base.SetParametersAsync(parameters);
        }

        protected override void OnParametersSet()
        {
            // Compares string forms of the value. A DefinedListItem value compares by its
            // ToString, not by DefinedListValue.
            if (Value?.ToString() != _newSelection)
            {
                _reloadItemsOnSelectionChange = true;
            }
            _newSelection = Value?.ToString();
        }

        /// <summary>
        /// Loads the dropdown options on first render
        /// </summary>
        /// <param name="firstRender"></param>
        /// <returns></returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // With DoNotLoadDropDownItemsOnRender set, the list stays empty until
                // RebuildDropDownOptions is called or Value changes.
                if (!DoNotLoadDropDownItemsOnRender)
                {
                    await RebuildDropDownOptions();
                }
            }
            else if (_reloadItemsOnSelectionChange)
            {
                // Cleared before the reload so the StateHasChanged inside the reload does not
                // start another reload.
                _reloadItemsOnSelectionChange = false;
                await RebuildDropDownOptions();
            }
        }

        private bool SelectionIsChanged()
        {
            var value = GetValue();
            // A null value never counts as changed.
            return value != null && value != Items.FirstOrDefault(x => x.Selected)?.DefinedListValue;
        }

        private string GetValue()
        {
            // After a user picks an option, Value holds the whole DefinedListItem, so its
            // DefinedListValue is used for matching.
            if (Value is DefinedListItem objectValue)
            {
                return objectValue.DefinedListValue;
            }
            return Value?.ToString();
        }

        /// <summary>
        /// Queries the DB and decides what OPTIONS to show in this dropdown!
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task RebuildDropDownOptions()
        {
            if (_isDataLoading)
            {
                return;
            }

            _isDataLoading = true;

            try
            {                
                Items = new();

                // Get list type on the query:
                // Load a list type from DB filtered by DefinedListType
                var itemsRaw = string.IsNullOrWhiteSpace(DefinedListType)
                            ? Array.Empty<IDictionary<string, object>>()
                            : await DataListQuery.GetByFieldValue(DataStoreName!, _dataListName, "DefinedListType", DefinedListType);

                // Unlike the combo box, a null query result is not checked here. It throws and is
                // handled as a load error.
                if (itemsRaw.Any())
                {
                    string value = GetValue();

                    foreach (var definedListItem in itemsRaw)
                    {
                        // Check selected items
                        bool isSelected = value == definedListItem.GetSafeStringValue("DefinedListValue");

                        bool isDefaultValue = definedListItem.GetSafeBooleanValue("DefinedListDefault") ?? false;

                        // The default item is chosen only while no value is bound.
                        Items.Add(new DefinedListItem
                        {
                            ID = definedListItem.GetSafeStringValue("_id"),
                            DefinedListValue = definedListItem.GetSafeStringValue("DefinedListValue"),
                            DefinedListDescription = definedListItem.GetSafeStringValue("DefinedListDescription"),
                            DefinedListType = definedListItem.GetSafeStringValue("DefinedListType"),
                            DefinedListDefault = isDefaultValue,
                            DefinedListSort = definedListItem.GetSafeIntValue("DefinedListSort"),
                            Selected = (isSelected || (isDefaultValue && string.IsNullOrWhiteSpace(value))),
                        });
                    }


                    // Only DefinedListSort orders the items. Rows with equal sort keep their query
                    // order.
                    Items = Items.OrderBy(x => x.DefinedListSort).ToList();

                    if (Items.Exists(i => i.Selected))
                    {
                        this.IsRequired = false;
                    }
                    else
                    {
                        bool hasPlaceHolder = !string.IsNullOrWhiteSpace(PlaceHolderText);
                        if (!hasPlaceHolder)
                        {
                            // With no selection and no placeholder, a blank first option is added
                            // so the select does not show a real item as chosen.
                            Items.Insert(0, new DefinedListItem { });
                        }                           
                    }
                }

                // This is called here because it caused a bug in the OnValueChanged event handler
                var selectedItem = Items.FirstOrDefault(x => x.Selected);
                if (selectedItem != null)
                {
                    await InvokeSelectedItemChanged(selectedItem);
                }             
            }
            catch (SimpleFriendlyException fex)
            {
                EventLogger.AddToErrorLog(fex);
                await OnException.InvokeAsync(fex);
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex);
                await OnException.InvokeAsync(ex);
            }
            finally
            {
                // Cleared even when an error occurs, so a later load can still run.
                _isDataLoading = false;
            }

            // Rerenders after each completed load, including a failed one, so the options reflect
            // the current Items.
            StateHasChanged();
        }

        /// <summary>
        /// Internal method to invoke the SelectedItemChanged event callback
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task InvokeSelectedItemChanged(DefinedListItem item)
        {
            await SelectedItemChanged.InvokeAsync(item);

            foreach (var h in _additionalItemChangedHandlers)
                await h(item);
        }

        internal void AddItemChangedHandler(Func<DefinedListItem, Task> handler)
        {
            _additionalItemChangedHandlers.Add(handler);
        }

        protected override async Task OnValueChanged(ChangeEventArgs e)
        {
            // Option values are item IDs, so the match is on ID. The blank option has no ID, and
            // picking it can set CurrentValue to null.
            var selectedItem = Items.FirstOrDefault(x => x.ID == (string)e.Value);
            CurrentValue = selectedItem;
            await InvokeSelectedItemChanged(selectedItem);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Start a large HTML input control, with a select dropdown
            builder.OpenElement(0, "select");

            // Set its ID for javascript stuff
            builder.AddAttribute(1, "id", ID);            

            // Add the input CSS classes, such as the field name, and then the model validation CSS stuff
            builder.AddAttribute(2, "class", GetInputCssClass());

            // Attach it's ON CHANGE code!
            builder.AddAttribute(3, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnValueChanged));

            if (IsDisabled)
            {
                builder.AddAttribute(4, "disabled", "disabled");
            }

            // Check if anything has default selection
            bool hasAnySelected = Items.Exists(i => i.Selected);

            // Do we have a placeholder text?
            if (!string.IsNullOrWhiteSpace(PlaceHolderText))
            {
                // Empty placeholder 
                builder.OpenElement(5, "option");
                // The placeholder is disabled and hidden only when real items exist. While the
                // list is empty, it stays visible as the only option.
                builder.AddAttribute(6, "value", (string)null);
                builder.AddAttribute(7, "disabled", Items.Any());
                builder.AddAttribute(8, "selected", !hasAnySelected);
                builder.AddAttribute(9, "hidden", Items.Any());
                builder.AddContent(10, PlaceHolderText);
                builder.CloseElement();
            }


            //////////////////////////
            // Load Each Defined List item as OPTION
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    // Sequence numbers 5 to 8 repeat the placeholder's numbers. Blazor tells them
                    // apart by their order among the siblings.
                    builder.OpenElement(5, "option");
                    builder.AddAttribute(6, "value", item.ID);
                    builder.AddAttribute(7, "selected", item.Selected);
                    builder.AddContent(8, item.DefinedListDescription);
                    builder.CloseElement();
                }
            }

            //////////////////////
            // Close the dropdown element
            builder.CloseElement();
        }

        protected override bool TryParseValueFromString(string value, out object result)
        {
            // Values come from option IDs through OnValueChanged, so string parsing never runs
            // here.
            throw new InvalidOperationException("Converting from string is not supported for dropdowns!");
        }
    }
}
