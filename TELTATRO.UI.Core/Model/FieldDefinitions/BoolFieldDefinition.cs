/*
 * Makes a bool-typed field; the enum has no checkbox member, so the base gets DataInputType.Text.
 */
namespace TELTATRO.UI.Core.Model.FieldDefinitions
{
    /// <summary>
    /// A yes/no field.
    /// </summary>
    public class BoolFieldDefinition : FieldDefinition
    {
        public BoolFieldDefinition(string name, bool IsRequired = false)
            : base(name, DataInputType.Text, typeof(bool), IsRequired)
        {
        }
    }
}
