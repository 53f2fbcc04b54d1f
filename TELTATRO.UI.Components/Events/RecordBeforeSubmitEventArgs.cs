namespace TELTATRO.UI.Components.Events
{
    /// <summary>
    /// Information about a record that is about to be submitted, allowing the submission to be cancelled
    /// </summary>
    public class RecordBeforeSubmitEventArgs : EventArgs
    {
        public string ID { get; }

        public bool IsNew { get; }

        public IDictionary<string, object> Data { get; }

        /// <summary>
        /// A handler sets this to true to stop the submission; it always starts as false.
        /// </summary>
        public bool Cancelled { get; set; }

        public RecordBeforeSubmitEventArgs(string id, bool isNew, IDictionary<string, object> data)
        {
            ID = id;
            IsNew = isNew;
            Cancelled = false;
            Data = data;
        }
    }
}
