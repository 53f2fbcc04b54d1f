using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace TELTATRO.UI.Components.Validators.Attributes
{
    /// <summary>
    /// Validates form groups
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ValidateFormGroupsAttribute : ValidationAttribute
    {
        /// <summary>
        /// Checks if the value is valid
        /// </summary>
        /// <param name="value">The value to check for validity</param>
        public override bool IsValid(object value)
        {
            // The value must be non-null; a null model throws here.
            Type valueType = value.GetType();

            // Only public instance properties carrying RequireOneInGroup take part, grouped by
            // their Group name; a property with several of them is in each of those groups.
            var groupsWhereAtLeastOneIsRequired = valueType
                    .GetProperties()
                    .Where(x => Attribute.IsDefined(x, typeof(RequireOneInGroupAttribute)))
                    .SelectMany(x => x.GetCustomAttributes<RequireOneInGroupAttribute>().Select(a => (Property: x, a.Group)))
                    .GroupBy(x => x.Group, x => x.Property) // Group properties by their group name
                ;

            // For every group that requires at least one we need to check if we have at least one - if not, there is an error!
            foreach (var requireOneInGroup in groupsWhereAtLeastOneIsRequired)
            {
                // Groups are checked in turn, and the first failing group decides ErrorMessage.
                if (!HasAtLeastOneValidProperty(requireOneInGroup.ToArray(), value))
                {
                    // ErrorMessage is overwritten on the attribute instance, so it reflects the
                    // most recent failure.
                    ErrorMessage = requireOneInGroup.Key + " requires at least one valid value";
                    return false;
                }
            }

            return true;
        }

        private bool HasAtLeastOneValidProperty(PropertyInfo[] properties, object value)
        {
            var result = false;

            // Go throuth the individual properities and validate each of the (Single than there will be no error)
            foreach (var property in properties)
            {
                // TryValidateProperty runs the property's own data-annotation attributes against
                // this value.
                var context = new ValidationContext(value) { MemberName = property.Name };
                var propertyValue = property.GetValue(value);

                // Unset members neither satisfy nor fail the group; an all-empty group returns
                // false.
                if (propertyValue == null || string.IsNullOrEmpty(propertyValue.ToString()))
                    continue; // If there is not value null or empty

                // Any filled member that fails its own validation fails the whole group, even if
                // another member is valid.
                if (Validator.TryValidateProperty(propertyValue, context, null))
                {
                    result = true; // At least one is valid
                }
                else
                {
                    // If there is an error immediately return false!
                    return false;
                }
            }

            return result;
        }
    }
}
