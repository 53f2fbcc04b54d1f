using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TELTATRO.UI.Core.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.UI.Components.InputComponents;

/// <summary>
/// Defines a specific input field which displays an html dropdown field to select values from
/// </summary>
public class DropDown : InputFieldBase<object>
{
    /// <summary>
    /// List with all SelectListItems thaty are displyed in the select dropdown
    /// </summary>
    private List<SelectListItem> _internalItems;

    /// <summary>
    /// Event that hanldes the change of the value
    /// </summary>
    [Parameter] public EventCallback<SelectListItem> SelectedItemChanged { get; set; }

    /// <summary>
    /// If the dropdown should start with an empty item
    /// </summary>
    [Parameter] public bool WithEmptyItem { get; set; } = true;

    /// <summary>
    /// The list of items used to render the HTML select!
    /// </summary>
    [Parameter] public IList<SelectListItem> Items { get; set; }

    /// <summary>
    /// The text column of the items list
    /// </summary>
    [Parameter] public string TextColumnName { get; set; } = "FriendlyName";

    /// <summary>
    /// Value as the last parameters set it, to tell a Value changed from outside
    /// </summary>
    private string _lastValue;

    /// <summary>
    /// Sets the initial parameters
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        try
        {
            await base.SetParametersAsync(parameters);
        }
        catch (Exception ex)
        {
            await OnException.InvokeAsync(ex);
        }
    }


    /// <summary>
    /// If a value isst selected and the selected value changes from outside, then this method is called and the according item selected!
    /// </summary>
    protected override void OnParametersSet()
    {
        // A Value changed from outside to an item's ID selects that item. Otherwise an item that
        // is already selected wins over Value, and matching on ID applies only when nothing is
        // selected.
        var valueChanged = Value?.ToString() != _lastValue && _internalItems.Any(x => x.ID == Value?.ToString());
        _lastValue = Value?.ToString();
        if (valueChanged || !_internalItems.Any(x => x.Selected))
        {
            foreach (var item in _internalItems)
                item.Selected = item.ID == Value?.ToString(); // Select item if ID matches selected value
        }
    }


    /// <summary>
    /// Parse value from string - not supported in dropdown custom component
    /// </summary>
    /// <param name="value">The sting to parse to a value</param>
    /// <param name="result">The parsed value</param>
    /// <exception cref="InvalidOperationException"></exception>
    protected override bool TryParseValueFromString(string value, out object result)
    {
        throw new InvalidOperationException("Converting from string is not supported for dropdowns!");
    }

    /// <summary>
    /// Initialize the initial items
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Items must be non-null here; otherwise the exception goes to OnException and
            // _internalItems stays null.
            _internalItems = new List<SelectListItem>(Items.Count);

            // The empty item has a null ID, so it is the one that matches a null Value.
            if (WithEmptyItem)
                _internalItems.Add(new SelectListItem());

            // Items are copied, so changing Selected here does not alter the caller's list.
            _internalItems.AddRange(
                Items.Select(x =>
                    new SelectListItem
                    {
                        ID = x.ID,
                        FriendlyID = x.FriendlyID,
                        Selected = x.Selected,
                        Text = x.Text
                    })
            );


            // Check fot selected item and inform!!!
            var selectedItem = _internalItems.FirstOrDefault(x => x.Selected);
            // Raises the change event once at startup when an item comes in preselected.
            if (selectedItem != null)
                await SelectedItemChanged.InvokeAsync(selectedItem);
        }
        catch (Exception ex)
        {
            await OnException.InvokeAsync(ex);
        }
    }

    /// <summary>
    /// Event that is called when a value is changed.
    /// </summary>
    /// <param name="e">The arguments</param>
    protected override async Task OnValueChanged(ChangeEventArgs e)
    {
        // Reset all items of dropdown list
        _internalItems.ForEach(x => x.Selected = false);

        // Get the newly select item and set the current value to it. This way both value and item changed event will fire on input!
        var selectedItem = _internalItems.FirstOrDefault(x => x.ID == (string)e.Value) ?? new SelectListItem();
        // An unmatched ID marks a new, detached empty item as selected while every real item stays
        // unselected.
        selectedItem.Selected = true;

        // Set the current value to the current item. This way both value and item changed event will fire on input!
        CurrentValue = selectedItem;

        // CurrentValue becomes the SelectListItem itself rather than its ID.
        await SelectedItemChanged.InvokeAsync(selectedItem);
    }

    /// <summary>
    /// Builds the HTML for the dropdown input field
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "select");
        builder.AddAttribute(1, "id", ID);
        builder.AddAttribute(2, "class", GetInputCssClass());
        builder.AddAttribute(3, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnValueChanged));

        foreach (var item in _internalItems)
        {
            // Loop elements reuse the same sequence numbers, which works because there are no
            // keys; adding keys would help the diff keep each option.
            builder.OpenElement(5, "option");
            builder.AddAttribute(6, "value", item.ID);
            builder.AddAttribute(7, "selected", item.Selected);
            builder.AddContent(8, item.Text);
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
