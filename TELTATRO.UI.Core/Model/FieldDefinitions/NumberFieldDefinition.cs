namespace TELTATRO.UI.Core.Model.FieldDefinitions
{
    /// <summary>
    /// A number with optional inclusive bounds and a step; the value type is decimal unless given.
    /// </summary>
    public class NumberFieldDefinition : FieldDefinition
    {
        public decimal? MinValue { get; }

        public decimal? MaxValue { get; }

        public decimal? Step { get; }

        public NumberFieldDefinition(string name, decimal? MinValue = null, decimal? MaxValue = null, decimal? Step = null,
            bool IsRequired = false, Type Type = null)
            : base(name, DataInputType.Number, Type ?? typeof(decimal), IsRequired)
        {
            this.MinValue = MinValue;
            this.MaxValue = MaxValue;
            this.Step = Step;
        }
    }
}
