/*
 * Counts null, empty and non-string values as valid. Any other string is checked by
 * BasicEmailValidator, and only its IsValid flag is used.
 */
using TELTATRO.UI.Components.Validators;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.UI.Components.Basic.Validators.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
public class BasicEmailAttribute : ValidationAttribute
{
    public override bool IsValid(object? value)
    {
        if (string.IsNullOrEmpty(value as string)) return true;

        var result = new BasicEmailValidator().IsValid(value as string).IsValid;
        return result;
    }
}
