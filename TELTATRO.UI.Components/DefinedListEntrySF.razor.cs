/*
 * Shows a Syncfusion combo box over one defined list, read from a data store by list type and
 * ordered by sort number, then description. Options reload only when the data store or the list
 * type changes. A non-empty bound Value is kept as an option, prepended when the list lacks it.
 * Typed text is mapped back to a known option before ValueChanged is raised, and the component
 * never assigns Value itself, so the parent must pass the new value back.
 */
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.Common.Logging;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Core.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DropDowns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TELTATRO.UI.Components;

public class DefinedListEntrySF : ComponentBase
{
    private const string DataListName = "DefinedList";
    private const string ColumnName_ExternalSystemID = "ExternalSystemID";
    /// <summary>
    /// Set only after a successful load. While it is false, BuildRenderTree emits nothing, so a
    /// failed load leaves the component empty.
    /// </summary>
    private bool _loaded;
    /// <summary>
    /// Starts as (null, null), so the first parameters that carry either value trigger a load.
    /// </summary>
    private (string, string) _loadedList;
    private List<DefinedListItem> _items = new();

    [Inject] public IErrorLogger? ErrorLogger { get; set; }
    [Inject] public IDataListQuery? DataListQuery { get; set; }
    [Parameter] public string ID { get; set; }
    [Parameter, EditorRequired] public string DataStoreName { get; set; }
    [Parameter, EditorRequired] public string DefinedListType { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public string PlaceHolderText { get; set; }
    [Parameter] public string CssClasses { get; set; }
    [Parameter] public string ValidationCssClasses { get; set; }
    [Parameter] public EventCallback<System.Exception> OnException { get; set; }
    [Parameter] public bool BindExternalSystemID { get; set; }
    [Parameter] public bool Disabled { get; set; } = false;
    [Parameter] public bool ShowClearButton { get; set; } = false;

    protected virtual bool IsDisabled
    {
        get { return Disabled; }
    }

    public override async Task SetParametersAsync(ParameterView parameters)
    {
        await base.SetParametersAsync(parameters);

        if (DataStoreName.IsNullOrEmpty()) throw new ArgumentNullException("DataStoreName");
        if (DefinedListType.IsNullOrEmpty()) throw new ArgumentNullException("DefinedListType");
    }

    /// <summary>
    /// Options load again whenever the parent points the box at another list or data store.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // The tuple compares both strings ordinally, so a change to Value alone never reloads the
        // list.
        if ((DataStoreName, DefinedListType) == _loadedList) return;
        _loadedList = (DataStoreName, DefinedListType);
        await LoadOptions();
    }

    /// <summary>
    /// Blazor runs this before OnParametersSetAsync, so the incoming Value is offered into the
    /// current list first. A reload then replaces the list, and LoadOptions offers the value again.
    /// </summary>
    protected override void OnParametersSet() => Offer(Value);

    private async Task LoadOptions()
    {
        try
        {
            var rows = await DataListQuery!.GetByFieldValue(DataStoreName, DataListName, "DefinedListType", DefinedListType) ?? Array.Empty<IDictionary<string, object>>();

            // Rows whose bound value is empty are dropped, so every option can be selected.
            _items = rows
                .Select(ToItem)
                .Where(item => !item.DefinedListValue.IsNullOrEmpty())
                .OrderBy(item => item.DefinedListSort)
                .ThenBy(item => item.DefinedListDescription)
                .ToList();

            Offer(Value);
            _loaded = true;
        }
        catch (SimpleFriendlyException ex)
        {
            // Errors are logged and passed to OnException rather than rethrown; _loaded stays
            // false.
            ErrorLogger!.AddToErrorLog(ex);
            await OnException.InvokeAsync(ex);
        }
        catch (System.Exception ex)
        {
            ErrorLogger!.AddToErrorLog(ex);
            await OnException.InvokeAsync(ex);
        }
    }

    private DefinedListItem ToItem(IDictionary<string, object> row)
    {
        var dataListValue = row.GetSafeStringValue("DefinedListValue");
        var externalSystemId = row.GetSafeStringValue(ColumnName_ExternalSystemID);
        // With BindExternalSystemID, a row with ExternalSystemID "EX7" and DefinedListValue "7"
        // binds "EX7". A row whose ExternalSystemID is empty falls back to "7".
        var itemValue = (BindExternalSystemID && !externalSystemId.IsNullOrEmpty()) ? externalSystemId : dataListValue;
        var description = row.GetSafeStringValue("DefinedListDescription");

        return new DefinedListItem
        {
            ID = row.GetSafeStringValue("_id"),
            DefinedListType = DefinedListType,
            DefinedListValue = itemValue,
            DefinedListDescription = description.IsNullOrEmpty() ? itemValue : description,
            DefinedListSort = row.GetSafeIntValue("DefinedListSort")
        };
    }

    private void Offer(string? value)
    {
        if (value.IsNullOrEmpty()) return;

        // Uses an exact, case-sensitive match. When Value "A12" is absent, an option with value
        // and text "A12" goes to the top so the box can still show the stored value.
        if (_items.Any(item => string.Equals(item.DefinedListValue, value, StringComparison.Ordinal))) return;

        _items.Insert(0, new DefinedListItem
        {
            DefinedListType = DefinedListType,
            DefinedListValue = value!,
            DefinedListDescription = value!
        });
    }

    private async Task HandleValueChanged(string value)
    {
        value = ResolveTypedValue(value);

        // Null and empty count as equal, so clearing an already empty box raises nothing.
        if (string.Equals(value ?? string.Empty, Value ?? string.Empty, StringComparison.Ordinal)) return;

        // The value is offered before the parent is told, so a custom entry is already in the data
        // source when it comes back as Value.
        Offer(value);
        await ValueChanged.InvokeAsync(value);
    }

    private string? ResolveTypedValue(string? value)
    {
        if (value.IsNullOrEmpty()) return value;

        if (_items.Any(item => string.Equals(item.DefinedListValue, value, StringComparison.Ordinal))) return value!;

        var trimmedValue = value!.Trim();
        // Ordering on the boolean puts options with an ID ahead of those added by Offer. Typed "
        // red " matches an option with text "Red" and value "R" and resolves to "R". Text that
        // matches nothing is returned untrimmed.
        var existingItem = _items
            .OrderBy(item => item.ID.IsNullOrEmpty())
            .FirstOrDefault(item =>
                string.Equals(item.DefinedListDescription?.Trim(), trimmedValue, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(item.DefinedListValue?.Trim(), trimmedValue, StringComparison.OrdinalIgnoreCase));

        return existingItem?.DefinedListValue ?? value;
    }

    protected virtual string GetInputCssClass()
    {
        var cssClass = (CssClasses + " " + ValidationCssClasses);

        return cssClass.Replace("  ", " ").Trim();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_loaded)
        {
            builder.OpenComponent<SfComboBox<string, DefinedListItem>>(0);
            // AllowCustom lets the user enter text outside the list; HandleValueChanged then
            // resolves it or offers it.
            builder.AddComponentParameter(1, "AllowCustom", true);
            builder.AddComponentParameter(2, "AllowFiltering", true);
            builder.AddComponentParameter(3, "ShowClearButton", ShowClearButton);
            builder.AddComponentParameter(4, "Enabled", !IsDisabled);
            builder.AddComponentParameter(5, "ID", ID);
            builder.AddComponentParameter(6, "Placeholder", PlaceHolderText);
            builder.AddComponentParameter(7, "CssClass", GetInputCssClass());
            builder.AddComponentParameter(8, "DataSource", (IEnumerable<DefinedListItem>)_items);
            builder.AddComponentParameter(9, "Value", Value);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, HandleValueChanged));
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<ComboBoxFieldSettings>(12);
                childBuilder.AddComponentParameter(13, "Text", "DefinedListDescription");
                childBuilder.AddComponentParameter(14, "Value", "DefinedListValue");
                childBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
