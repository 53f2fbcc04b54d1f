using System;

namespace TELTATRO.UI.Components.Validators.Attributes
{
    /// <summary>
    /// Validates that the field is valid if there is at least one field in a group with a value
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class RequireOneInGroupAttribute : Attribute
    {
        /// <summary>
        /// The group for this validation attribute, for which at least on fields must exist.
        /// </summary>
        public string Group { get; }

        /// <summary>
        /// A domain to check - e.g. for email where you only want emails of a specific domain
        /// </summary>
        public string AllowedDomain { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="groupName">The group for this validation attribute to form a valid rule</param>
        public RequireOneInGroupAttribute(string groupName)
        {
            // Properties sharing this exact name, compared case-sensitively, form one group.
            Group = groupName;
        }
    }
}
