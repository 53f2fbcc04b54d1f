namespace TELTATRO.UI.Core.Model
{
    /// <summary>
    /// The HTML input type a field is edited with; the lower-cased name is the input's type
    /// attribute.
    /// </summary>
    public enum DataInputType
    {
        Text,
        Number,
        Email,
        Password,
        Url,
        Select
    }
}
