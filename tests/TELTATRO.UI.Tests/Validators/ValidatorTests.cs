/*
 * Runs one set of validation cases against both the Full and the Basic validators. The attribute
 * cases check that email and phone attributes accept an empty string and judge any value that is
 * given. The group cases build a contact through a factory delegate and then validate it with the
 * class-level group attribute. The field cases pass GenericEditFieldModel instances made from
 * number, text and bool definitions to GenericEditFieldValidator.IsValid. Each theory gets one
 * entry per set from a static member, so a case written once runs on both.
 */
using System.ComponentModel.DataAnnotations;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Basic = TELTATRO.UI.Components.Basic.Validators;
using Full = TELTATRO.UI.Components.Validators;

namespace TELTATRO.UI.Tests.Validators;

/// <summary>
/// The validators that 001 and 002 each hold, run on both.
/// </summary>
public class ValidatorTests
{
    /// <summary>
    /// Every input and its expected result are added once for the Full instance and once for the
    /// Basic one, so both sets get the same rows.
    /// </summary>
    public static TheoryData<ValidationAttribute, string, bool> AttributeCases()
    {
        var data = new TheoryData<ValidationAttribute, string, bool>();
        foreach (var email in new ValidationAttribute[] { new Full.Attributes.BasicEmailAttribute(), new Basic.Attributes.BasicEmailAttribute() })
        {
            data.Add(email, "", true);
            data.Add(email, "ada@example.org", true);
            // A host with no dot and a display-name form are both expected to fail.
            data.Add(email, "ada@localhost", false);
            data.Add(email, "Ada <ada@example.org>", false);
        }
        foreach (var phone in new ValidationAttribute[] { new Full.Attributes.BasicPhoneAttribute(), new Basic.Attributes.BasicPhoneAttribute() })
        {
            data.Add(phone, "", true);
            data.Add(phone, "+1 555 123 4567", true);
            data.Add(phone, "call me", false);
        }
        return data;
    }

    [Theory]
    [MemberData(nameof(AttributeCases))]
    public void Email_and_phone_attributes_accept_an_empty_value_and_check_a_given_one(ValidationAttribute attribute, string value, bool isValid) =>
        Assert.Equal(isValid, attribute.IsValid(value));

    /// <summary>
    /// The group check sits on the class, and each RequireOneInGroup names the group that property
    /// belongs to. Nick and Born have default values, so when Email and Phone are empty, Reach is
    /// the only group left with no filled member.
    /// </summary>
    [Full.Attributes.ValidateFormGroups]
    private class FullContact
    {
        [Full.Attributes.RequireOneInGroup("Reach"), Full.Attributes.BasicEmail] public string Email { get; set; }
        [Full.Attributes.RequireOneInGroup("Reach"), Full.Attributes.BasicPhone] public string Phone { get; set; }
        [Full.Attributes.RequireOneInGroup("Name"), Full.Attributes.RequireOneInGroup("Handle")] public string Nick { get; set; } = "ada";
        [Full.Attributes.RequireOneInGroup("Born")] public DateTime? Born { get; set; } = new(1815, 12, 10);
    }

    [Basic.Attributes.ValidateFormGroups]
    private class BasicContact
    {
        [Basic.Attributes.RequireOneInGroup("Reach"), Basic.Attributes.BasicEmail] public string Email { get; set; }
        [Basic.Attributes.RequireOneInGroup("Reach"), Basic.Attributes.BasicPhone] public string Phone { get; set; }
        [Basic.Attributes.RequireOneInGroup("Name"), Basic.Attributes.RequireOneInGroup("Handle")] public string Nick { get; set; } = "ada";
        [Basic.Attributes.RequireOneInGroup("Born")] public DateTime? Born { get; set; } = new(1815, 12, 10);
    }

    public static TheoryData<ValidationAttribute, Func<string, string, object>> Groups => new()
    {
        { new Full.Attributes.ValidateFormGroupsAttribute(), (email, phone) => new FullContact { Email = email, Phone = phone } },
        { new Basic.Attributes.ValidateFormGroupsAttribute(), (email, phone) => new BasicContact { Email = email, Phone = phone } },
    };

    [Theory]
    [MemberData(nameof(Groups))]
    public void A_group_needs_one_filled_member_and_every_filled_one_valid(ValidationAttribute groups, Func<string, string, object> contact)
    {
        // A null email with an empty phone leaves Reach with no filled member, and the test reads
        // ErrorMessage straight after this failing call to see that the group is named.
        Assert.False(groups.IsValid(contact(null, "")));
        Assert.Equal("Reach requires at least one valid value", groups.ErrorMessage);
        Assert.True(groups.IsValid(contact(null, "+1 555 123 4567")));
        // A valid phone does not make up for a filled but invalid email, because each filled
        // member must also pass its own attribute.
        Assert.False(groups.IsValid(contact("not an address", "+1 555 123 4567")));
    }

    public static TheoryData<Func<GenericEditFieldModel, string, (bool, string)>> FieldValidators => new()
    {
        new Full.GenericEditFieldValidator().IsValid,
        new Basic.GenericEditFieldValidator().IsValid,
    };

    [Theory]
    [MemberData(nameof(FieldValidators))]
    public void A_field_passes_at_its_bounds_and_fails_past_them(Func<GenericEditFieldModel, string, (bool, string)> isValid)
    {
        // Age is required and allows 1 to 10 inclusive, while Code needs at least 3 characters but
        // is not required.
        var age = new GenericEditFieldModel(new NumberFieldDefinition("Age", 1m, 10m), IsRequired: true);
        var code = new GenericEditFieldModel(new TextFieldDefinition("Code", DataInputType.Text, MinLength: 3));

        // A required bool field with an empty value still passes.
        Assert.Equal((true, null), isValid(new GenericEditFieldModel(new BoolFieldDefinition("Active"), IsRequired: true), ""));
        Assert.Equal((true, null), isValid(age, "1"));
        Assert.Equal((true, null), isValid(age, "10"));
        // A failure gives the field name and the broken bound, so 0 against a minimum of 1 names
        // both.
        Assert.Equal((false, "Age is less than the allowed value (1)!"), isValid(age, "0"));
        Assert.Equal((false, "Age is not a valid number!"), isValid(age, "ten"));
        Assert.Equal((false, "Code is shorter than the required length (3)!"), isValid(code, "ab"));
        // An empty value on an optional field is not length-checked.
        Assert.Equal((true, null), isValid(code, ""));
        // A URL whose host is an IP address is accepted for a Url field.
        Assert.Equal((true, null), isValid(new GenericEditFieldModel(new TextFieldDefinition("Site", DataInputType.Url)), "https://127.0.0.1/a"));
    }
}
