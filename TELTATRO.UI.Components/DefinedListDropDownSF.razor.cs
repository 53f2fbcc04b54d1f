using TELTATRO.Common.Logging;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.Common.SimpleLogging;
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.UI.Core;
using TELTATRO.UI.Core.Extensions;
using TELTATRO.UI.Core.Model;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

namespace TELTATRO.UI.Components;

public partial class DefinedListDropDownSF : ComponentBase
{
    /// <summary>
    /// Component ID. Used by top-level Blick to get value from this component.
    /// </summary>
    [Parameter] public string ID { get; set; }

    /// <summary>
    /// Error Logger for Component
    /// </summary>
    [Inject] public IErrorLogger ErrorLogger { get; set; }

    /// <summary>
    /// Wrapper around IDataAccess to handle restricted data lists
    /// </summary>
    [Inject] public IDataListQuery DataListQuery { get; set; }

    /// <summary>
    /// Is Page Required
    /// </summary>
    [Parameter] public bool IsRequired { get; set; }

    /// <summary>
    /// Validation Css Classes for Input
    /// </summary>
    [Parameter] public string ValidationCssClasses { get; set; }

    /// <summary>
    /// Value that is selected in the dropdown
    /// </summary>
    [Parameter] public string Value { get; set; }

    /// <summary>
    /// Event to send exceptions to top-level Blick
    /// </summary>
    [Parameter] public EventCallback<Exception> OnException { get; set; }

    /// <summary>
    /// Css Classes that will be added to the CssClass attribute of the rendered input element.
    ///
    /// Good place to add specific CSS classes that will control layout on the page.
    /// </summary>
    [Parameter] public string CssClasses { get; set; }

    /// <summary>
    /// Name of db (typically the TenantCode)
    /// </summary>
    [Parameter][EditorRequired] public string DataStoreName { get; set; }

    /// <summary>
    /// DefinedListType to be used for selecting DL items from DefinedList
    /// </summary>
    [Parameter] public string DefinedListType { get; set; }

    /// <summary>
    /// Sometimes we don't want this check for a component, such as code that's not strongly typed. Will consider adding an interface later to make this consistent.
    /// </summary>
    protected virtual bool RequireDefinedListType => true;

    /// <summary>
    /// Runs every time a different value is selected in the select list (via the ChangeDropdownValue event)
    /// </summary>
    [Parameter] public EventCallback<DefinedListItem> SelectedItemChanged { get; set; }
    /// <summary>
    /// Pairs with Value for two-way binding; raised only when the user changes the selection, never
    /// after a rebuild.
    /// </summary>
    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    /// <summary>
    /// When default value (DefinedListDefault flag) shoulb be Allowed for Selection
    /// </summary>
    [Parameter] public bool AllowDefaultValueSelection { get; set; } = true;

    /// <summary>
    /// If the dropdown has a placeholder (Select one...) add that here so we can make it behave correctly.
    /// Leave this blank and we'll just add an empty selection that, when selected, clears the value
    /// </summary>
    [Parameter] public string PlaceHolderText { get; set; }

    /// <summary>
    /// Don't invoke the selected item changed callback after re-building the items.
    /// This is useful when we mess with the selected items before loading componenents
    /// </summary>
    [Parameter] public bool DoNotInvokeSelectedItemChangedAfterItemsRebuild { get; set; }
    protected virtual bool IsDisabled { get; } = false;
    protected List<DefinedListItem> _items { get; set; } = new();

    /// <summary>
    /// Additional handlers for item changed event. These are in addition to the parent changed event handler.
    /// </summary>
    List<Func<DefinedListItem, Task>> _additionalItemChangedHandlers = new();

    /// <summary>
    /// Current selected value from drop down
    /// </summary>
    public String _selectedValue = String.Empty;

    /// <summary>
    /// Last Value seen in OnParametersSet, used to detect a changed Value.
    /// </summary>
    private string _newSelection;

    private readonly string _dataListName = "DefinedList";

    /// <summary>
    /// Controls whether the dropdown displays "heads" (divider rows that act a a grouping mechanism) with nested items underneath.
    /// Requires RebuildDropdownOptions called after the OnAfterRenderAsync method in the parent class.
    /// </summary>
    [Parameter] public bool AllowGrouping { get; set; } = false;
    
    /// <summary>
    /// Must be non-blank when AllowGrouping is true, or setting parameters throws.
    /// </summary>
    [Parameter] public string GroupByFieldName { get; set; } = string.Empty;

    /// <summary>
    /// This is a bool that says that we need to reload the items on the next render. This is because we need to re-load the items after a 
    /// change in the dropdown value. This is because the dropdown value is bound to the _selectedValue field, and we need to update the selected item
    /// </summary>
    private bool _reloadItemsOnSelectionChange = false;

    private bool _isDataLoading = false;

    /// <summary>
    /// Validation runs after the base call, so AllowGrouping below reflects the incoming value.
    /// DataStoreName is checked against this parameter set alone: any update that omits it throws,
    /// even if it was supplied earlier.
    /// </summary>
    public async override Task SetParametersAsync(ParameterView parameters)
    {
        await base.SetParametersAsync(parameters);

        if (parameters.TryGetValue<string>(nameof(DataStoreName), out var tenantCode))
        {
            if (tenantCode.IsNullOrEmpty())
                throw new ArgumentNullException("DataStoreName");
        }
        else throw new ArgumentNullException("DataStoreName");

        if (RequireDefinedListType)
        {
            if (parameters.TryGetValue<string>(nameof(DefinedListType), out var definedListType))
            {
                if (definedListType.IsNullOrEmpty())
                    throw new ArgumentNullException("DefinedListType");
            }
            else throw new ArgumentNullException("DefinedListType");
        }

        if (AllowGrouping)
        {
            if (parameters.TryGetValue<string>(nameof(GroupByFieldName), out var groupFieldName))
            {
                if (String.IsNullOrWhiteSpace(groupFieldName))
                    throw new ArgumentNullException("GroupByFieldName");
            }
            else throw new ArgumentNullException("GroupByFieldName");
        }
    }
    /// <summary>
    /// Only a change of Value from the last one seen flags a reload; re-sending the same Value
    /// leaves the items as they are.
    /// </summary>
    protected override void OnParametersSet()
    {
        // only do something if the selection is changed
        // I could do this all in the code that sets the _newSelection, but I wanted to make sure that I didn't do anything if the selection was not changed
        if (this.Value != _newSelection)
        {
            _reloadItemsOnSelectionChange = true;
        }
        _newSelection = this.Value;
    }
    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The first render rebuilds regardless, so a flag raised by the initial parameters is
            // cleared to avoid a second load.
            _reloadItemsOnSelectionChange = false;
            await RebuildDropDownOptions();

        }
        else
        {
            if (_reloadItemsOnSelectionChange)
            {
                _reloadItemsOnSelectionChange = false;
                await RebuildDropDownOptions();
            }
        }
    }

    /// <summary>
    /// Has the selection changed since the last time we loaded the dropdown? This checks if the newly selected item is the same as our record of the last item (previously selected).
    /// </summary>
    /// <returns></returns>
    private bool SelectionIsChanged()
    {

        return !string.IsNullOrWhiteSpace(this.Value) && this.Value != this._selectedValue;
    }

    /// <summary>
    /// Loads data from DefinedList collection and builds a dropdown list.
    /// 
    /// The Value passed will be <SELECTED> (this will set the SelectedValue in that dropdown).
    /// This will cause the selected value to be set (via Blick) , then navigated to by the NavigateOnChange event.
    /// </summary>
    protected async Task RebuildDropDownOptions()
    {
        // Stops overlapping rebuilds while a query is awaited. A call made during a load is
        // dropped, not queued, and leaves the running load's flag alone.
        if (this._isDataLoading)
        {
            return;
        }

        _isDataLoading = true;

        try
        {
            // An empty DefinedListType gives an empty list without a query; this is reachable only
            // when RequireDefinedListType is false.
            var itemsRaw = string.IsNullOrWhiteSpace(this.DefinedListType) ? [] : await DataListQuery.GetByFieldValue(DataStoreName, _dataListName, nameof(DefinedListType), DefinedListType);
            var newItems = new List<DefinedListItem>();
            // A rebuild starts with no selection, so a Value the parent cleared is not kept.
            var newSelectedValue = String.Empty;
            if (itemsRaw.Any())
            {
                foreach (var definedListItem in itemsRaw)
                {
                    // Check the selected status for the an item when loading the data, and use that to set the selected value.
                    var isSelected = Value == definedListItem.GetSafeStringValue("DefinedListValue");
                    var isDefaultValue = definedListItem.GetSafeBooleanValue("DefinedListDefault").GetValueOrDefault();
                    // only use the default value when there's nothing else selected
                    var useDefault = AllowDefaultValueSelection && isDefaultValue && string.IsNullOrWhiteSpace(Value);
                    // Grouping takes the text before the first underscore, so "Region_North"
                    // groups under a humanized "Region".
                    newItems.Add(new()
                    {
                        ID = definedListItem.GetSafeStringValue("_id"),
                        DefinedListValue = definedListItem.GetSafeStringValue("DefinedListValue"),
                        DefinedListDescription = definedListItem.GetSafeStringValue("DefinedListDescription"),
                        DefinedListType = definedListItem.GetSafeStringValue("DefinedListType"),
                        DefinedListDefault = isDefaultValue,
                        DefinedListSort = definedListItem.GetSafeIntValue("DefinedListSort"),
                        Selected = isSelected || useDefault,
                        GroupByField = AllowGrouping
                                ? definedListItem.GetSafeStringValue(GroupByFieldName).Split("_")?[0].HumanizeDefinedListItemText()
                                : String.Empty,
                    });
                    // When several items match, the last one read sets newSelectedValue, while the
                    // first Selected item in sorted order is the one reported below.
                    if (isSelected || useDefault)
                        newSelectedValue = definedListItem.GetSafeStringValue("DefinedListValue");
                }

                // Items with equal sort order fall back to description, so sort 1 "Beta" and sort
                // 1 "Alpha" list as Alpha, then Beta.
                newItems = newItems.OrderBy(x => x.DefinedListSort).ThenBy(x => x.DefinedListDescription).ToList();

                // at this point, we have checked through all the existing items for a selected value
                // if we haven't found one, we need to add a placeholder so that the user can select a value
                if (newItems.Exists(i => i.Selected))
                {
                    // This overwrites the parameter only until the parent next sets parameters.
                    IsRequired = false;
                }
                else
                {
                    // if there's no placeholder text, add a blank item so that the user can select a value
                    // This is mostly for historical reasons, but you might just want a blank item in the list
                    var hasPlaceHolder = !String.IsNullOrWhiteSpace(PlaceHolderText);
                    // The blank item goes first and has a null value; picking it is ignored by
                    // ChangeDropdownValue.
                    if (!hasPlaceHolder)
                    {
                        // no placeholder.. add in a blank item
                        newItems.Insert(0, new());
                    }

                }

            }

            // little thing here for production critical issue 10/2025. If there's a new value selected that isn't in the list, add it in so that it's showing as selected.
            if (!string.IsNullOrWhiteSpace(this.Value) && !newItems.Exists(i => i.DefinedListValue == this.Value))
            {
                // Get rid of prior selections. 
                foreach (var activeItem in newItems)
                    activeItem.Selected = false;


                // A Value missing from the list, even an empty list, is shown as its own selected
                // entry, so "X7" displays as "X7 (no longer offered)". Other selections are
                // cleared first so this entry is the one reported.
                newItems.Insert(0, new()
                {
                    DefinedListValue = this.Value,
                    DefinedListDescription = $"{this.Value} (no longer offered)",
                    Selected = true
                });
                newSelectedValue = this.Value;
                IsRequired = false;
            }

            _items = newItems;


            _selectedValue = newSelectedValue;

            // Only the first Selected item in list order is reported to handlers.
            var selectedItem = _items.FirstOrDefault(x => x.Selected);
            /* The below can case infinite loops on bad architecture (like NavigateOnChange)
             * We now invoke changed items after we get an actual value change from the drop down*/
            if (selectedItem != null && !DoNotInvokeSelectedItemChangedAfterItemsRebuild)
            {
                await InvokeSelectedItemChanged(selectedItem);
            }
        }
        catch (TELTATRO.Common.ErrorHandling.Exceptions.SimpleFriendlyException fex)
        {
            // Errors are logged and passed to the page, never rethrown, so a failed load leaves
            // the previous items and selection untouched.
            ErrorLogger.AddToErrorLog(fex);
            await OnException.InvokeAsync(fex);
        }
        catch (Exception ex)
        {
            ErrorLogger.AddToErrorLog(ex);
            await OnException.InvokeAsync(ex);
        }
        finally
        {
            // Runs on success and failure, so the loading guard can never stay set. The re-render
            // this requests finds the reload flag already cleared, so it does not rebuild again.
            _isDataLoading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// The page callback runs first, then extra handlers in the order they were added, each awaited
    /// in turn.
    /// </summary>
    private async Task InvokeSelectedItemChanged(DefinedListItem item)
    {
        await SelectedItemChanged.InvokeAsync(item);

        foreach (var h in _additionalItemChangedHandlers)
            await h(item);
    }

    /// <summary>
    /// Handler for Change
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public async Task ChangeDropdownValue(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, DefinedListItem> args)
    {
        // An empty value is never passed on, so clearing the dropdown does not change Value for
        // the page.
        if (!String.IsNullOrEmpty(args.Value))
        {
            // A value not in _items gives null, and handlers are invoked with that null.
            var selectedItem = _items.FirstOrDefault(x => x.DefinedListValue == args.Value);
            // Handlers run before Value and ValueChanged are updated, so they still see the prior
            // Value.
            await InvokeSelectedItemChanged(selectedItem);
            _selectedValue = selectedItem?.DefinedListValue;
            this.Value = _selectedValue;
            // The parent binding the same Value back is then no change, so nothing reloads.
            _newSelection = _selectedValue;
            await ValueChanged.InvokeAsync(_selectedValue);
        }
    }
    internal void AddItemChangedHandler(Func<DefinedListItem, Task> handler)
    {
        _additionalItemChangedHandlers.Add(handler);
    }

    /// <summary>
    /// Render the fully qualified CSS classes to be added to the input element. This
    /// is a combination of CSS classes provided by the component user, as well 
    /// as the validation CSS classes set by the Blick.
    /// </summary>
    /// <returns></returns>
    protected virtual string GetInputCssClass()
    {
        // A missing class leaves a stray space that Trim removes: "col-6" with no validation
        // classes gives "col-6".
        var result = $"{this.CssClasses} {this.ValidationCssClasses}";
        return result.Replace("  ", " ").Trim();
    }
}
