namespace TELTATRO.UI.Core.Model.FieldDefinitions
{
    /// <summary>
    /// A value that travels with the record but is not drawn on a form.
    /// </summary>
    public class HiddenTextFieldDefinition : FieldDefinition
    {
        public HiddenTextFieldDefinition(string name) : base(name, DataInputType.Text, typeof(string))
        {
        }
    }
}
