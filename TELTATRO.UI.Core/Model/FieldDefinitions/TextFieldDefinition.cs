namespace TELTATRO.UI.Core.Model.FieldDefinitions
{
    /// <summary>
    /// Free text with optional length limits and a pattern; the message is shown when the pattern
    /// does not match.
    /// </summary>
    public class TextFieldDefinition : FieldDefinition
    {
        public int? MinLength { get; }

        public int? MaxLength { get; }

        public string RegexPattern { get; }

        public string RegexValidationMessage { get; }

        public TextFieldDefinition(string name, DataInputType InputType, int? MinLength = null, int? MaxLength = null,
            string RegexPattern = null, string RegexValidationMessage = null, bool IsRequired = false)
            : base(name, InputType, typeof(string), IsRequired)
        {
            this.MinLength = MinLength;
            this.MaxLength = MaxLength;
            this.RegexPattern = RegexPattern;
            this.RegexValidationMessage = RegexValidationMessage;
        }
    }
}
