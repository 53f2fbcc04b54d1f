/*
 * Picks the HTML input type for a column. It keeps the preferred type when a static table lists
 * the column's CLR type for it, and otherwise falls back to Number or Text. Types are matched by
 * their GetDisplayName text rather than by Type identity.
 */
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Core.Model;
namespace TELTATRO.UI.Components.Basic.Parts;

public class HTMLInputTypeProvider
{
    private static readonly Dictionary<DataInputType, Type[]> _typesMap = new()
    {
        {DataInputType.Email,new[]{typeof(string)} },
        {DataInputType.Number,new[]{typeof(string), typeof(short),typeof(short?), typeof(int), typeof(int?), typeof(long), typeof(long?), typeof(float), typeof(float?), typeof(double), typeof(double?), typeof(decimal), typeof(decimal?) } },
        {DataInputType.Select,new[]{typeof(string) } },
        {DataInputType.Text,new[]{typeof(string) } },
        {DataInputType.Url,new[]{typeof(string) } }
    };

    /// <summary>
    /// Returns preferredInputType only when the map lists columnType for it; every other
    /// combination gets Number for a numeric column, else Text.
    /// </summary>
    public DataInputType GetValidHTMLInputType(string fieldName, DataInputType preferredInputType, Type columnType)
    {
        // For example, Email with an int column finds no entry. The int is numeric, so the result
        // is Number. Number with a string column matches and stays Number.
        KeyValuePair<DataInputType, Type[]> validTypes = _typesMap.FirstOrDefault(x => x.Key == preferredInputType
        && x.Value.Any(t => t.GetDisplayName() == columnType.GetDisplayName()));

        DataInputType htmlInputType = DataInputType.Text;

        // With no match, FirstOrDefault returns the default pair, whose Value array is null.
        // Comparing with the default pair therefore detects the miss.
        if (!validTypes.Equals(default(KeyValuePair<DataInputType, Type[]>)))
        {
            htmlInputType = validTypes.Key;
        }
        else
        {
            if (columnType.IsNumber())
            {
                htmlInputType = DataInputType.Number;
            }
        }

        return htmlInputType;
    }
}
