namespace TELTATRO.UI.Core.Model
{
    /// <summary>
    /// A field as a read-only record view shows it.
    /// </summary>
    public record GenericViewFieldModel(FieldDefinition FieldDefinition)
    {
        public string Name => FieldDefinition.FieldName;

        public string SimplifiedName => FieldDefinition.SimplifiedName;

        public string DisplayName => FieldDefinition.DisplayName;

        public Type Type => FieldDefinition.Type;
    }
}
