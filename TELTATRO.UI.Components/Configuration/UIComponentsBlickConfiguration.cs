namespace TELTATRO.UI.Components.Configuration;

/// <summary>
/// Configuration for Blazor UI Components.
/// </summary>
public sealed class UIComponentsBlickConfiguration
{
    /// <summary>
    /// The name of the section in the configuration file(appsettings.json).
    /// </summary>
    public const string SectionName = "UIComponentsBlick";
    
    /// <summary>
    /// Gets or sets the <see cref="string"/> title of the UI Components.
    /// </summary>
    public string Title { get; set; } = "TELTATRO UI Components";

    /// <summary>
    /// The Syncfusion Blazor license key.
    /// Set via configuration.
    /// </summary>
    public string SyncfusionLicenseKey { get; set; } = string.Empty;
}
