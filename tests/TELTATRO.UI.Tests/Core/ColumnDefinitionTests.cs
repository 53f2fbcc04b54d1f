/*
 * Checks ColumnDefinition's name rules, display names, standard-name conversion and equality. A
 * valid name is a single word, may start with underscores, and may have at most one underscore
 * between a prefix and the column part. Names with spaces or "#", or with two separators as in
 * A_B_C, fail.
 */
using TELTATRO.UI.Core.DataAccess;

namespace TELTATRO.UI.Tests.Core;

public class ColumnDefinitionTests
{
    /// <summary>
    /// SimplifiedName is set to Name so each case depends only on the given name.
    /// </summary>
    private static ColumnDefinition Column(string name) => new() { Name = name, SimplifiedName = name };

    [Theory]
    [InlineData("FirstName", true)]
    [InlineData("_id", true)]
    [InlineData("__rowNumber", true)]
    [InlineData("Customer_FirstName", true)]
    [InlineData("first name", false)]
    [InlineData("Order #", false)]
    [InlineData("Customer_first name", false)]
    [InlineData("A_B_C", false)]
    public void A_name_is_valid_only_in_standard_form(string name, bool isValid) =>
        Assert.Equal(isValid, Column(name).IsValid());

    /// <summary>
    /// The display name comes from the part after the prefix, split at capital letters, with "Or"
    /// between words shown as " / "; for example Test_PassOrFail gives "Pass / Fail".
    /// </summary>
    [Theory]
    [InlineData("FirstName", "First Name")]
    [InlineData("PassOrFail", "Pass / Fail")]
    [InlineData("Customer_FirstName", "First Name")]
    [InlineData("Test_PassOrFail", "Pass / Fail")]
    public void The_display_name_is_the_humanized_column_part(string name, string displayName) =>
        Assert.Equal(displayName, Column(name).DisplayName);

    [Fact]
    public void A_standard_name_spells_out_the_number_sign_and_drops_spaces()
    {
        // "#" becomes "Number", each word is capitalized and the spaces are dropped. Null throws,
        // though the exception type is not pinned.
        Assert.Equal("OrderNumber", ColumnDefinition.GetStandardColumnNameFrom("Order #"));
        Assert.Equal("DateCreated", ColumnDefinition.GetStandardColumnNameFrom("date created"));
        Assert.ThrowsAny<Exception>(() => ColumnDefinition.GetStandardColumnNameFrom(null));
    }

    [Fact]
    public void Definitions_with_the_same_name_are_equal()
    {
        // Equality and the hash code ignore Type: the same Name with int and with long compare
        // equal.
        var a = new ColumnDefinition { Name = "Age", Type = typeof(int) };
        var b = new ColumnDefinition { Name = "Age", Type = typeof(long) };

        Assert.Equal(a, b);
        Assert.Equal(a.GetHashCode(), b.GetHashCode());
        Assert.NotEqual(a, new ColumnDefinition { Name = "Size" });
    }
}
