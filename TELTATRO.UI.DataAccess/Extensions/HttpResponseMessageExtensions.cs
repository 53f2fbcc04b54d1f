/*
 * Maps a failed HTTP response to a service exception by trying known error-body shapes in turn. A
 * 404 is handled first from the request URI alone; otherwise the body is read once and passed to
 * each Try method, which swallows deserialization errors and returns when its shape does not
 * match, or throws when it does. The first match wins, and when none matches a
 * GeneralServiceException is built from the reason phrase with the raw body as debug message.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using TELTATRO.ServiceInfrastructure.ErrorHandling;
using TELTATRO.ServiceInfrastructure.ErrorHandling.Exceptions;
using Newtonsoft.Json;

namespace TELTATRO.UI.DataAccess.Extensions;

[SuppressMessage("ReSharper", "UnusedMember.Global")]
public static class HttpResponseMessageExtensions
{
    public static async Task EnsureSuccessStatusCodeOrThrowServiceException2(this HttpResponseMessage response)
    {
        if (response.IsSuccessStatusCode) return;

        // A 404 throws before the body is read, carrying the requested absolute URI, which is null
        // when the response has no request message.
        if (response.StatusCode == HttpStatusCode.NotFound)
            throw new NotFoundServiceException(response.RequestMessage?.RequestUri?.AbsoluteUri);

        string rawContent = await response.Content.ReadAsStringAsync();

        // Order matters: the wrapped GeneralServiceException form is checked before a bare
        // ServiceErrorResponse, and the looser shapes come last.
        TryGeneralServiceException(rawContent);
        TryServiceErrorResponse(rawContent);
        TryHttpRequestException(rawContent);
        TryHttpError(rawContent);

        throw new GeneralServiceException(new ServiceErrorResponse { FriendlyMessage = response.ReasonPhrase, DebugMessage = rawContent});
    }

    /// <summary>
    /// Matches only a JSON object of string values that holds Message, ExceptionMessage,
    /// ExceptionType and StackTrace; with all four present, FriendlyMessage is taken from
    /// ExceptionMessage, Trace from StackTrace, and the whole body becomes the debug message.
    /// </summary>
    internal static void TryHttpError(string rawContent)
    {
        Dictionary<string, string> exceptionDictionary = null;
        try
        {
            exceptionDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(rawContent);
        }
        catch
        {
        }

        if (exceptionDictionary == null ||
            !exceptionDictionary.ContainsKey("Message") ||
            !exceptionDictionary.ContainsKey("ExceptionMessage") ||
            !exceptionDictionary.ContainsKey("ExceptionType") ||
            !exceptionDictionary.ContainsKey("StackTrace"))
        { }
        else
        {
            var serviceResponse = new ServiceErrorResponse();
            serviceResponse.DebugMessage = rawContent;
            // The timestamp is this client's local time, not the server's.
            serviceResponse.Timestamp = DateTime.Now;

            if (exceptionDictionary.ContainsKey("ExceptionMessage"))
            {
                serviceResponse.FriendlyMessage = exceptionDictionary["ExceptionMessage"];
            }
            else if (exceptionDictionary.ContainsKey("Message"))
            {
                serviceResponse.FriendlyMessage = exceptionDictionary["Message"];
            }

            if (exceptionDictionary.ContainsKey("StackTrace"))
            {
                serviceResponse.Trace = exceptionDictionary["StackTrace"];
            }

            throw new GeneralServiceException(serviceResponse);
        }
    }

    /// <summary>
    /// Any body that deserializes to a non-null HttpRequestException is accepted; its base
    /// exception message becomes the debug message and its own message the friendly one.
    /// </summary>
    private static void TryHttpRequestException(string rawContent)
    {

        HttpRequestException httpRequestException = null;
        try
        {
            httpRequestException = JsonConvert.DeserializeObject<HttpRequestException>(rawContent);
        }
        catch
        {
        }

        if (httpRequestException!=null)
        {
            throw new GeneralServiceException(new ServiceErrorResponse
            {
                DebugMessage = httpRequestException.GetBaseException().Message,
                FriendlyMessage = httpRequestException.Message,
                Trace = httpRequestException.StackTrace,
                Source = httpRequestException.Source,
                Timestamp = DateTime.Now
            });
        }
    }

    /// <summary>
    /// The deserialized exception is rethrown as is, but only when its ServiceErrorResponse carries
    /// a timestamp and a friendly message, which tells a real error payload from an unrelated
    /// object.
    /// </summary>
    private static void TryGeneralServiceException(string rawContent)
    {
        GeneralServiceException exception = null;
        try
        {
            exception = JsonConvert.DeserializeObject<GeneralServiceException>(rawContent);
        }
        catch
        {
        }

        if (exception?.ServiceErrorResponse != null && exception.ServiceErrorResponse.Timestamp != default &&
            !string.IsNullOrEmpty(exception.ServiceErrorResponse.FriendlyMessage))
        {
            // no need to log because the error is being logged at the source
            throw exception;
        }
    }

    private static void TryServiceErrorResponse(string rawContent)
    {
        ServiceErrorResponse serviceErrorResponse = null;
        try
        {
            serviceErrorResponse = JsonConvert.DeserializeObject<ServiceErrorResponse>(rawContent);
        }
        catch
        {
        }

        // Timestamp and FriendlyMessage are both required, so a body like {} deserializes but is
        // not treated as a service error.
        if (serviceErrorResponse != null && serviceErrorResponse.Timestamp != default &&
            !string.IsNullOrEmpty(serviceErrorResponse.FriendlyMessage))
        {
            // no need to log because the error is being logged at the source
            throw new GeneralServiceException(serviceErrorResponse);
        }
    }
}
