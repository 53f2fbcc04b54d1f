namespace TELTATRO.UI.DataAccess.Infrastructure;

public class UIComponentsOptions
{
    /// <summary>
    /// Base addresses for the services. Request paths in this library are relative.
    /// </summary>
    public string WriteServiceBaseUrl { get; set; }
    public string QueryServiceBaseUrl { get; set; }

    public TimeSpan OperationTimeout { get; set; }

    /// <summary>
    /// Allows to propagate the security layer from browser towards the API
    /// </summary>
    public string CRUDAPIAccessKey { get; set; }
}
