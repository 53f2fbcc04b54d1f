/*
 * Describes one column of a data list and derives its validity and display label from
 * SimplifiedName using Humanizer. Two definitions are equal when their Name matches, and the hash
 * code comes from Name alone, so equality and hashing agree in sets and dictionaries.
 */
using Humanizer;

namespace TELTATRO.UI.DataAccess;

public class ColumnDefinition
{
    public string Name { get; init; }
    public System.Type Type { get; init; }

    public int ColumnNumber { get; init; }
    public bool IsGenerated { get; init; }
    public bool IsRequired { get; init; }
    public int RequiredAccessLevelForRead { get; init; }
    public int RequiredAccessLevelForModify { get; init; }

    public string SimplifiedName { get; init; }
    public string DisplayName => GetDisplayName(SimplifiedName);

    public bool Equals(ColumnDefinition other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return string.Equals(Name, other.Name);
    }

    public override bool Equals(object? obj)
    {
        if (obj == null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((ColumnDefinition) obj);
    }

    public override int GetHashCode()
    {
        return (Name != null ? Name.GetHashCode() : 0);
    }

    /// <summary>
    /// Replaces '#' with 'Number', then dehumanizes into one PascalCase word; e.g. 'Order #'
    /// becomes 'Order Number' and then 'OrderNumber'.
    /// </summary>
    public static string GetStandardColumnNameFrom(string sourceColumnName)
    {
        return sourceColumnName.Replace("#", "Number").Dehumanize();
    }

    /// <summary>
    /// A name is valid when it already equals its own standard form, so 'Order #' is rejected
    /// because standardizing would change it. Names starting with '_' are always accepted, and a
    /// name with underscores may have at most two parts, each checked on its own. SimplifiedName
    /// must be set before calling.
    /// </summary>
    public virtual bool IsValid()
    {
        if (SimplifiedName.StartsWith("_")) return true;

        if (SimplifiedName.Contains("_"))
        {
            var nameParts = SimplifiedName.Split('_');
            if (nameParts.Length > 2)
                return false;

            var standardFirstPart = GetStandardColumnNameFrom(nameParts[0]);
            var standardSecondPart = GetStandardColumnNameFrom(nameParts[1]);
            return (standardFirstPart == nameParts[0] && standardSecondPart == nameParts[1]);
        }
        else
        {
            var standardName = GetStandardColumnNameFrom(SimplifiedName);
            return (standardName == SimplifiedName);
        }
    }

    /// <summary>
    /// For a two-part name only the part after the underscore is shown, e.g. 'Customer_FullName'
    /// gives 'Full name'; other names are humanized whole.
    /// </summary>
    private string GetDisplayName(string simplifiedName)
    {
        if (!simplifiedName.Contains("_") || simplifiedName.StartsWith("_"))
        {
            return simplifiedName.Humanize().Replace(" Or ", " / ");
        }
        var nameParts = simplifiedName.Split('_');
        if (nameParts.Length > 2)
            return simplifiedName.Humanize();

        var humanizedName = nameParts[1].Humanize();
        humanizedName = humanizedName.Replace(" Or ", " / ");
        return humanizedName;
    }
}
