/*
 * Describes one column of a data list and checks whether its simplified name is in standard form,
 * using Humanizer to build names and labels. Equality and hashing use only Name, so two
 * definitions with the same Name are equal whatever their other properties. IsValid and
 * DisplayName both split SimplifiedName on underscores: a leading underscore means a plain name,
 * and one underscore separates a table part from a column part.
 */
using Humanizer;

namespace TELTATRO.UI.Core.DataAccess
{
    using System;

    public class ColumnDefinition
    {
        public string Name { get; init; }
        public Type Type { get; init; }
        public int ColumnNumber { get; init; }

        public bool IsGenerated { get; init; }
        public bool IsRequired { get; init; }
        public int RequiredAccessLevelForRead { get; init; }
        public int RequiredAccessLevelForModify { get; init; }
        public string SimplifiedName { get; init; }

        public string DisplayName => GetDisplayName(SimplifiedName);

        public bool Equals(ColumnDefinition other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ColumnDefinition)obj);
        }

        public override int GetHashCode()
        {
            return Name != null ? Name.GetHashCode() : 0;
        }

        /// <summary>
        /// Replaces "#" with "Number", then lets Dehumanize join the words in Pascal case. For
        /// example, "Order #" becomes "Order Number" and then "OrderNumber".
        /// </summary>
        public static string GetStandardColumnNameFrom(string sourceColumnName)
        {
            return sourceColumnName.Replace("#", "Number").Dehumanize();
        }

        /// <summary>
        /// A part is valid when dehumanizing it leaves it unchanged. With one underscore, each side
        /// is checked on its own, so "Customer_FirstName" passes and "Customer_first name" fails. A
        /// name with more than one underscore fails.
        /// </summary>
        public virtual bool IsValid()
        {
            if (SimplifiedName.StartsWith("_")) return true;

            if (!SimplifiedName.Contains("_"))
            {
                string expectedSimplifiedName = GetStandardColumnNameFrom(SimplifiedName);
                return expectedSimplifiedName == SimplifiedName;
            }

            string[] splitName = SimplifiedName.Split('_');
            if (splitName.Length > 2) return false;

            string expectedTableNameInfix = GetStandardColumnNameFrom(splitName[0]);
            string actualTableNameInfix = splitName[0];

            string expectedColumnName = GetStandardColumnNameFrom(splitName[1]);
            string actualColumnName = splitName[1];

            // Both the table part and the column part must already be in standard form.
            return expectedTableNameInfix == actualTableNameInfix && expectedColumnName == actualColumnName;
        }

        /// <summary>
        /// Humanizes to title case and shows " Or " as " / ". For example,
        /// "Customer_ShipToOrBillTo" gives "Ship To / Bill To". Names with several underscores are
        /// humanized whole, without that replacement.
        /// </summary>
        private string GetDisplayName(string simplifiedName)
        {
            if (!simplifiedName.Contains("_") || simplifiedName.StartsWith("_"))
            {
                return simplifiedName.Humanize(LetterCasing.Title).Replace(" Or ", " / ");
            }
            // The label comes from the simplified name's part after the underscore.
            string[] splitName = simplifiedName.Split('_');

            if (splitName.Length > 2) return simplifiedName.Humanize(LetterCasing.Title);
            string columnName = splitName[1].Humanize(LetterCasing.Title);

            columnName = columnName.Replace(" Or ", " / ");

            return columnName;
        }
    }
}
