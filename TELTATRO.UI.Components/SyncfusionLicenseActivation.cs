/*
 * Reads the key from the injected options once, at host start. A blank or whitespace key is
 * skipped, so no license is registered. Stopping the host does nothing.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Syncfusion.Licensing;
using System.Threading;
using System.Threading.Tasks;

namespace TELTATRO.UI.Components;

/// <summary>
/// Registers the configured Syncfusion license key when the host starts.
/// </summary>
internal sealed class SyncfusionLicenseActivation : IHostedService
{
    private readonly IOptions<TELTATRO.UI.Components.Configuration.UIComponentsBlickConfiguration> _options;

    public SyncfusionLicenseActivation(IOptions<TELTATRO.UI.Components.Configuration.UIComponentsBlickConfiguration> options) => _options = options;

    public Task StartAsync(CancellationToken cancellationToken)
    {
        var skey = _options.Value.SyncfusionLicenseKey;
        if (!string.IsNullOrWhiteSpace(skey))
        {
            SyncfusionLicenseProvider.RegisterLicense(skey);
        }

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
