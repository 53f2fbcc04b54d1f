using Microsoft.Extensions.Logging;

namespace TELTATRO.UI.DataAccess.Extensions;

public static class LoggerExtensions
{
    /// <summary>
    /// A success is logged as debug; a failure as a warning with the body the service answered.
    /// </summary>
    public static async Task LogHttpResponse(this ILogger logger, HttpResponseMessage response)
    {
        var request = response.RequestMessage;
        if (response.IsSuccessStatusCode)
        {
            logger.LogDebug("{Method} {Url} answered {StatusCode}", request?.Method, request?.RequestUri, (int)response.StatusCode);
            return;
        }

        var body = await response.Content.ReadAsStringAsync();
        logger.LogWarning("{Method} {Url} answered {StatusCode}: {Body}", request?.Method, request?.RequestUri, (int)response.StatusCode, body);
    }
}
