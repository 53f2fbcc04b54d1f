/*
 * Wraps outgoing HTTP calls so each response is logged and connection failures become
 * CouldNotConnectException. SendAsync forwards the request to the inner handler, logs the
 * response, then returns it, while two filtered catch blocks pick out refused sockets and aborted
 * I/O.
 */
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TELTATRO.UI.Core.Exceptions;
using TELTATRO.UI.DataAccess.Extensions;
using Microsoft.Extensions.Logging;

namespace TELTATRO.UI.DataAccess.Infrastructure;

public class LoggingDelegatingHandler : DelegatingHandler
{
    private readonly ILogger<LoggingDelegatingHandler> _logger;

    public LoggingDelegatingHandler(ILogger<LoggingDelegatingHandler> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Every response is logged and returned whatever its status. Only refused connections and
    /// aborted I/O become CouldNotConnectException, and all other exceptions pass through
    /// unchanged.
    /// </summary>
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        try
        {
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);

            // If this logging call throws, the response is not returned and the exception reaches
            // the caller unless a filter below matches it.
            await _logger.LogHttpResponse(response);

            return response;
        }
        catch (HttpRequestException ex) when (ex.InnerException is SocketException innerException &&
                                              innerException.SocketErrorCode == SocketError.ConnectionRefused)
        {
            _logger.LogCritical(ex, "Unable to connect to {RemoteUrl}. Please check the configuration to ensure the correct URL", request.RequestUri);
            // The original exception is not attached, so the log entry above is the only record of
            // its details.
            throw new CouldNotConnectException();
        }
        catch (TaskCanceledException tce) when (tce.InnerException is System.IO.IOException)
        {
            // A cancellation without an inner IOException, such as a timeout or a caller's
            // cancellation, fails this filter and propagates unchanged.
            _logger.LogCritical(tce, "Connection to {RemoteUrl} is aborted", request.RequestUri);
            throw new CouldNotConnectException();
        }
    }
}
