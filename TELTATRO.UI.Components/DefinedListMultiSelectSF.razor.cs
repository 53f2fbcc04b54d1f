/*
 * Shows a Syncfusion multi-select over one defined list and keeps the selection as one string
 * Value, split on commas into the control's array and joined back on change. Options load once,
 * after the first render. The control stays disabled with a wait placeholder until that load ends,
 * whether it succeeds or fails. On a change, surviving selections keep their stored order before
 * ValueChanged is raised.
 */
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.Common.Logging;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Core.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Spinner;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TELTATRO.UI.Components;

public class DefinedListMultiSelectSF : ComponentBase
{
    [Inject] public IErrorLogger? ErrorLogger { get; set; }

    [Inject] public IDataListQuery? DataListQuery { get; set; }

    [Parameter] public string ID { get; set; }

    [Parameter] public string ValidationCssClasses { get; set; }

    [Parameter]
    public string Value { get; set; }

    /// <summary>
    /// For example, "A, B" becomes ["A", "B"]. A blank or whitespace Value gives null, meaning
    /// nothing is selected.
    /// </summary>
    private string[] MultiselectValue => string.IsNullOrWhiteSpace(Value)
                                ? null
                                : Value.Split(',').Select(q => q.Trim()).ToArray();

    [Parameter] public EventCallback<System.Exception> OnException { get; set; }

    [Parameter]
    public string CssClasses { get; set; }

    [Parameter, EditorRequired]
    public string DataStoreName { get; set; }

    [Parameter]
    public string DefinedListType { get; set; }

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public string PlaceHolderText { get; set; }

    private bool IsEnabled => !_isDataLoading;

    private readonly string _dataListName = "DefinedList";

    [Parameter]
    public VisualMode Mode { get; set; } = VisualMode.Default;

    /// <summary>
    /// A derived component can return false to accept a missing or empty DefinedListType; the list
    /// then loads empty.
    /// </summary>
    protected virtual bool RequireDefinedListType => true;

    protected List<DefinedListItem> _items { get; set; } = new();

    private bool _isDataLoading = true;

    public override async Task SetParametersAsync(ParameterView parameters)
    {
        await base.SetParametersAsync(parameters);

        // Checks the incoming ParameterView rather than the property, so every parameter set must
        // carry a non-empty DataStoreName or it throws.
        if (parameters.TryGetValue<string>("DataStoreName", out var tenantCode))
        {
            if (tenantCode.IsNullOrEmpty()) throw new System.ArgumentNullException("DataStoreName");
        }
        else throw new System.ArgumentNullException("DataStoreName");

        if (RequireDefinedListType)
        {
            if (parameters.TryGetValue<string>("DefinedListType", out var definedListType))
            {
                if (definedListType.IsNullOrEmpty()) throw new System.ArgumentNullException("DefinedListType");
            }
            else throw new System.ArgumentNullException("DefinedListType");
        }
    }

    /// <summary>
    /// Loading happens only on the first render, so later changes to DataStoreName or
    /// DefinedListType do not reload the options.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await RebuildDropDownOptions();
        }
    }

    private async Task RebuildDropDownOptions()
    {
        try
        {
            _isDataLoading = true;
            // Yields and re-renders so that the disabled control and the wait placeholder show
            // while the query runs.
            await Task.Yield();
            StateHasChanged();

            // An empty DefinedListType skips the query and yields no options.
            var itemsRaw = string.IsNullOrWhiteSpace(DefinedListType)
                ? Array.Empty<IDictionary<string, object>>()
                : await DataListQuery!.GetByFieldValue(DataStoreName, _dataListName, "DefinedListType", DefinedListType);

            // Sort by 2-part key (stable on ties), then project.
            _items = (from definedListItem in itemsRaw
                      let definedListSort = definedListItem.GetSafeIntValue("DefinedListSort")
                      let definedListDescription = definedListItem.GetSafeStringValue("DefinedListDescription")
                      orderby definedListSort, definedListDescription
                      select new DefinedListItem
                      {
                          ID = definedListItem.GetSafeStringValue("_id"),
                          DefinedListValue = definedListItem.GetSafeStringValue("DefinedListValue"),
                          DefinedListDescription = definedListDescription,
                          DefinedListType = definedListItem.GetSafeStringValue("DefinedListType"),
                          DefinedListSort = definedListSort
                      })
                .ToList();

            // Offer each stored value that is missing from the list as a no longer offered entry.
            var storedValues = (MultiselectValue ?? System.Array.Empty<string>());
            // The comparison is exact. With Value "A,Z" and no option "Z", the entry "Z (no longer
            // offered)" is placed first, so the stored selection still shows.
            var missingValues = storedValues
                .Where(v => !string.IsNullOrEmpty(v) && !_items.Any(i => i.DefinedListValue == v)).ToList();
            if (missingValues.Count > 0)
            {
                _items.InsertRange(0, missingValues.Select(v => new DefinedListItem
                {
                    DefinedListValue = v,
                    DefinedListDescription = v + " (no longer offered)"
                }));
            }

            // When options exist, nothing is selected and there is no placeholder text, a blank
            // item is placed first.
            if (_items.Any() && string.IsNullOrEmpty(Value))
            {
                var hasPlaceHolder = !string.IsNullOrWhiteSpace(PlaceHolderText);
                if (!hasPlaceHolder)
                {
                    _items.Insert(0, new DefinedListItem());
                }
            }
        }
        catch (SimpleFriendlyException fex)
        {
            ErrorLogger!.AddToErrorLog(fex);
            await OnException.InvokeAsync(fex);
        }
        catch (System.Exception ex)
        {
            ErrorLogger!.AddToErrorLog(ex);
            await OnException.InvokeAsync(ex);
        }
        finally
        {
            // Runs after errors too, so the control always becomes enabled and re-renders.
            _isDataLoading = false;
            StateHasChanged();
        }
    }

    private async Task HandleValueChanged(MultiSelectChangeEventArgs<string[]> args)
    {
        string newValue = BuildOrderPreservingValue(args.Value ?? System.Array.Empty<string>());
        // Value is also updated locally, so MultiselectValue reflects the change before the parent
        // rebinds.
        Value = newValue;
        await ValueChanged.InvokeAsync(newValue);
    }

    /// <summary>
    /// Builds the comma-joined value while keeping the stored order: selections that stay
    /// keep their stored position, and newly picked values are appended in reported order.
    /// </summary>
    internal string BuildOrderPreservingValue(string[] reported)
    {
        var previousOrder = MultiselectValue ?? System.Array.Empty<string>();
        // Stored "B,A" with reported ["A", "C", "B"] keeps B and A in stored order and appends C,
        // giving B, A, C. A value no longer reported is dropped.
        var reportedSet = new System.Collections.Generic.HashSet<string>(reported, System.StringComparer.Ordinal);

        var ordered = previousOrder.Where(v => reportedSet.Contains(v))
            .Concat(reported.Where(v => !System.Array.Exists(previousOrder, p => p == v)));

        return ordered.ToArray().ToCsv();
    }

    private string GetInputCssClass()
    {
        var cssClass = (CssClasses + " " + ValidationCssClasses);

        return cssClass.Replace("  ", " ").Trim();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfMultiSelect<string[], DefinedListItem>>(0);
        // Disabled while the options load.
        builder.AddComponentParameter(1, "Enabled", IsEnabled);
        builder.AddComponentParameter(2, "ID", ID);
        builder.AddComponentParameter(3, "EnableChangeOnBlur", false);
        builder.AddComponentParameter(4, "Value", MultiselectValue);
        builder.AddComponentParameter(5, "Placeholder", _isDataLoading ? "Please wait..." : PlaceHolderText);
        builder.AddComponentParameter(6, "DataSource", (IEnumerable<DefinedListItem>)_items);
        builder.AddComponentParameter(7, "AllowFiltering", false);
        builder.AddComponentParameter(8, "Mode", Mode);
        builder.AddComponentParameter(9, "CssClass", GetInputCssClass());
        builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(childBuilder =>
        {
            childBuilder.OpenComponent<MultiSelectEvents<string[], DefinedListItem>>(11);
            childBuilder.AddComponentParameter(12, "ValueChange", EventCallback.Factory.Create<MultiSelectChangeEventArgs<string[]>>(this, HandleValueChanged));
            childBuilder.CloseComponent();
            childBuilder.OpenComponent<MultiSelectFieldSettings>(13);
            childBuilder.AddComponentParameter(14, "Text", "DisplayText");
            childBuilder.AddComponentParameter(15, "Value", "DefinedListValue");
            childBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
