using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace TELTATRO.UI.Components.Basic.Validators.Attributes;

/// <summary>
/// For each Group named by RequireOneInGroup properties, at least one property must be filled, and
/// every filled one must pass its own attributes.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class ValidateFormGroupsAttribute : ValidationAttribute
{
    public override bool IsValid(object? value)
    {
        var type = value.GetType();

        // A property with several RequireOneInGroup attributes is in each of those groups.
        var groups = type.GetProperties().Where(x => Attribute.IsDefined(x, typeof(RequireOneInGroupAttribute)))
                        .SelectMany(x => x.GetCustomAttributes<RequireOneInGroupAttribute>().Select(a => (Property: x, a.Group)))
                        .GroupBy(x => x.Group, x => x.Property);

        foreach (var group in groups)
        {
            if (!HasAtLeastOneValidProperty(group.ToArray(), value))
            {
                // Names only the first failing group, because checking stops there.
                ErrorMessage = group.Key + " requires at least one valid value";
                return false;
            }
        }

        return true;
    }

    private bool HasAtLeastOneValidProperty(PropertyInfo[] properties, object? value)
    {
        // Start assuming none is valid
        bool atLeastOneValid = false;

        foreach (var property in properties)
        {
            var validationContext = new ValidationContext(value) { MemberName = property.Name };

            var propValue = property.GetValue(value);
            // Null and values whose text is empty count as not filled and are skipped rather than
            // failed; a number or date with a value is filled.
            if (propValue == null || string.IsNullOrEmpty(propValue.ToString()))
            {
                continue;
            }

            // A filled property that fails its own validation fails the whole group, even when
            // another member is valid.
            if (Validator.TryValidateProperty(propValue, validationContext, null))
            {
                atLeastOneValid = true;
            }
            else return false;
        }

        return atLeastOneValid;
    }
}
