using TELTATRO.Data.Core.Dictionaries;
using TELTATRO.UI.Core.Model;

namespace TELTATRO.UI.Components.Extensions
{
    /// <summary>
    /// These helpers build dropdown items from dictionary rows.
    /// </summary>
    public static class SelectListItemExtensions
    {
        /// <summary>
        /// Converts a list of dictionaries into items that can be shown in a selection list
        /// </summary>
        /// <param name="sourceItems">The rows to be converted</param>
        /// <param name="valueFieldName">The key holding the value of each item</param>
        /// <param name="displayTextFieldName">The key holding the text to be displayed for each item</param>
        /// <param name="selectedValue">The value of the item to be marked as selected</param>
        /// <returns>The converted items</returns>
        public static IEnumerable<SelectListItem> ToSelectListItems(this IEnumerable<IDictionary<string, object>> sourceItems,
            string valueFieldName = "FriendlyID", string displayTextFieldName = "FriendlyName", string? selectedValue = null)
        {
            var items = new List<SelectListItem>();
            foreach (IDictionary<string, object> sourceItem in sourceItems)
            {
                var item = new SelectListItem();
                // FriendlyID always reads the "FriendlyID" key, even when valueFieldName points
                // somewhere else.
                item.FriendlyID = SafeDictionaryValues.GetSafeStringValue(sourceItem, "FriendlyID");
                item.ID = SafeDictionaryValues.GetSafeStringValue(sourceItem, valueFieldName);
                item.Text = SafeDictionaryValues.GetSafeStringValue(sourceItem, displayTextFieldName);
                // The comparison is ordinal and exact, so every item whose ID equals selectedValue
                // is marked, and none when selectedValue is null.
                item.Selected = item.ID == selectedValue;
                items.Add(item);
            }

            return items;
        }
    }
}
