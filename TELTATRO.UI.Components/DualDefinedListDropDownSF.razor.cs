/*
 * Shows two linked drop-downs built from one defined list: the first offers the distinct first
 * parts of each item's group field split on "_", and the second offers the second parts for the
 * chosen first part. The pair is reported upward as "first_second" through Value and ValueChanged.
 * After the first render, RebuildDropDownOptions loads and sorts the items and picks a selection
 * from Value or a default item, then BindItem1DropDownOptions builds the first list and, when a
 * first part was picked, the second list. Failures while loading or binding are logged and passed
 * to OnException, not rethrown.
 */
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.Common.Logging;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.Data.Core.Dictionaries;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using Model = TELTATRO.UI.Core.Model;

namespace TELTATRO.UI.Components
{
    public partial class DualDefinedListDropDownSF : ComponentBase
    {
        [Parameter]
        public string? ID { get; set; }

        [Inject]
        public IEventLogger EventLogger { get; set; } = null!;

        [Inject]
        public IDataListQuery DataListQuery { get; set; } = null!;

        [Parameter]
        public bool IsRequired { get; set; }

        [Parameter]
        public string? ValidationCssClasses { get; set; }

        [Parameter]
        public string? DropDown1ContainerClasses { get; set; }

        [Parameter]
        public string? DropDown2ContainerClasses { get; set; }

        /// <summary>
        /// Passed to every query as the store to read from; SetParametersAsync throws when it is
        /// absent or empty.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public string DataStoreName { get; set; } = null!;


        /// <summary>
        /// When blank, no query runs and both lists stay empty.
        /// </summary>
        [Parameter]
        public string DefinedListType { get; set; } = string.Empty;

        /// <summary>
        /// Names the record field whose "_"-separated value feeds both lists; it must be supplied
        /// and must not be blank.
        /// </summary>
        [Parameter]
        public string GroupByFieldName { get; set; } = string.Empty;

        [Parameter]
        public string? PlaceHolder1Text { get; set; }

        [Parameter]
        public string PlaceHolder2TextBefore { get; set; } = null!;

        [Parameter]
        public string PlaceHolder2TextAfter { get; set; } = null!;

        [Parameter]
        public string? CssClasses { get; set; }

        /// <summary>
        /// Holds every loaded item sorted by DefinedListSort; _items1 and _items2 are rebuilt from
        /// it rather than edited in place.
        /// </summary>
        private List<Model.DefinedListItem> _allItems { get; set; } = new List<Model.DefinedListItem>();
        private List<Model.DefinedListItem> _items1 { get; set; } = new List<Model.DefinedListItem>();
        private List<Model.DefinedListItem> _items2 { get; set; } = new List<Model.DefinedListItem>();
        private readonly string _dataListName = "DefinedList";

        [Parameter]
        public string Value { get; set; } = null!;

        /// <summary>
        /// The two parts of the current selection; the second is cleared whenever the first part
        /// changes.
        /// </summary>
        private string _selectedItem1Value = string.Empty;

        private string _selectedItem2Value = string.Empty;

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public EventCallback<Exception> OnException { get; set; }

        /// <summary>
        /// Derived components can override this to skip the DefinedListType check in
        /// SetParametersAsync.
        /// </summary>
        protected virtual bool RequireDefinedListType => true;
        
        /// <summary>
        /// The checks run after the base has assigned the parameters, and only against the
        /// ParameterView passed in. DataStoreName and DefinedListType reject null or empty but
        /// accept whitespace, while GroupByFieldName also rejects whitespace.
        /// </summary>
        public override async Task SetParametersAsync(ParameterView parameters)
        {
            await base.SetParametersAsync(parameters);

            if (parameters.TryGetValue("DataStoreName", out string tenantCode))
            {
                if (tenantCode.IsNullOrEmpty()) throw new ArgumentNullException("DataStoreName");
            }
            else throw new ArgumentNullException("DataStoreName");

            if (RequireDefinedListType)
            {
                if (parameters.TryGetValue("DefinedListType", out string definedListType))
                {
                    if (definedListType.IsNullOrEmpty()) throw new ArgumentNullException("DefinedListType");
                }
                else throw new ArgumentNullException("DefinedListType");
            }

            if (parameters.TryGetValue("GroupByFieldName", out string groupFieldName))
            {
                if (String.IsNullOrWhiteSpace(groupFieldName)) throw new ArgumentNullException("GroupByFieldName");
            }
            else throw new ArgumentNullException("GroupByFieldName");
        }

        /// <summary>
        /// Loading waits for the first render, so that render shows empty lists. StateHasChanged is
        /// needed because changes made here do not re-render on their own. The rebuild must finish
        /// first, since binding the first list relies on _allItems and the selected parts it sets.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {

            if (firstRender)
            {
                await RebuildDropDownOptions();
                await BindItem1DropDownOptions();
                StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        protected async Task RebuildDropDownOptions()
        {
            try
            {
                // Starting from a new list keeps a rebuild from appending to old items. When the
                // query returns null or nothing, _allItems stays empty and the selected parts keep
                // their earlier values.
                _allItems = new List<Model.DefinedListItem>();

                var itemsRaw =  string.IsNullOrWhiteSpace(DefinedListType) ? 
                                    new Dictionary<string, object>[] { } : 
                                        await DataListQuery.GetByFieldValue(DataStoreName, _dataListName, "DefinedListType", DefinedListType);

                if (itemsRaw is not null && itemsRaw.Any())
                {
                    bool isSelected = false;

                    foreach (var definedListItem in itemsRaw!)
                    {
                        isSelected = false;
                        // An item counts as selected if it matches the current Value, or is flagged
                        // as the default while no Value is set.
                        if (Value?.ToString() == definedListItem.GetSafeStringValue("DefinedListValue")) isSelected = true;

                        bool isDefaultValue = definedListItem.GetSafeBooleanValue("DefinedListDefault") == true;

                        // Example: with Value "north_east", the record whose DefinedListValue is
                        // "north_east" is selected. With Value blank, every item flagged as
                        // default is marked selected.
                        _allItems.Add(new Model.DefinedListItem
                        {
                            ID = definedListItem.GetSafeStringValue("_id"),
                            DefinedListValue = definedListItem.GetSafeStringValue("DefinedListValue"),
                            DefinedListDescription = definedListItem.GetSafeStringValue("DefinedListDescription"),
                            DefinedListType = definedListItem.GetSafeStringValue("DefinedListType"),
                            DefinedListDefault = isDefaultValue,
                            DefinedListSort = definedListItem.GetSafeIntValue("DefinedListSort"),
                            Selected = isSelected || (isDefaultValue && String.IsNullOrWhiteSpace(Value)),
                            GroupByField = definedListItem.GetSafeStringValue(GroupByFieldName)
                        });

                    }
                    // Sorting before the FirstOrDefault below means that, of several selected
                    // defaults, the one with the lowest DefinedListSort wins.
                    _allItems = _allItems.OrderBy(x => x.DefinedListSort).ToList();

                    // Taken after sorting; with a Value set, only the item matching it is selected.
                    Model.DefinedListItem? selectedItem = _allItems.FirstOrDefault(i => i.Selected == true);
                    
                    if (selectedItem != null)
                    {
                        // A found selection clears IsRequired on this instance.
                        IsRequired = false;

                        // Invoke value change event if value is empty.
                        if (String.IsNullOrWhiteSpace(Value))
                        {
                            // Only a default pick is pushed to the parent; a match for an existing
                            // Value is not raised again.
                            await InvokeValueChanged(selectedItem.DefinedListValue);
                        }

                        // The selected DefinedListValue must contain "_" for index 1 to exist;
                        // "north_east" gives "north" and "east", and anything after a second "_"
                        // is dropped. Without "_", the exception is logged and forwarded by the
                        // catch below.
                        _selectedItem1Value = selectedItem.DefinedListValue.Split("_")[0];
                        _selectedItem2Value = selectedItem.DefinedListValue.Split("_")[1];

                        
                    }
                    else
                    {
                        // With nothing selected and no first placeholder, a blank item goes first.
                        // Its group field is empty, so BindItem1DropDownOptions turns it into a
                        // leading empty option of the first list.
                        bool hasPlaceHolder1 = !String.IsNullOrWhiteSpace(PlaceHolder1Text);

                        if (!hasPlaceHolder1)
                            _allItems.Insert(0, new Model.DefinedListItem());
                        
                    }

                }
                

            } 
            catch(Common.ErrorHandling.Exceptions.SimpleFriendlyException fex)
            {
                // Both handlers log and then notify the parent. The rebuild stops at the failing
                // step, so _allItems may be left partly filled.
                EventLogger.AddToErrorLog(fex);
                await OnException.InvokeAsync(fex);
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex);
                await OnException.InvokeAsync(ex);
            }
        }

        protected async Task BindItem1DropDownOptions()
        {

            try
            {
                _items1 = new List<Model.DefinedListItem>();

                if (_allItems != null && _allItems.Count > 0)
                {

                    // Loop through all the items and build the item1 list using the first part of the 2 part group value.
                    foreach (Model.DefinedListItem sourceItem in _allItems)
                    {
                        // Only the DeepCopy result is rewritten below, not sourceItem, which
                        // BindItem2DropDownOptions reads again later.
                        var item = sourceItem.DeepCopy();

                        // Split the GroupByField on "_" and take the first part of the value.
                        string? category = item.GroupByField?.Split("_")[0];
                        
                        // Only the first item for each category is kept, so option order follows
                        // the lowest sort value. For example, group values "north_east",
                        // "north_west" and "south_east" give the options "north" and "south", with
                        // humanized descriptions.
                        if (!_items1.Any(x => x.DefinedListValue == category))
                        {
                            item.DefinedListValue = category!;
                            item.DefinedListDescription = category?.Humanize();
                            _items1.Add(item);
                        }
                    }

                    // Bind the dropdown2 list after dropdown1 is pre-selected
                    if (!String.IsNullOrWhiteSpace(_selectedItem1Value))
                        await BindItem2DropDownOptions();

                }

            }
            catch (Common.ErrorHandling.Exceptions.SimpleFriendlyException fex)
            {
                EventLogger.AddToErrorLog(fex);
                await OnException.InvokeAsync(fex);
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex);
                await OnException.InvokeAsync(ex);
            }
        }

        protected async Task BindItem2DropDownOptions()
        {

            try
            {
                // Rebuilt from scratch on each call, so choosing another first part drops the old
                // second options.
                _items2 = new List<Model.DefinedListItem>();


                // Loop through all the items and build the item2 list using the second part of the 2 part group value
                // which match dropdown1 selected value.
                if (_allItems != null && _allItems.Count > 0)
                {
                    foreach (Model.DefinedListItem item in _allItems)
                    {
                        var tempItem = item.DeepCopy();

                        // Split the GroupByField on "_" and take the first part of the value.
                        string? definedListValue = tempItem.GroupByField?.Split("_")[0];
                        // Only items whose first group part equals the current first selection
                        // contribute, and each such group value needs a "_". For example,
                        // "north_east" adds the option "east".
                        if (definedListValue == _selectedItem1Value)
                        {
                            // Split the GroupByField on "_" and take the second part of the value.
                            string? itemValue = tempItem.GroupByField?.Split("_")[1];
                            // Keeps one option per second part, taking the first item in sort
                            // order.
                            if (!_items2.Any(x => x.DefinedListValue == itemValue))
                            {
                                tempItem.DefinedListValue = itemValue!;
                                tempItem.DefinedListDescription = itemValue!.Humanize();
                                _items2.Add(tempItem);
                            }
                        }
                    }
                }

            }
            catch (Common.ErrorHandling.Exceptions.SimpleFriendlyException fex)
            {
                EventLogger.AddToErrorLog(fex);
                await OnException.InvokeAsync(fex);
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex);
                await OnException.InvokeAsync(ex);
            }
        }

        protected async Task InvokeValueChanged(string value)
        {
            // Value is set locally before notifying the parent, so a later rebuild sees it even if
            // the parent does not bind it back.
            Value = value;
            await ValueChanged.InvokeAsync(value);
        }

        /// <summary>
        /// A null args.Value is ignored. Otherwise the second list is rebound for the new first
        /// part, and the second part and Value are cleared. Raising "" tells the parent that no
        /// complete pair is chosen until the second drop-down is set.
        /// </summary>
        public async Task ChangeDropdownItem1(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Model.DefinedListItem> args)
        {
            if (args.Value != null)
            {
                Model.DefinedListItem? selectedItem = _items1.FirstOrDefault(x => x.DefinedListValue == args.Value);
                _selectedItem1Value = selectedItem!.DefinedListValue;

                // Update dropdown2 items and reset the selected value to empty
                await BindItem2DropDownOptions();
                _selectedItem2Value = string.Empty;
                Value = "";
                await InvokeValueChanged("");
            }
        }

        public async Task ChangeDropdownItem2(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Model.DefinedListItem> args)
        {
            if (args.Value != null)
            {
                Model.DefinedListItem? selectedItem = _items2.FirstOrDefault(x => x.DefinedListValue == args.Value);
                _selectedItem2Value = selectedItem!.DefinedListValue;

                // Example: "north" and "east" give "north_east", the same shape
                // RebuildDropDownOptions splits to preselect both lists.
                string finalSelectedValue = $"{_selectedItem1Value}_{_selectedItem2Value}";
                await InvokeValueChanged(finalSelectedValue);
            }
        }

        /// <summary>
        /// A null part concatenates as empty, so CssClasses "a" with no validation classes gives "a
        /// " and then "a"; with both null the result is "".
        /// </summary>
        protected virtual string GetInputCssClass()
        {
            return (CssClasses + " " + ValidationCssClasses).Replace("  ", " ").Trim();
        }
    }
}
