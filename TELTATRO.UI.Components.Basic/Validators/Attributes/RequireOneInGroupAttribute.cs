/*
 * Puts a property into a named group, set by groupName. ValidateFormGroupsAttribute then requires
 * at least one filled, valid property in each group.
 */
namespace TELTATRO.UI.Components.Basic.Validators.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
public class RequireOneInGroupAttribute : Attribute
{
    public string AllowedDomain { get; set; }
    public string Group { get; }

    public RequireOneInGroupAttribute(string groupName)
    {
        Group = groupName;
    }
}
