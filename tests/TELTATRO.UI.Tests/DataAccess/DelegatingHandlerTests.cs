/*
 * Tests the two outgoing-request handlers by sending each request through an HttpMessageInvoker to
 * a fake inner handler that records what it received and answers with a chosen status. The
 * access-key handler should add its configured key only when the request has none. The token
 * handler should replace any Authorization header with a Bearer token and log when there is no
 * token. On a refusal, it should log the token's issuer and claims, but only in debug mode. Each
 * Send builds a fresh endpoint and attaches it as the handler's InnerHandler before the first
 * send.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Security.Claims;
using TELTATRO.ServiceInfrastructure.Configuration;
using TELTATRO.UI.DataAccess.Auth;
using TELTATRO.UI.DataAccess.Infrastructure;
using TELTATRO.WebInfrastructure.Auth;

namespace TELTATRO.UI.Tests.DataAccess;

public class DelegatingHandlerTests
{
    /// <summary>
    /// Stands in for the network. It keeps the request it was given, so a test can read the headers
    /// after the handler changed them, and answers with the status from its constructor, which lets
    /// a test simulate a refusal.
    /// </summary>
    private sealed class Endpoint(HttpStatusCode status) : HttpMessageHandler
    {
        public HttpRequestMessage Request { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Request = request;
            return Task.FromResult(new HttpResponseMessage(status));
        }
    }

    /// <summary>
    /// Always hands out the same token string.
    /// </summary>
    private sealed class Token(string token) : IAccessTokenProvider
    {
        public Task<string> GetTokenAsync() => Task.FromResult(token);
    }

    private static async Task<HttpRequestMessage> Send(DelegatingHandler handler, HttpRequestMessage request, HttpStatusCode status = HttpStatusCode.OK)
    {
        var endpoint = new Endpoint(status);
        // A DelegatingHandler cannot send without an inner handler, and the inner handler cannot
        // be replaced after the first send, so every call passes a newly built handler.
        handler.InnerHandler = endpoint;
        await new HttpMessageInvoker(handler).SendAsync(request, CancellationToken.None);
        return endpoint.Request;
    }

    [Fact]
    public async Task The_access_key_is_added_unless_the_request_has_one()
    {
        var sent = await Send(new ApiAccessKeyPropagationDelegatingHandler("configured"), new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/"));
        Assert.Equal("configured", Assert.Single(sent.Headers.GetValues("accessKey")));

        var own = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/");
        own.Headers.Add("accessKey", "from-browser");
        // A key already on the request is kept and the configured one is not added, so exactly one
        // value remains.
        sent = await Send(new ApiAccessKeyPropagationDelegatingHandler("configured"), own);
        Assert.Equal("from-browser", Assert.Single(sent.Headers.GetValues("accessKey")));
    }

    [Fact]
    public async Task The_bearer_token_replaces_the_authorization_and_a_missing_one_is_logged()
    {
        var logger = new RecordingEventLogger();
        var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/");
        request.Headers.Authorization = new("Basic", "old");
        var sent = await Send(new AccessTokenPropagationDelegatingHandler(new Token("abc"), logger, new ServiceConfiguration()), request);
        Assert.Equal("Bearer abc", sent.Headers.Authorization!.ToString());
        Assert.Empty(logger.SystemMessages);

        // With no sign-in the header still gets the Bearer scheme with no token after it, and
        // exactly one system message is logged.
        sent = await Send(new AccessTokenPropagationDelegatingHandler(new NoSignInAccessTokenProvider(), logger, new ServiceConfiguration()),
            new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/"));
        Assert.Equal("Bearer", sent.Headers.Authorization!.Scheme);
        Assert.Equal(["There is no access token!"], logger.SystemMessages);
    }

    [Fact]
    public async Task A_refusal_in_debug_mode_logs_the_tokens_claims()
    {
        // Builds an unsigned token with issuer "issuer-x" and two claims. In debug mode the log
        // lists the claims as name=value pairs joined by commas, in the order they were added.
        var jwt = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken("issuer-x", claims: [new Claim("sub", "ada"), new Claim("role", "admin")]));
        var logger = new RecordingEventLogger();

        await Send(new AccessTokenPropagationDelegatingHandler(new Token(jwt), logger, new ServiceConfiguration { DebugMode = false }),
            new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/"), HttpStatusCode.Forbidden);
        // The same logger is reused below, and this refusal with DebugMode off writes nothing, so
        // the later count covers only the debug-mode send.
        Assert.Empty(logger.SystemMessages);

        await Send(new AccessTokenPropagationDelegatingHandler(new Token(jwt), logger, new ServiceConfiguration { DebugMode = true }),
            new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/"), HttpStatusCode.Forbidden);
        // The debug-mode 403 writes two messages; the second carries the issuer and the claims.
        Assert.Equal(2, logger.SystemMessages.Count);
        Assert.Contains("issuer='issuer-x'", logger.SystemMessages[1]);
        Assert.Contains("sub=ada,role=admin", logger.SystemMessages[1]);
    }
}
