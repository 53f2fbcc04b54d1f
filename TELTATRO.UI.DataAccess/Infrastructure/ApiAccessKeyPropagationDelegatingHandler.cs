/*
 * Adds the configured API access key as an accessKey header on outgoing requests unless the
 * request already carries a non-empty one, so a key set by the caller wins.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using TELTATRO.ServiceInfrastructure.Configuration;

namespace TELTATRO.UI.DataAccess.Infrastructure;

public sealed class ApiAccessKeyPropagationDelegatingHandler : DelegatingHandler
{
    private readonly string _accessKey;


    public ApiAccessKeyPropagationDelegatingHandler(string accessKey)
    {
        _accessKey = accessKey;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        // An accessKey header whose first value is empty does not count; the configured key is
        // then added as a further value of that header.
        if (!(request.Headers.Contains("accessKey") && request.Headers.GetValues("accessKey").FirstOrDefault()?.Length > 0))
        {
            request.Headers.Add("accessKey", _accessKey);
        }

        var response = await base.SendAsync(request, cancellationToken);
        return response;
    }
}
