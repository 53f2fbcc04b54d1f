/*
 * Renders two linked Syncfusion combo boxes that split one stored value of the form
 * "category_item" into a category choice and an item choice. On first render it loads the entries
 * of one defined list type from the data store and sorts them. It then looks for a preselected
 * entry and splits its value into the two selections, and derives the category options and, once a
 * category is set, the item options, both from each entry's group-by field. Picking a category
 * rebuilds the item options and clears the combined value. Picking an item joins both parts with
 * an underscore and raises ValueChanged, and errors while building options are logged and passed
 * to OnException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.UI.Core;
using TELTATRO.UI.Core.Model;
using Syncfusion.Blazor.DropDowns;
using Humanizer;
using Syncfusion.Blazor.Buttons;
using System.Linq.Expressions;

namespace TELTATRO.UI.Components
{
    /// <summary>
    /// Derived components can override RequireDefinedListType and GetInputCssClass; the option
    /// lists and the two selections are private state shared by the loading, binding and change
    /// handlers below.
    /// </summary>
    public class DualDefinedListComboBoxSF : ComponentBase
    {
        #region Injects
        [Parameter]
        public string ID { get; set; }

        [Inject]
        public Common.Logging.IEventLogger EventLogger { get; set; }

        /// <summary>
        /// Source of the entries, queried in RebuildComboBoxOptions with DataStoreName, the list
        /// name below and the DefinedListType filter.
        /// </summary>
        [Inject]
        public Core.DataAccess.IDataListQuery DataListQuery { get; set; }
        #endregion

        #region Parameters
        [Parameter]
        public bool IsRequired { get; set; }

        [Parameter]
        public string ValidationCssClasses { get; set; }

        [Parameter]
        public string ComboBox1ContainerClasses { get; set; }

        [Parameter]
        public string ComboBox2ContainerClasses { get; set; }

        [Parameter]
        public string CssClasses { get; set; }

        /// <summary>
        /// Checked on every parameter set in SetParametersAsync; an omitted, null or empty value
        /// throws ArgumentNullException.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public string DataStoreName { get; set; }

        /// <summary>
        /// The empty default never passes the check in SetParametersAsync, so the parent must pass
        /// a non-blank field name; that field's "category_item" text feeds both option lists.
        /// </summary>
        [Parameter]
        public string GroupByFieldName { get; set; } = string.Empty;

        [Parameter]
        public string DefinedListType { get; set; }

        [Parameter]
        public string PlaceHolder1Text { get; set; }

        /// <summary>
        /// Shown in the item box while no category is selected; PlaceHolder2TextAfter takes over
        /// once one is.
        /// </summary>
        [Parameter]
        public string PlaceHolder2TextBefore { get; set; }

        [Parameter]
        public string PlaceHolder2TextAfter { get; set; }

        /// <summary>
        /// Read for preselection only while the lists are built on first render, so a later Value
        /// from the parent does not move the selections.
        /// </summary>
        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        /// <summary>
        /// Receives every exception caught while building option lists, after it has been logged.
        /// </summary>
        [Parameter]
        public EventCallback<Exception> OnException { get; set; }

        #endregion

        #region Properties
        /// <summary>
        /// List name passed to the data query alongside DataStoreName and the DefinedListType
        /// filter.
        /// </summary>
        private readonly string _dataListName = "DefinedList";

        /// <summary>
        /// When an override returns false, DefinedListType is not required, and a blank type then
        /// simply loads no entries.
        /// </summary>
        protected virtual bool RequireDefinedListType => true;

        #endregion

        #region Life Cycle
        /// <summary>
        /// Every loaded entry in DefinedListSort order; both option lists are built from copies of
        /// these entries.
        /// </summary>
        private List<DefinedListItem> _allItems { get; set; } = new();
        private List<DefinedListItem> _items1 { get; set; } = new();
        /// <summary>
        /// Item options for the selected category only, rebuilt whenever the category changes.
        /// </summary>
        private List<DefinedListItem> _items2 { get; set; } = new();

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // Parameters are assigned before the checks, so when a check throws, the properties
            // already hold the new values.
            await base.SetParametersAsync(parameters);

            // TryGetValue sees only the parameters the parent passed in this call, so an omitted
            // parameter throws just like an empty one.
            if (parameters.TryGetValue<string>(nameof(DataStoreName), out var tenantCode))
            {
                if (tenantCode.IsNullOrEmpty()) throw new ArgumentNullException(nameof(DataStoreName));
            }
            else throw new ArgumentNullException(nameof(DataStoreName));

            if (RequireDefinedListType)
            {
                if (parameters.TryGetValue<string>(nameof(DefinedListType), out var definedListType))
                {
                    if (definedListType.IsNullOrEmpty()) throw new ArgumentNullException(nameof(DefinedListType));
                }
                else throw new ArgumentNullException(nameof(DefinedListType));
            }

            if (parameters.TryGetValue<string>(nameof(GroupByFieldName), out var groupFieldName))
            {
                // Unlike the two checks above, a name made only of spaces is refused as well.
                if (string.IsNullOrWhiteSpace(groupFieldName)) throw new ArgumentNullException(nameof(GroupByFieldName));
            }
            else throw new ArgumentNullException(nameof(GroupByFieldName));
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Loading happens only here, so a DefinedListType changed later by the parent does not
            // reload the entries.
            if (firstRender)
            {
                await RebuildComboBoxOptions();
                await BindItem1ComboBoxOptions();
                // The data arrives after the first render, so this extra render is what shows the
                // loaded options.
                StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }
        #endregion

        #region Methods
        protected async Task RebuildComboBoxOptions()
        {
            try
            {
                _allItems = new List<DefinedListItem>();
                // A blank type skips the query and yields no entries, which leaves both lists
                // empty.
                var itemsRaw = string.IsNullOrWhiteSpace(DefinedListType) 
                    ? Array.Empty<IDictionary<string, object>>()
                    : await DataListQuery.GetByFieldValue(DataStoreName, _dataListName, "DefinedListType", DefinedListType);

                if (itemsRaw != null && itemsRaw.Any())
                {
                    bool isSelected = false;
                    foreach (var definedListItem in itemsRaw)
                    {
                        // Reset per entry so a match on an earlier entry does not carry over to
                        // the next.
                        isSelected = false;
                        // An entry is preselected if it matches the current Value, or is a default
                        // while no Value is set.
                        if (Value?.ToString() == definedListItem.GetSafeStringValue("DefinedListValue")) isSelected = true;
                        var isDefaultValue = definedListItem.GetSafeBooleanValue("DefinedListDefault").GetValueOrDefault();
                        // Selected is true for the entry matching Value, and also for any default
                        // entry when Value is blank; several can end up true.
                        _allItems.Add(new()
                        {
                            ID = definedListItem.GetSafeStringValue("_id"),
                            DefinedListValue = definedListItem.GetSafeStringValue("DefinedListValue"),
                            DefinedListDescription = definedListItem.GetSafeStringValue("DefinedListDescription"),
                            DefinedListType = definedListItem.GetSafeStringValue("DefinedListType"),
                            DefinedListDefault = isDefaultValue,
                            DefinedListSort = definedListItem.GetSafeIntValue("DefinedListSort"),
                            Selected = isSelected | (isDefaultValue && string.IsNullOrWhiteSpace(Value)),
                            GroupByField = definedListItem.GetSafeStringValue(GroupByFieldName)
                        });
                    }

                    // Sorting comes before the search below, so the preselected entry is the one
                    // with the lowest DefinedListSort among those that are selected.
                    _allItems = _allItems.OrderBy(x => x.DefinedListSort).ToList();
                    // With Value "Size_Large" and a default "Color_Red", only the matching entry
                    // is selected and it wins; with Value blank, the default with the lowest sort
                    // wins.
                    var selectedItem = _allItems.FirstOrDefault(i => i.Selected);
                    if (selectedItem is not null)
                    {
                        IsRequired = false;
                        // A default picked while Value is blank is pushed to the parent, so its
                        // bound value matches the shown selection.
                        if (string.IsNullOrWhiteSpace(Value))
                            await InvokeValueChanged(selectedItem.DefinedListValue);

                        // "Size_Large" gives category "Size" and item "Large"; a value without an
                        // underscore makes the next line's index throw, which the catch below logs
                        // and reports.
                        _selectedItem1Value = selectedItem.DefinedListValue.Split('_')[0];
                        _selectedItem2Value = selectedItem.DefinedListValue.Split('_')[1];
                    }
                    else
                    {
                        // With no category placeholder, an empty entry goes first; it has no group
                        // field, so it becomes a category option whose value is null.
                        var hasPlaceHolder1 = !string.IsNullOrWhiteSpace(PlaceHolder1Text);
                        if (!hasPlaceHolder1) _allItems.Insert(0, new());
                    }
                }
            }
            catch (TELTATRO.Common.ErrorHandling.Exceptions.SimpleFriendlyException fex)
            {
                // Lists built before the failure stay in place; the error is logged and then
                // handed to the parent.
                EventLogger.AddToErrorLog(fex, Common.Logging.LogMetaData.None);
                await OnException.InvokeAsync(fex);
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex, Common.Logging.LogMetaData.None);
                await OnException.InvokeAsync(ex);
            }
        }

        /// <summary>
        /// Turns the first part of each entry's group field into one category option, using the
        /// sorted entries so each category keeps its lowest-sorted entry.
        /// </summary>
        protected async Task BindItem1ComboBoxOptions()
        {
            try
            {
                _items1 = new List<DefinedListItem>();
                if (_allItems != null && _allItems.Count > 0)
                {
                    foreach (var item in _allItems)
                    {
                        // Value and description are rewritten on the result of DeepCopy, not on
                        // the entry in _allItems, which BindItem2ComboBoxOptions reads again.
                        var item1 = item.DeepCopy();
                        var category = item1.GroupByField?.Split("_")[0];
                        // Entries "Size_Large" and "Size_Small" both give category "Size", so only
                        // the first adds an option.
                        if (!_items1.Any(x => x.DefinedListValue == category))
                        {
                            item1.DefinedListValue = category;
                            // Humanizer turns PascalCase text into words, so "ShoeSize" is shown
                            // as "Shoe size" while the value stays "ShoeSize".
                            item1.DefinedListDescription = category?.Humanize();
                            _items1.Add(item1);
                        }
                    }

                    // Only a preselected category fills the item list here; otherwise the item
                    // list stays empty until ChangeComboBoxItem1 runs.
                    if (!string.IsNullOrWhiteSpace(_selectedItem1Value))
                        await BindItem2ComboBoxOptions();
                }
            }
            catch (TELTATRO.Common.ErrorHandling.Exceptions.SimpleFriendlyException fex)
            {
                EventLogger.AddToErrorLog(fex, Common.Logging.LogMetaData.None);
                await OnException.InvokeAsync(fex);
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex, Common.Logging.LogMetaData.None);
                await OnException.InvokeAsync(ex);
            }
        }

        /// <summary>
        /// Builds the item options for _selectedItem1Value: with entries "Size_Large", "Size_Small"
        /// and "Color_Red" and category "Size", the options are "Large" and "Small".
        /// </summary>
        protected async Task BindItem2ComboBoxOptions()
        {
            try
            {
                _items2 = new List<DefinedListItem>();
                if (_allItems != null && _allItems.Count > 0)
                {
                    foreach (var item in _allItems)
                    {
                        var item2 = item.DeepCopy();
                        var definedListValue = item2.GroupByField?.Split("_")[0];
                        if (definedListValue == _selectedItem1Value)
                        {
                            // A matching group field with no underscore makes this index throw,
                            // which the catch below logs and reports.
                            var itemValue = item2.GroupByField?.Split("_")[1];
                            // Repeated items within one category collapse to the first,
                            // lowest-sorted entry.
                            if (!_items2.Any(x => x.DefinedListValue == itemValue))
                            {
                                item2.DefinedListValue = itemValue;
                                item2.DefinedListDescription = itemValue.Humanize();
                                _items2.Add(item2);
                            }
                        }
                    }
                }
            }
            catch (TELTATRO.Common.ErrorHandling.Exceptions.SimpleFriendlyException fex)
            {
                EventLogger.AddToErrorLog(fex, Common.Logging.LogMetaData.None);
                await OnException.InvokeAsync(fex);
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex, Common.Logging.LogMetaData.None);
                await OnException.InvokeAsync(ex);
            }
        }

        /// <summary>
        /// Value is updated locally before the callback, so this component's own state matches what
        /// the parent is told.
        /// </summary>
        protected async Task InvokeValueChanged(string value)
        {
            Value = value;
            await ValueChanged.InvokeAsync(value);
        }

        /// <summary>
        /// CssClasses "form-control" with blank ValidationCssClasses gives "form-control " and is
        /// trimmed to "form-control"; a null part adds nothing.
        /// </summary>
        protected virtual string GetInputCssClass()
        {
            return (CssClasses + " " + ValidationCssClasses).Replace("  ", " ").Trim();
        }
        #endregion

        #region Events
        /// <summary>
        /// The parts shown in each box, kept two-way bound in BuildRenderTree and set by
        /// preselection and the change handlers.
        /// </summary>
        string _selectedItem1Value = string.Empty;
        string _selectedItem2Value = string.Empty;

        /// <summary>
        /// Whatever category is picked, the item and the combined value are cleared, because an
        /// item from the old category no longer fits.
        /// </summary>
        public async Task ChangeComboBoxItem1(ChangeEventArgs<string, DefinedListItem> args)
        {
            // A null value, as when the box is cleared, leaves the item options as they were.
            if (args.Value is not null)
            {
                // Typed text that names no category selects none, which leaves the item box empty.
                var selectedItem = _items1.FirstOrDefault(x => x.DefinedListValue == args.Value);
                _selectedItem1Value = selectedItem?.DefinedListValue ?? string.Empty;
                await BindItem2ComboBoxOptions();
            }
            _selectedItem2Value = string.Empty;
            Value = "";
            await InvokeValueChanged("");
        }

        /// <summary>
        /// Runs on the item box's ValueChange and is the only path that sends a full
        /// "category_item" value to the parent.
        /// </summary>
        public async Task ChangeComboBoxItem2(ChangeEventArgs<string, DefinedListItem> args)
        {
            if (!string.IsNullOrWhiteSpace(args.Value))
            {
                var selectedItem = _items2.FirstOrDefault(x => x.DefinedListValue == args.Value);
                // Null when the typed text matches no item option, which the next steps turn into
                // an empty value.
                _selectedItem2Value = selectedItem?.DefinedListValue;
                // "Size" and "Large" are combined into "Size_Large", the same shape that the
                // preselection step splits apart. Typed text that names no item gives no value.
                string finalSelectedValue = $"{_selectedItem1Value}_{_selectedItem2Value}";
                await InvokeValueChanged(selectedItem is null ? "" : finalSelectedValue);
            }
            else
            {
                // A cleared item box clears the combined value too.
                _selectedItem2Value = string.Empty;
                await InvokeValueChanged("");
            }
        }

        #endregion


        /// <summary>
        /// The render tree is written by hand; Blazor's diffing matches content by these fixed
        /// sequence numbers, so added attributes need numbers of their own.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "row");
                {
                    __builder.OpenElement(2, "div");
                    __builder.AddAttribute(3, "class", ComboBox1ContainerClasses);

                    if (_items1 is not null)
                    {
                        __builder.OpenComponent<SfComboBox<string, DefinedListItem>>(4);
                        __builder.AddAttribute(5, "Placeholder", PlaceHolder1Text);
                        __builder.AddAttribute(6, "DataSource", _items1);
                        __builder.AddAttribute(7, "AllowFiltering", true);
                        __builder.AddAttribute(8, "CssClass", GetInputCssClass());
                        // Two-way binding keeps _selectedItem1Value in step with the box, while
                        // the ComboBoxEvents child below calls ChangeComboBoxItem1 to rebuild the
                        // item options.
                        __builder.AddAttribute(9, "Value", _selectedItem1Value);
                        __builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedItem1Value = value));
                        __builder.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => _selectedItem1Value));
                        __builder.AddAttribute(12, "ChildContent", (RenderFragment)(__builder2 =>
                        {
                            __builder2.OpenComponent<ComboBoxEvents<string, DefinedListItem>>(13);
                            __builder2.AddAttribute(14, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, DefinedListItem>>(this, ChangeComboBoxItem1));
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(15, "\n                ");
                            // Maps each option's shown text and its value to the DefinedListItem
                            // properties of those names.
                            __builder2.OpenComponent<ComboBoxFieldSettings>(16);
                            __builder2.AddAttribute(17, "Text", "DefinedListDescription");
                            __builder2.AddAttribute(18, "Value", "DefinedListValue");
                            __builder2.CloseComponent();
                        }));
                        __builder.CloseComponent();
                    }

                    __builder.CloseElement();
                    __builder.AddMarkupContent(19, "\n    ");
                    __builder.OpenElement(20, "div");
                    __builder.AddAttribute(21, "class", ComboBox2ContainerClasses);

                    if (_items2 is not null)
                    {
                        __builder.OpenComponent<SfComboBox<string, DefinedListItem>>(22);
                        // The item box's placeholder switches once a category is set.
                        __builder.AddAttribute(23, "Placeholder", string.IsNullOrEmpty(_selectedItem1Value) ? PlaceHolder2TextBefore : PlaceHolder2TextAfter);
                        __builder.AddAttribute(24, "DataSource", _items2);
                        __builder.AddAttribute(25, "AllowFiltering", true);
                        __builder.AddAttribute(26, "CssClass", GetInputCssClass());
                        // The item box stays disabled until a category is chosen, so no item can
                        // be picked without one.
                        __builder.AddAttribute(27, "Enabled", !string.IsNullOrEmpty(_selectedItem1Value));
                        __builder.AddAttribute(28, "Value", _selectedItem2Value);
                        __builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedItem2Value = value));
                        __builder.AddAttribute(30, "ValueExpression", (Expression<Func<string>>)(() => _selectedItem2Value));
                        __builder.AddAttribute(31, "ChildContent", (RenderFragment)(__builder2 =>
                        {
                            __builder2.OpenComponent<ComboBoxEvents<string, DefinedListItem>>(32);
                            __builder2.AddAttribute(33, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, DefinedListItem>>(this, ChangeComboBoxItem2));
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(34, "\n                ");
                            __builder2.OpenComponent<ComboBoxFieldSettings>(35);
                            __builder2.AddAttribute(36, "Text", "DefinedListDescription");
                            __builder2.AddAttribute(37, "Value", "DefinedListValue");
                            __builder2.CloseComponent();
                        }));
                        __builder.CloseComponent();
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
        }
    }
}
