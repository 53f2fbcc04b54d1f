using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components;
using TELTATRO.UI.Core.Model;

namespace TELTATRO.UI.Components
{
    public class ChildDefinedListDropDownSF : DefinedListDropDownSF
    {
        private DefinedListDropDownSF _parent;

        /// <summary>
        /// Starts disabled because no parent value has been chosen yet.
        /// </summary>
        private bool _isDisabled = true;

        protected override bool IsDisabled => _isDisabled;

        protected override bool RequireDefinedListType => false;

        /// <summary>
        /// Binds this instance to the given parent list type drop down instance
        /// </summary>
        /// <param name="parent"></param>
        public void BindParentDropDown(DefinedListDropDownSF parent)
        {
            _parent = parent;
            // Registers on the parent so every parent selection, including its initial
            // preselection, reloads this list.
            parent.AddItemChangedHandler(OnParentValueChanged);
        }

        public override Task SetParametersAsync(ParameterView parameters)
        {
            // DefinedListType is derived from the parent, so supplying it as a parameter is
            // rejected rather than silently overwritten.
            if (parameters.TryGetValue<string>(nameof(DefinedListType), out var _))
            {
                throw new ArgumentException("Do not set DefinedListType. The component will resolve DefinedListType itself.", nameof(DefinedListType));
            }

            return base.SetParametersAsync(parameters);
        }

        private async Task OnParentValueChanged(DefinedListItem e)
        {
            // The child list type is the parent's type joined by an underscore to the chosen
            // parent value, e.g. parent "Country" with value "US" gives "Country_US". No parent
            // item (the blank option) leaves it blank, so the list empties and is disabled.
            DefinedListType = e == null ? null : $"{_parent.DefinedListType}_{e.DefinedListValue}";

            await RebuildDropDownOptions();
           
            // Stays disabled until a parent choice yields at least one item; an empty result
            // disables it again.
            _isDisabled = !_items.Any();
            StateHasChanged();
        }
    }
}
