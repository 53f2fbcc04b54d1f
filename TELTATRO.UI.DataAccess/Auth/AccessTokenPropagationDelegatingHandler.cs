/*
 * Outgoing HTTP handler that puts a bearer token from the access token provider on each request,
 * sends it on down the pipeline and returns the response unchanged. When the call is refused with
 * 401 or 403 while the service configuration is in debug mode, it decodes the token it sent and
 * writes the token's subject, issuer and claims to the system log, so the refusal can be traced to
 * the identity used.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using TELTATRO.ServiceInfrastructure;
using TELTATRO.ServiceInfrastructure.Configuration;
using TELTATRO.Common.Logging;
using TELTATRO.WebInfrastructure.Auth;
using Microsoft.Extensions.Primitives;

namespace TELTATRO.UI.DataAccess.Auth;

public sealed class AccessTokenPropagationDelegatingHandler : DelegatingHandler
{
    private readonly IAccessTokenProvider _accessTokenProvider;
    private readonly IEventLogger _eventLogger;
    private readonly IServiceConfiguration _serviceConfiguration;
    
    public AccessTokenPropagationDelegatingHandler(
        IAccessTokenProvider accessTokenProvider,
        IEventLogger eventLogger,
        IServiceConfiguration serviceConfiguration)
    {
        _accessTokenProvider = accessTokenProvider;
        _eventLogger = eventLogger;
        _serviceConfiguration = serviceConfiguration;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        // A token is fetched for every request, so any caching or refresh is up to the provider.
        string token = await _accessTokenProvider.GetTokenAsync();
        // A missing token is only logged; the request still goes out with the Bearer scheme and no
        // token value.
        if (token == null)
        {
            _eventLogger.AddToSystemLog("There is no access token!");
        }
            
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            
        var response = await base.SendAsync(request, cancellationToken);

        var statusCode = response.StatusCode;
        // Decoding needs a token, so requests sent without one skip this branch even in debug
        // mode.
        if ((statusCode == HttpStatusCode.Unauthorized || statusCode == HttpStatusCode.Forbidden) && _serviceConfiguration.DebugMode && token != null)
        {
            var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
            // ReadJwtToken only parses the token; it checks neither signature nor expiry.
            var decodedValue = handler.ReadJwtToken(token);
            // Claims become type=value pairs joined by commas, e.g. role=admin,scope=read.
            var allClaimTypes = decodedValue.Claims.Select(c => c.Type + "=" + c.Value);
            string allClaimTypesCSV = string.Join(',', allClaimTypes);
            
            _eventLogger.AddToSystemLog($"Error: Sending request to '{request.RequestUri}' with token {decodedValue.Subject}");
            _eventLogger.AddToSystemLog($"Error: Token '{decodedValue.Subject}': issuer='{decodedValue.Issuer}', claims='{allClaimTypesCSV}'");
        }
        
        
        // No retry happens on 401 or 403; the caller gets the original response.
        return response;
    }
}
