// Stand-in for Syncfusion's licensing and service registration (the product is not available
// here). A registered key is only recorded: this stand-in never treats any key as valid.
using Microsoft.Extensions.DependencyInjection;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>
        /// The key last handed to RegisterLicense, unchecked.
        /// </summary>
        public static string RegisteredKey { get; private set; }

        public static void RegisterLicense(string licenseKey) => RegisteredKey = licenseKey;
    }
}

namespace Syncfusion.Blazor
{
    public static class SyncfusionBlazorServiceCollectionExtensions
    {
        /// <summary>
        /// The stand-in controls need no services of their own.
        /// </summary>
        public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services) => services;
    }
}
