using System;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.UI.Components.Validators.Attributes
{
    /// <summary>
    /// Attribute to validate a basic email
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class BasicEmailAttribute : ValidationAttribute
    {
        private readonly BasicEmailValidator _emailValidator;

        /// <summary>
        /// Constructor
        /// </summary>
        public BasicEmailAttribute()
        {
            _emailValidator = new BasicEmailValidator();
        }

        /// <summary>
        /// Checks if value is valid
        /// </summary>
        public override bool IsValid(object value)
        {
            // Null, non-string values and empty strings all count as valid; requiredness is left
            // to a separate rule.
            if (string.IsNullOrEmpty(value as string))
                return true; // Not marked as required, then it doesn't matter if there is a value or not
            
            // Only the boolean is used; the validator's error message is discarded in favour of
            // the attribute's ErrorMessage.
            return _emailValidator.IsValid(value as string).IsValid;
        }
    }
}
