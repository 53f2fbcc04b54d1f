namespace TELTATRO.UI.Core.Model
{
    /// <summary>
    /// One row of the "DefinedList" data list, as the defined-list components show it.
    /// </summary>
    public class DefinedListItem
    {
        public string ID { get; set; }

        public string DefinedListType { get; set; }

        public string DefinedListValue { get; set; }

        public string DefinedListDescription { get; set; }

        public bool DefinedListDefault { get; set; }

        public int DefinedListSort { get; set; }

        public bool Selected { get; set; }

        /// <summary>
        /// The heading the item is listed under when a list groups its items.
        /// </summary>
        public string GroupByField { get; set; }

        /// <summary>
        /// The description, or the value when there is no description.
        /// </summary>
        public string DisplayText => string.IsNullOrEmpty(DefinedListDescription) ? DefinedListValue : DefinedListDescription;

        public DefinedListItem DeepCopy() => (DefinedListItem)MemberwiseClone();
    }
}
