namespace TELTATRO.UI.Components.Basic.Configuration;

/// <summary>
/// Configuration for the Basic UI components.
/// </summary>
public sealed class UIBasicBlickConfiguration
{
    /// <summary>
    /// The name of the section in the configuration file(appsettings.json).
    /// </summary>
    public const string SectionName = "UIBasicBlick";

    /// <summary>
    /// Gets or sets the <see cref="string"/> title of the Basic UI components.
    /// </summary>
    public string Title { get; set; } = "TELTATRO Basic UI";
}
