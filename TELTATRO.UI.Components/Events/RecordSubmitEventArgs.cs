namespace TELTATRO.UI.Components.Events
{
    /// <summary>
    /// Information about a record that has been submitted
    /// </summary>
    public class RecordSubmitEventArgs : EventArgs
    {
        /// <summary>
        /// Data is the same dictionary instance that was passed in, not a copy.
        /// </summary>
        public string ID { get; }

        public IDictionary<string, object> Data { get; }

        public bool IsNew { get; }

        public RecordSubmitEventArgs(string id, bool isNew, IDictionary<string, object> data)
        {
            ID = id;
            IsNew = isNew;
            Data = data;
        }
    }
}
