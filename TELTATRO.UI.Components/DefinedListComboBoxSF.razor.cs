using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.Common.Logging;
using Syncfusion.Blazor.DropDowns;
using TELTATRO.UI.Core.DataAccess;
using System.Linq.Expressions;
using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Extensions;
using TELTATRO.UI.Core;
using TELTATRO.Common.OtherExtensions;
namespace TELTATRO.UI.Components
{
    /// <summary>
    /// Blazor combo box over one defined list read from the tenant data store. Items are sorted by
    /// DefinedListSort and then by description, and the bound value or the default item starts out
    /// selected.
    /// </summary>
    public class DefinedListComboBoxSF : ComponentBase
    {
        #region "Parameters"

        /// <summary>
        /// ID for the dropdown element
        /// </summary>
        [Parameter]
        public string ID { get; set; }

        /// <summary>
        /// Logger injected
        /// </summary>   
        [Inject] public IEventLogger EventLogger { get; set; }

        /// <summary>
        /// Data List Query Searching tool
        /// </summary>     
        [Inject] public IDataListQuery DataListQuery { get; set; }

        /// <summary>
        /// Gets or sets if this element is mandatory, when no selection is made
        /// </summary>
        [Parameter]
        public bool IsRequired { get; set; }

        /// <summary>
        /// Gets the input Control css classes, including the appended field css and validation tags
        /// </summary>
        [Parameter]
        public string ValidationCssClasses { get; set; }

        /// <summary>
        /// The value that was set
        /// When recieved, will be the the bound object ID for the selected item!
        /// </summary>
        [Parameter]
        public object Value { get; set; }

        /// <summary>
        /// When an exception is thrown, the event will be raised
        /// </summary>
        [Parameter]
        public EventCallback<Exception> OnException { get; set; }

        /// <summary>
        /// Your input Control css classes.
        /// Since we add DataField name and all the validation stuff, this way you can append your own tags
        /// </summary>
        [Parameter]
        public string CssClasses { get; set; }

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
        /// Derived selectors can override this to false, which drops the check that DefinedListType
        /// is present. With no type, RebuildComboBoxOptions queries nothing and the list stays
        /// empty.
        /// </summary>
        protected virtual bool RequireDefinedListType { get { return true; } }

        /// <summary>
        /// Event for when the selected item is changed!
        /// </summary>
        [Parameter]
        public EventCallback<DefinedListItem> SelectedItemChanged { get; set; }

        /// <summary>
        /// Event for when the selected item is changed!
        /// </summary>
        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        /// <summary>
        /// Will show a placeholder text for when theres nothing selected.
        /// NOTE: Not mandatory! Will disable the placeholder option!
        /// </summary>
        [Parameter]
        public string PlaceHolderText { get; set; }

        /// <summary>
        /// Flags the element as disabled, and does not allow editing of the value
        /// </summary>
        protected virtual bool IsDisabled { get { return false; } }
        #endregion

        #region "Backed vars"
        /// <summary>
        /// Items built from the DB to show as selection
        /// </summary>
        protected List<DefinedListItem> _items { get; set; }

        /// <summary>
        /// Name of the defined lists Datalist
        /// </summary>
        private readonly string _dataListName = "DefinedList";

        /// <summary>
        /// When true, every item is labelled with a heading taken from GroupByFieldName.
        /// SetParametersAsync then requires that field name to be non-blank.
        /// </summary>
        [Parameter]
        public bool AllowGrouping { get; set; } = false;

        [Parameter]
        public string GroupByFieldName { get; set; } = string.Empty;

        #endregion

        /// <summary>
        /// CTOR
        /// </summary>
        public DefinedListComboBoxSF()
        {
            // Starts as an empty list so the first render, which runs before any query, draws an
            // empty combo box instead of skipping it.
            _items = new List<DefinedListItem>();
        }
        /// <summary>
        /// Extra listeners registered through AddItemChangedHandler. They run in order after
        /// SelectedItemChanged. They are only ever added and never removed.
        /// </summary>
        private List<Func<DefinedListItem, Task>> _additionalItemChangedHandlers = new List<Func<DefinedListItem, Task>>();

        /// <summary>
        /// Backing value of the combo box, stored as a DefinedListValue. It stays at the last
        /// selected or default value until a new selection or a rebuild replaces it.
        /// </summary>
        private string _selectedValue = string.Empty;

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // The base call assigns the parameters first, so AllowGrouping below already holds the
            // incoming value when it is checked.
            await base.SetParametersAsync(parameters);

            // A missing DataStoreName and an empty DataStoreName both throw, so the component
            // never renders without a store to query.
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

            // GroupByFieldName must be passed in every parameter set while grouping is on. If a
            // parent rerender omits it, this throws even though the property still holds the
            // earlier value.
            if (AllowGrouping)
            {
                if (parameters.TryGetValue<string>("GroupByFieldName", out var groupFieldName))
                {
                    if (string.IsNullOrWhiteSpace(groupFieldName)) throw new ArgumentNullException("GroupByFieldName");
                }
                else throw new ArgumentNullException("GroupByFieldName");
            }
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
                // Options load only on the first render, so later changes to Value or
                // DefinedListType do not reload the list. StateHasChanged is needed afterwards
                // because the first render ran with an empty list.
                await RebuildComboBoxOptions();
                StateHasChanged();
                return;
            }
        }

        /// <summary>
        /// Queries the DB and decides what OPTIONS to show in this dropdown!
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        protected async Task RebuildComboBoxOptions()
        {
            try
            {
                // Replaced rather than cleared, so a failed query leaves an empty list and not the
                // items from an earlier load, nor their selection.
                _items = new List<DefinedListItem>();
                _selectedValue = string.Empty;

                // Obtem in input definedListType
                // Carregar de uma tabela da BD os items de acordo com DefinedListType
                var itemsRaw = string.IsNullOrWhiteSpace(DefinedListType) 
                    ? new IDictionary<string, object>[] { }
                    : await DataListQuery.GetByFieldValue(DataStoreName!, _dataListName, "DefinedListType", DefinedListType);

                if (itemsRaw != null && itemsRaw.Any())
                {
                    bool isSelected = false;

                    foreach (var definedListItem in itemsRaw)
                    {
                        // Reset for each row so one match does not carry over to the rows after
                        // it.
                        isSelected = false;
                        // Matching compares strings, so Value can be any object whose ToString
                        // equals the stored DefinedListValue.
                        if (Value?.ToString() == definedListItem.GetSafeStringValue("DefinedListValue"))
                            isSelected = true;

                        // A missing or unreadable DefinedListDefault counts as not default, and
                        // the default is chosen only while no value is bound.
                        bool isDefaultValue = definedListItem.GetSafeBooleanValue("DefinedListDefault") ?? false;
                        bool useDefault = isDefaultValue && string.IsNullOrWhiteSpace(Value?.ToString());

                        _items.Add(new DefinedListItem
                        {
                            ID = definedListItem.GetSafeStringValue("_id"),
                            DefinedListValue = definedListItem.GetSafeStringValue("DefinedListValue"),
                            DefinedListDescription = definedListItem.GetSafeStringValue("DefinedListDescription"),
                            DefinedListType = definedListItem.GetSafeStringValue("DefinedListType"),
                            DefinedListDefault = isDefaultValue,
                            DefinedListSort = definedListItem.GetSafeIntValue("DefinedListSort"),
                            Selected = (isSelected || useDefault),
                            GroupByField = !AllowGrouping ? string.Empty : definedListItem.GetSafeStringValue(GroupByFieldName).Split("_")?[0].HumanizeDefinedListItemText()

                        });

                        // Each matching row overwrites the last, so the last selected or default
                        // row in query order decides the combo value, not the first one in sort
                        // order.
                        if (isSelected || useDefault)
                            _selectedValue = definedListItem.GetSafeStringValue("DefinedListValue");
                    }

                    // Rows with equal DefinedListSort are ordered by description. For example
                    // sorts 1, 1 and 0 with descriptions B, A and C end up as C, A, B.
                    _items = _items.OrderBy(x => x.DefinedListSort).ThenBy(x => x.DefinedListDescription).ToList();

                    if (_items.Exists(i => i.Selected))
                    {
                        // Once a preset or default selection exists, the field is no longer marked
                        // as required.
                        this.IsRequired = false;
                    }
                    else
                    {
                        bool hasPlaceHolder = !string.IsNullOrWhiteSpace(PlaceHolderText);
                        if (!hasPlaceHolder)
                        {
                            // With no selection and no placeholder, a blank first item is added so
                            // the combo box does not appear to choose a real option.
                            _items.Insert(0, new DefinedListItem { });
                        }
                    }
                }

                // Executamos isto aqui pq a evento anterior de dropdown neste item corrigiu a utilizao do dataannotation de required.
                var selectedItem = _items.FirstOrDefault(x => x.Selected);
                // Hosts hear about the preset or default selection as soon as loading finishes,
                // before the user changes anything.
                if (selectedItem != null)
                    await InvokeSelectedItemChanged(selectedItem);
            }
            catch (SimpleFriendlyException fex)
            {
                // Errors are logged and passed to OnException and are never rethrown, so the page
                // keeps rendering with whatever items were built.
                EventLogger.AddToErrorLog(fex);
                await OnException.InvokeAsync(fex);
            }
            catch (Exception ex)
            {
                EventLogger.AddToErrorLog(ex);
                await OnException.InvokeAsync(ex);
            }
        }

        /// <summary>
        /// Internal method to invoke the SelectedItemChanged event callback
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task InvokeSelectedItemChanged(DefinedListItem item)
        {
            await SelectedItemChanged.InvokeAsync(item);

            // Extra handlers run one after another. If one throws, the handlers after it do not
            // run.
            foreach (var h in _additionalItemChangedHandlers)
                await h(item);
        }

        /// <summary>
        /// Method to handle the dropdown value Change event
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public async Task ChangeDropdownValue(ChangeEventArgs<string, DefinedListItem> args)
        {
            // A null value, such as after clearing the combo box, is ignored, so the hosts are not
            // told about the cleared selection.
            if (args.Value != null)
            {
                var selectedItem = _items.FirstOrDefault(x => x.DefinedListValue == args.Value);
                // If no item matches the value, null is passed to the handlers, and ValueChanged
                // then receives null.
                await InvokeSelectedItemChanged(selectedItem);

                _selectedValue = selectedItem?.DefinedListValue;
                Value = _selectedValue;

                await ValueChanged.InvokeAsync(_selectedValue);
            }
        }

        internal void AddItemChangedHandler(Func<DefinedListItem, Task> handler)
        {
            _additionalItemChangedHandlers.Add(handler);
        }

        /// <summary>
        /// Gets this property names input control CSS classes!
        /// By default appends to the default class a field name tag and the model validation stuff!
        /// </summary>
        /// <returns></returns>
        protected virtual string GetInputCssClass()
        {
            // Joins both class lists and removes the double space and ends left when either list
            // is empty or null.
            return (CssClasses + " " + ValidationCssClasses).Replace("  ", " ").Trim();
        }

        /// <summary>
        /// Renders the combo box with its templates and field settings
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each item shows its description, or its value when there is no description
            RenderFragment<DefinedListItem> itemTemplate = item => itemBuilder =>
            {
                itemBuilder.OpenElement(0, "span");
                itemBuilder.AddAttribute(1, "class", "b3-definedlist-item");
                itemBuilder.AddContent(2, string.IsNullOrEmpty(item.DefinedListDescription) ? item.DefinedListValue : item.DefinedListDescription);
                itemBuilder.CloseElement();
            };

            // Group headings use group.Text, which the combo box fills from the GroupByField of
            // each item.
            RenderFragment<ComposedItemModel<DefinedListItem>> groupTemplate = group => groupBuilder =>
            {
                groupBuilder.OpenElement(0, "span");
                groupBuilder.AddAttribute(1, "class", "b3-definedlist-group");
                groupBuilder.AddContent(2, group.Text);
                groupBuilder.CloseElement();
            };

            if (_items != null)
            {
                builder.OpenComponent<SfComboBox<string, DefinedListItem>>(0);
                builder.AddAttribute(1, "Enabled", !IsDisabled);
                builder.AddAttribute(2, "Placeholder", PlaceHolderText);
                builder.AddAttribute(3, "DataSource", (IEnumerable<DefinedListItem>)_items);
                builder.AddAttribute(4, "CssClass", GetInputCssClass());
                builder.AddAttribute(5, "Value", _selectedValue);
                // Typing or picking updates only the local value. Parent notification comes from
                // ChangeDropdownValue.
                builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _selectedValue = value; }));
                builder.AddAttribute(7, "ValueExpression", (Expression<Func<string>>)(() => _selectedValue));
                builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
                {
                    // A pick reaches the handlers and ValueChanged through ChangeDropdownValue.
                    content.OpenComponent<ComboBoxEvents<string, DefinedListItem>>(22);
                    content.AddAttribute(23, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, DefinedListItem>>(this, ChangeDropdownValue));
                    content.CloseComponent();
                    if (AllowGrouping)
                    {
                        // The grouping and non-grouping branches use separate sequence numbers so
                        // the Blazor diff treats them as different content.
                        content.OpenComponent<ComboBoxTemplates<DefinedListItem>>(9);
                        content.AddAttribute(10, "GroupTemplate", groupTemplate);
                        content.AddAttribute(11, "ItemTemplate", itemTemplate);
                        content.CloseComponent();
                        content.OpenComponent<ComboBoxFieldSettings>(12);
                        content.AddAttribute(13, "GroupBy", "GroupByField");
                        content.AddAttribute(14, "Text", "DefinedListDescription");
                        content.AddAttribute(15, "Value", "DefinedListValue");
                        content.CloseComponent();
                    }
                    else
                    {
                        content.OpenComponent<ComboBoxTemplates<DefinedListItem>>(16);
                        content.AddAttribute(17, "ItemTemplate", itemTemplate);
                        content.CloseComponent();
                        content.OpenComponent<ComboBoxFieldSettings>(18);
                        content.AddAttribute(19, "Text", "DefinedListDescription");
                        content.AddAttribute(20, "Value", "DefinedListValue");
                        content.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            // The style block is written even when no combo box is drawn, so the item and heading
            // classes are always defined.
            builder.AddMarkupContent(21, "<style>\n    .b3-definedlist-group {\n        font-weight: bold;\n        font-size: larger;\n    }\n\n    .b3-definedlist-item {\n        margin-left: 10px;\n    }\n</style>");
        }

    }
}
