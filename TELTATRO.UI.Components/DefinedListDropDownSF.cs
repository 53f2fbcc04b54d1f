using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Mail;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;

using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.Data.Core.Extensions;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Extensions;
using TELTATRO.UI.Core.Mvvm;
using TELTATRO.Common.Logging;
using TELTATRO.Common.Constants;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.CRUD.DataAccess;
using TELTATRO.Common.ExtensionMethods;
using Syncfusion.Blazor.Buttons;
using TELTATRO.Data.Core;



namespace TELTATRO.UI.Components
{
    /// <summary>
    /// A Drop Down list of Defined List ID, Value and Description pairs
    /// </summary>
    public class DefinedListDropDownSF : ComponentBase
    {
        #region Inputs

        /// <summary>
        /// Unique ID attribute
        /// </summary>
        [Parameter]
        public string ID { get; set; }

        /// <summary>
        /// Event Logger to log errors
        /// </summary>
        [Inject]
        public IEventLogger EventLogger { get; set; }

        /// <summary>
        /// To retrieve the list of defined list values
        /// </summary>
        [Inject]
        public IDataListQuery DataListQuery { get; set; }

        /// <summary>
        /// True fo this to be a required selection
        /// </summary>
        [Parameter]
        public bool IsRequired { get; set; }

        /// <summary>
        /// Hook for adding validation css classes.
        /// </summary>
        [Parameter]
        public string ValidationCssClasses { get; set; }

        /// <summary>
        /// Current Selection
        /// </summary>
        [Parameter]
        public object Value { get; set; }

        /// <summary>
        /// Callback for when exceptions occur in the component
        /// </summary>
        [Parameter]
        public EventCallback<Exception> OnException { get; set; }

        /// <summary>
        /// Whether or not to group the values by the Defined List Type (Page Defined Field Name)
        /// </summary>
        [Parameter]
        public bool AllowGrouping { get; set; } = false;

        /// <summary>
        /// Name of the field whose value is used to group the values when grouping is allowed
        /// </summary>
        [Parameter]
        public string GroupByFieldName { get; set; } = string.Empty;

        /// <summary>
        /// Hook for adding css classes to the input element, sometimes visual stylings are lost in the conversion.
        /// This seemed like a better option than adding a new field and css class repository to all the TELTATRO libraries.
        /// </summary>
        [Parameter]
        public string CssClasses { get; set; }

        /// <summary>
        /// Datastore (Database) Name used for Queries
        /// </summary>
        [Parameter, EditorRequired]
        public string DataStoreName { get; set; }

        /// <summary>
        /// Defined List Type. The Page Defined Field Name that uniquely identifies the Defined List type.
        /// </summary>
        [Parameter]
        public string DefinedListType { get; set; }

        
        protected virtual bool RequireDefinedListType {  get { return true; } }


        /// <summary>
        /// Client event used to trigger and action when a value changes.
        /// </summary>
        [Parameter]
        public EventCallback<DefinedListItem> SelectedItemChanged { get; set; }
        

        /// <summary>
        /// Supports when @bind-Value is used on the instance in the parent component.
        /// Its an implicit naming convention pattern that binds to the selection's text EventCallback<DefinedListItem> and is triggered when the Value changes.
        /// </summary>
        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        /// <summary>
        /// Placeholder text as a hint for the input
        /// </summary>
        [Parameter]
        public string PlaceHolderText { get; set; }

        protected virtual bool IsDisabled { get { return false; } }

        #endregion



        #region Overrides

        /// <summary>
        /// Standard Override that runs everytime parameter values are reset.
        /// It also allows us to run any validation logic required on the input parameters before any other override.
        /// </summary>
        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // Parameters are assigned first, so the checks below read the new values;
            // RequireDefinedListType and AllowGrouping are read from the already updated state.
            await base.SetParametersAsync(parameters);

            // DataStoreName must be present and non-empty in every parameter set, not just the
            // first one; a parent that omits it on a later render gets this exception.
            if (parameters.TryGetValue("DataStoreName", out string tenantCode))
            {
                if (tenantCode.IsNullOrEmpty())
                    throw new ArgumentNullException("DataStoreName");
            }
            else
            {
                throw new ArgumentNullException("DataStoreName");
            }


            if (RequireDefinedListType)
            {
                if (parameters.TryGetValue("DefinedListType", out string definedListType))
                {
                    if (definedListType.IsNullOrEmpty())
                        throw new ArgumentNullException("DefinedListType");
                }
                else
                {
                    throw new ArgumentNullException("DefinedListType");
                }
            }


            // GroupByFieldName is needed only when grouping is on, because it names the source
            // field whose text becomes each item's group heading.
            if (AllowGrouping)
            {

                if (parameters.TryGetValue("GroupByFieldName", out string groupFieldName))
                {
                    if (string.IsNullOrWhiteSpace(groupFieldName))
                    {
                        throw new ArgumentNullException("GroupByFieldName");
                    }
                }
                else
                {
                    throw new ArgumentNullException("GroupByFieldName");
                }

            }

        }

        private string _newSelection;
        /// <summary>
        /// Any change in the bound Value, including a change to or from null, marks the list for
        /// reload on the next render so a value set after load can be preselected.
        /// </summary>
        protected override void OnParametersSet()
        {
          
            //check for any changes in the selction
            if (Value?.ToString() != _newSelection)
            {
                _reloadItemsOnSelectionChange = true;
            }

            _newSelection = Value?.ToString();

        }
        
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
          

            // Loading happens after the first render, not in OnInitialized, so the component first
            // renders with an empty list and the query runs after it.
            if (firstRender)
            {
                await RebuildDropDownOptions();
                // The first render drew the empty list, so the loaded options need one more.
                StateHasChanged();
            }
            else
            if (_reloadItemsOnSelectionChange) //otherwise, we are using Ajax or other method to load it after the fact and want the select field if it changes.
            {
                // The flag is cleared before the await so a render caused during the reload does
                // not start a second reload.
                _reloadItemsOnSelectionChange = false;
                //Value is parameter
                await RebuildDropDownOptions();
                // A render is requested explicitly because a rebuild started from
                // OnAfterRenderAsync does not trigger one on its own.
                StateHasChanged();
            }
        }
        #endregion


        #region Render

        /// <summary>
        /// Renders the Syncfusion drop down with its events, templates and field mappings.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The _items null check guards only the drop down; the style block below is always
            // emitted.
            if (_items != null)
            {
                builder.OpenComponent<SfDropDownList<string, DefinedListItem>>(0);
                builder.AddAttribute(1, "Enabled", !IsDisabled);
                builder.AddAttribute(2, "Placeholder", PlaceHolderText);
                builder.AddAttribute(3, "DataSource", (IEnumerable<DefinedListItem>)_items);
                builder.AddAttribute(4, "AllowFiltering", false);
                builder.AddAttribute(5, "CssClass", GetInputCssClass());
                builder.AddAttribute(6, "Value", _selectedValue);
                // Internal selection updates only _selectedValue; the parent is told through the
                // ValueChange event handled in ChangeDropdownValue.
                builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _selectedValue = value));
                builder.AddAttribute(8, "ValueExpression", (Expression<Func<string>>)(() => _selectedValue));
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.OpenComponent<DropDownListEvents<string, DefinedListItem>>(10);
                    childBuilder.AddAttribute(11, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, DefinedListItem>>(this, ChangeDropdownValue));
                    childBuilder.CloseComponent();

                    if (AllowGrouping)
                    {
                        childBuilder.OpenComponent<ComboBoxTemplates<DefinedListItem>>(12);
                        childBuilder.AddAttribute(13, "GroupTemplate", (RenderFragment<ComposedItemModel<DefinedListItem>>)(context => groupBuilder =>
                        {
                            groupBuilder.OpenElement(14, "span");
                            groupBuilder.AddAttribute(15, "class", "b3-definedlist-group");
                            groupBuilder.AddContent(16, context.Text);
                            groupBuilder.CloseElement();
                        }));
                        childBuilder.AddAttribute(17, "ItemTemplate", (RenderFragment<DefinedListItem>)(context => itemBuilder =>
                        {
                            itemBuilder.OpenElement(18, "span");
                            itemBuilder.AddAttribute(19, "class", "b3-definedlist-item");
                            itemBuilder.AddContent(20, string.IsNullOrEmpty(context.DefinedListDescription) ? context.DefinedListValue : context.DefinedListDescription);
                            itemBuilder.CloseElement();
                        }));
                        childBuilder.CloseComponent();

                        childBuilder.OpenComponent<DropDownListFieldSettings>(22);
                        // GroupBy names the DefinedListItem property filled from GroupByFieldName,
                        // not the source field itself.
                        childBuilder.AddAttribute(23, "GroupBy", "GroupByField");
                        childBuilder.AddAttribute(24, "Text", "DefinedListDescription");
                        childBuilder.AddAttribute(25, "Value", "DefinedListValue");
                        childBuilder.CloseComponent();
                    }
                    else
                    {
                        childBuilder.OpenComponent<ComboBoxTemplates<DefinedListItem>>(26);
                        childBuilder.AddAttribute(27, "ItemTemplate", (RenderFragment<DefinedListItem>)(context => itemBuilder =>
                        {
                            itemBuilder.OpenElement(28, "span");
                            itemBuilder.AddAttribute(29, "class", "b3-definedlist-item");
                            itemBuilder.AddContent(30, string.IsNullOrEmpty(context.DefinedListDescription) ? context.DefinedListValue : context.DefinedListDescription);
                            itemBuilder.CloseElement();
                        }));
                        childBuilder.CloseComponent();

                        childBuilder.OpenComponent<DropDownListFieldSettings>(32);
                        childBuilder.AddAttribute(33, "Text", "DefinedListDescription");
                        childBuilder.AddAttribute(34, "Value", "DefinedListValue");
                        childBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            // The style block keeps group headings bold and larger and indents items by 10 pixels
            // under them.
            builder.AddMarkupContent(35, "<style>\n    .b3-definedlist-group {\n        font-weight: bold;\n        font-size: larger;\n    }\n    .b3-definedlist-item {\n        margin-left: 10px;\r\n    }\n</style>");
        }

        #endregion


        #region State
        /// <summary>
        /// Name of the datalist we are loading.
        /// </summary>
        private readonly string _dataListName = "DefinedList";


        /// <summary>
        /// Defined List DropDown Options
        /// </summary>
        protected List<DefinedListItem> _items { get; set; } = new List<DefinedListItem>();


        /// <summary>
        /// Additional OnChange handlers added to this component from derived components, add here and we will handle the invocations
        /// </summary>
        private List<Func<DefinedListItem, Task>> _additionalItemChangedHandlers = new List<Func<DefinedListItem, Task>>();

        private string _selectedValue = string.Empty;

        /// <summary>
        /// True when the selection is changed on the component.
        /// </summary>
        private bool _reloadItemsOnSelectionChange = false;

        /// <summary>
        /// Prevent running this more than once if a data load is slow, we are preventing the Query from running multiple parallel queros 
        /// </summary>
        private bool _isDataLoading = false;
        #endregion


        #region Dependent Methods
        /// <summary>
        /// True when the selection has changed
        /// </summary>
        /// <returns>true/false</returns>
        private bool SelectionIsChanged()
        {
            // An empty or whitespace Value never counts as a change, so clearing the bound value
            // does not register here.
            return !string.IsNullOrWhiteSpace(Value?.ToString()) && Value.ToString() != _selectedValue;
        }


        /// <summary>
        /// Builds a new Dropdown List
        /// </summary>
        protected async Task RebuildDropDownOptions()
        {
            // A load already in progress makes this call return at once without rebuilding; the
            // flag is cleared in the finally block so a failed load does not block later ones.
            if (_isDataLoading) return;

            try
            {
                // The list is replaced before the query, so until the load finishes the drop down
                // renders with no options rather than the previous ones.
                _items = new List<DefinedListItem>();
                // The selection starts empty too, so a Value the parent cleared is not kept.
                _selectedValue = string.Empty;

                _isDataLoading = true;

                //Initial Query to fill with options
                IDictionary<string, object>[] itemsRaw = string.IsNullOrWhiteSpace(DefinedListType) ? Array.Empty<Dictionary<string, object>>() : await DataListQuery.GetByFieldValue(DataStoreName, _dataListName, "DefinedListType", DefinedListType);

                if (itemsRaw.Any())
                {
                    foreach (var definedListItem in itemsRaw)
                    {
                        bool isSelected = Value?.ToString() == SafeDictionaryValues.GetSafeStringValue(definedListItem, "DefinedListValue");
                        bool isDefaultValue = SafeDictionaryValues.GetSafeBooleanValue(definedListItem, "DefinedListDefault").GetValueOrDefault();
                        // The default item is chosen only while no value is bound.
                        bool useDefault = isDefaultValue && string.IsNullOrWhiteSpace(Value?.ToString());

                        _items.Add(new DefinedListItem()
                        {
                            ID = SafeDictionaryValues.GetSafeStringValue(definedListItem, "_id"),
                            DefinedListValue = SafeDictionaryValues.GetSafeStringValue(definedListItem, "DefinedListValue"),
                            DefinedListDescription = SafeDictionaryValues.GetSafeStringValue(definedListItem, "DefinedListDescription"),
                            DefinedListType = SafeDictionaryValues.GetSafeStringValue(definedListItem, "DefinedListType"),
                            DefinedListDefault = isDefaultValue,
                            DefinedListSort = SafeDictionaryValues.GetSafeIntValue(definedListItem, "DefinedListSort"),
                            Selected = isSelected || useDefault,
                            GroupByField = AllowGrouping ? SafeDictionaryValues.GetSafeStringValue(definedListItem, GroupByFieldName).Split("_")?[0].HumanizeDefinedListItemText() : string.Empty
                        });
                        // When several rows are selected or marked default, the last one read
                        // wins, since each match overwrites _selectedValue in query order rather
                        // than sort order.
                        if (isSelected || useDefault)
                            _selectedValue = SafeDictionaryValues.GetSafeStringValue(definedListItem, "DefinedListValue");
                    }
                    // Sorting happens after the loop, so the item order seen by the grouping and
                    // the blank entry below follows DefinedListSort, then description.
                    _items = _items.OrderBy(x => x.DefinedListSort).ThenBy(x => x.DefinedListDescription).ToList();
                    if (_items.Exists(i => i.Selected))
                    {
                        //if a selection then the field is already indicating required.
                        IsRequired = false;
                    }
                    else
                    {
                        // Without a selection and without placeholder text, an empty item is put
                        // first so the list can show a blank choice; with placeholder text the
                        // placeholder fills that role.
                        bool hasPlaceHolder = !string.IsNullOrWhiteSpace(PlaceHolderText);
                        if (!hasPlaceHolder)
                        {
                            //Default page present in the base class as the first option.
                            _items.Insert(0, new DefinedListItem());
                        }

                    }

                }


                //trigger OnChange of defaults are used...

                var selectedItem = _items.FirstOrDefault(x => x.Selected == true);
                // Handlers are told about a preselected or default item on every rebuild, not only
                // on first render, so a page may receive the same item more than once.
                if (selectedItem != null)
                    await InvokeSelectedItemChanged(selectedItem);




            }
            catch (SimpleFriendlyException fex)
            {
                // Both catch blocks log and pass the exception to the page instead of rethrowing,
                // so a failed query leaves an empty list on screen rather than breaking the
                // render.
                EventLogger.AddToErrorLog(fex, LogMetaData.None);
                await OnException.InvokeAsync(fex);
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex, LogMetaData.None);
                await OnException.InvokeAsync(ex);
            }
            finally
            {
                _isDataLoading = false;
            }
        }



        private async Task InvokeSelectedItemChanged(DefinedListItem item)
        {
            await SelectedItemChanged.InvokeAsync(item);
            foreach (var h in _additionalItemChangedHandlers)
                await h(item);
        }

        /// <summary>
        /// Process logic for when the dropdown selection is changed.
        /// </summary>
        /// <param name="args">Change event arguments holding the selected String Value from the Dropdown</param>
        public async Task ChangeDropdownValue(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, DefinedListItem> args)
        {
            // A null change value, as when the selection is cleared, is ignored and does not reach
            // the parent.
            if (args.Value != null)
            {
                // An unknown value leaves selectedItem null, and handlers are then called with
                // null.
                DefinedListItem? selectedItem = _items.FirstOrDefault(x => x.DefinedListValue == args.Value);
                // Item handlers run before the bound value is updated, so they still see the
                // previous Value.
                await InvokeSelectedItemChanged(selectedItem);

                _selectedValue = selectedItem?.DefinedListValue;
                // Value is set locally as well as raised through ValueChanged so OnParametersSet
                // sees no difference when the parent echoes it back, which avoids a reload.
                Value = _selectedValue;
                _newSelection = _selectedValue;
                await ValueChanged.InvokeAsync(_selectedValue);
            }
        }

        /// <summary>
        /// Handlers added here run after SelectedItemChanged, in the order they were added, each
        /// awaited in turn.
        /// </summary>
        internal void AddItemChangedHandler(Func<DefinedListItem, Task> handler)
        {
            this._additionalItemChangedHandlers.Add(handler);
        }

        protected virtual string GetInputCssClass()
        {
            // Joining two classes where either may be empty leaves extra spaces; a single
            // double-space replace and Trim tidy the common cases, for example " x" becomes "x".
            return $"{CssClasses} {ValidationCssClasses}".Replace("  ", " ").Trim();
        }

        #endregion

    }
}
