using TELTATRO.UI.Core.Model.FieldDefinitions;

namespace TELTATRO.UI.Core.Model
{
    /// <summary>
    /// A field as an edit form shows it. It is required when either the form or the definition
    /// says so.
    /// </summary>
    public record GenericEditFieldModel(FieldDefinition FieldDefinition, bool IsRequired = false)
    {
        public bool IsRequired { get; } = IsRequired || FieldDefinition.IsRequired;

        /// <summary>
        /// When set, the field keeps its value after a submit resets the form.
        /// </summary>
        public bool KeepsValueOnReset { get; init; }

        public bool IsForeignKey => FieldDefinition is ForeignKeyFieldDefinition;

        public string Name => FieldDefinition.FieldName;

        public string SimplifiedName => FieldDefinition.SimplifiedName;

        public string DisplayName => FieldDefinition.DisplayName;

        public Type Type => FieldDefinition.Type;
    }
}
