/*
 * Checks the string and row helpers and both HTML input-type providers: rows become select items,
 * conversions fail softly, strings are tested and cleaned, and an input type is kept or replaced
 * by the column's type. The string checks set the current culture to invariant and restore it in a
 * finally block, so date and decimal parsing give the same result on any machine. Both providers
 * run the same input-type theory, fed as method delegates from one member data list.
 */
using System.Globalization;
using TELTATRO.UI.Components.Extensions;
using TELTATRO.UI.Core.Model;
using BasicTypes = TELTATRO.UI.Components.Basic.Parts.HTMLInputTypeProvider;
using FullTypes = TELTATRO.UI.Components.Parts.HTMLInputTypeProvider;

namespace TELTATRO.UI.Tests.Validators;

public class HelperTests
{
    [Fact]
    public void Rows_become_select_list_items_and_the_chosen_one_is_marked()
    {
        IDictionary<string, object>[] rows =
        [
            new Dictionary<string, object> { ["FriendlyID"] = "C001", ["_id"] = "c-1", ["FriendlyName"] = "Ada" },
            new Dictionary<string, object> { ["FriendlyID"] = "C002", ["_id"] = "c-2", ["FriendlyName"] = "Grace" },
        ];

        // "_id" is the key column, so it becomes each item's ID, while FriendlyID and FriendlyName
        // fill FriendlyID and Text; only the row whose key equals selectedValue, here "c-2", is
        // marked selected.
        var items = rows.ToSelectListItems("_id", selectedValue: "c-2").ToList();

        Assert.Equal(["c-1", "c-2"], items.Select(i => i.ID));
        Assert.Equal(["C001", "C002"], items.Select(i => i.FriendlyID));
        Assert.Equal(["Ada", "Grace"], items.Select(i => i.Text));
        Assert.Equal([false, true], items.Select(i => i.Selected));
    }

    [Fact]
    public void Conversions_report_failure_instead_of_throwing()
    {
        Assert.True("12".TryParse(out int twelve));
        Assert.Equal(12, twelve);
        Assert.False("twelve".TryParse(out int _));
        // The space in "1 200.5" is dropped, giving 1200.5, and text that cannot be parsed comes
        // back as null rather than throwing.
        Assert.Equal(1200.5, "1 200.5".ParseIntoType(typeof(double)));
        Assert.Null("x".ParseIntoType(typeof(int)));
        // The sign, comma and dot stay with the digits, while the space and currency sign are
        // removed.
        Assert.Equal("-1,200.5", "-1,200.5 €".OnlyNumeric());
    }

    [Fact]
    public void String_checks()
    {
        var culture = CultureInfo.CurrentCulture;
        // Without this, date and decimal results could change with the test machine's culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            Assert.Equal("my_field_1", "My Field-1".ToSafeJavascript());
            Assert.True("2024-05-17".IsValidDateTime());
            Assert.False(" ".IsValidDateTime());
            Assert.True("ada@example.org".IsValidEmail());
            Assert.False("ada".IsValidEmail());
            Assert.True("AQID".IsBase64String());
            Assert.False("A?".IsBase64String());
            Assert.True("ProfilePhotoUrl".ContainsAny(StringComparison.InvariantCultureIgnoreCase, "image", "photo"));
            Assert.False("Name".ContainsAny(StringComparison.InvariantCultureIgnoreCase));
            // "1.23456" comes back as 1.23, the minus sign is dropped so "-5" gives 5, text with
            // no digits gives 0, and the given separator is read as the decimal point.
            Assert.Equal(1.23m, "1.23456".ToCleanDecimal('.'));
            Assert.Equal(5m, "-5".ToCleanDecimal('.'));
            Assert.Equal(0m, "abc".ToCleanDecimal('.'));
            Assert.Equal(1.5m, "1,5".ToCleanDecimal(','));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    /// <summary>
    /// One delegate per provider, so the theory checks both with the same cases.
    /// </summary>
    public static TheoryData<Func<string, DataInputType, Type, DataInputType>> TypeProviders => new()
    {
        new FullTypes().GetValidHTMLInputType,
        new BasicTypes().GetValidHTMLInputType,
    };

    [Theory]
    [MemberData(nameof(TypeProviders))]
    public void An_input_type_is_kept_only_where_the_column_type_allows_it(Func<string, DataInputType, Type, DataInputType> inputType)
    {
        Assert.Equal(DataInputType.Email, inputType("Mail", DataInputType.Email, typeof(string)));
        Assert.Equal(DataInputType.Number, inputType("Age", DataInputType.Number, typeof(int?)));
        // A requested type that the column type rules out is replaced: Email on an int column
        // comes back as Number, and Number on a DateTime column comes back as Text, while int?
        // still counts as numeric.
        Assert.Equal(DataInputType.Number, inputType("Age", DataInputType.Email, typeof(int)));
        Assert.Equal(DataInputType.Text, inputType("Born", DataInputType.Number, typeof(DateTime)));
    }
}
