// Stand-in for the maker's TELTATRO.Data.Core library (not available here): safe reads from
// record dictionaries and the filter the query service takes.
using System.Globalization;

namespace TELTATRO.Data.Core.Dictionaries
{
    /// <summary>
    /// Reads a record's value by key; a missing key or an unreadable value gives null (0 for
    /// numbers) instead of an exception.
    /// </summary>
    public static class SafeDictionaryValues
    {
        public static string GetSafeStringValue(this IDictionary<string, object> record, string key) =>
            record != null && key != null && record.TryGetValue(key, out var value)
                ? Convert.ToString(value, CultureInfo.InvariantCulture)
                : null;

        public static bool? GetSafeBooleanValue(this IDictionary<string, object> record, string key)
        {
            var text = record.GetSafeStringValue(key);
            if (bool.TryParse(text, out var flag)) return flag;
            return long.TryParse(text, out var number) ? number != 0 : null;
        }

        public static int GetSafeIntValue(this IDictionary<string, object> record, string key) =>
            decimal.TryParse(record.GetSafeStringValue(key), NumberStyles.Number, CultureInfo.InvariantCulture, out var number)
                ? (int)number
                : 0;
    }
}

namespace TELTATRO.Data.Core.QueryParameters
{
    /// <summary>
    /// Selects the rows whose columns equal all the given values.
    /// </summary>
    public class DataListItemsFilter
    {
        public IDictionary<string, object> FieldValues { get; set; } = new Dictionary<string, object>();
    }
}
