/*
 * Counts null, empty and non-string values as valid, so only values that were actually entered are
 * checked. Those are handed to a framework PhoneAttribute created once per attribute instance.
 */
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.UI.Components.Basic.Validators.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
public class BasicPhoneAttribute : ValidationAttribute
{
    private readonly PhoneAttribute _phoneAttribute;

    public BasicPhoneAttribute()
    {
        _phoneAttribute = new PhoneAttribute();
    }

    public override bool IsValid(object? value)
    {
        if (string.IsNullOrEmpty(value as string)) return true;

        return _phoneAttribute.IsValid(value as string);
    }
}
