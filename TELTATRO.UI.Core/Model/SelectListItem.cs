namespace TELTATRO.UI.Core.Model
{
    /// <summary>
    /// One option of a selection list.
    /// </summary>
    public class SelectListItem
    {
        public string ID { get; set; }

        public string FriendlyID { get; set; }

        public string Text { get; set; }

        public bool Selected { get; set; }
    }
}
