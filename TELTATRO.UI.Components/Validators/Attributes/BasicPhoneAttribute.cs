using System;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.UI.Components.Validators.Attributes
{
    /// <summary>
    ///  Attribute that validates a basic phone number
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class BasicPhoneAttribute : ValidationAttribute
    {
        private readonly PhoneAttribute _phoneAttribute;

        /// <summary>
        /// Constructor
        /// </summary>
        public BasicPhoneAttribute()
        {
            _phoneAttribute = new PhoneAttribute();
        }

        /// <summary>
        /// Check if value is valid
        /// </summary>
        public override bool IsValid(object value)
        {
            // Empty or non-string values pass, so an optional phone field may be left blank.
            if (string.IsNullOrEmpty(value as string))
                return true;
            
            // Delegates to the framework PhoneAttribute, reusing a single instance per attribute.
            return _phoneAttribute.IsValid(value as string);
        }
    }
}
