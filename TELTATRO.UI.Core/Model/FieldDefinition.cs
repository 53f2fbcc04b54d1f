using TELTATRO.UI.Core.DataAccess;

namespace TELTATRO.UI.Core.Model
{
    /// <summary>
    /// Describes one field of a record: its name, value type and how it is entered. Names and
    /// labels follow the column naming rules of ColumnDefinition.
    /// </summary>
    public class FieldDefinition
    {
        public string FieldName { get; }

        public DataInputType InputType { get; }

        public Type Type { get; }

        public bool IsRequired { get; }

        public FieldDefinition(string name, DataInputType dataInputType, Type type, bool isRequired = false)
        {
            FieldName = name;
            InputType = dataInputType;
            Type = type;
            IsRequired = isRequired;
        }

        public string SimplifiedName => ColumnDefinition.GetStandardColumnNameFrom(FieldName);

        public string DisplayName => new ColumnDefinition { Name = FieldName, SimplifiedName = SimplifiedName }.DisplayName;
    }
}
