namespace TELTATRO.UI.Core.Model.FieldDefinitions
{
    /// <summary>
    /// Text that a form shows but does not let the user change.
    /// </summary>
    public class ReadOnlyTextFieldDefinition : FieldDefinition
    {
        public ReadOnlyTextFieldDefinition(string name) : base(name, DataInputType.Text, typeof(string))
        {
        }
    }
}
