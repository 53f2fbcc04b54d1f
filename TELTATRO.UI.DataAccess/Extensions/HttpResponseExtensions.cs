/*
 * Turns a failed response into an exception, preferring the server's own message.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using TELTATRO.ServiceInfrastructure.ErrorHandling;
using TELTATRO.Common.ErrorHandling.Exceptions;

namespace TELTATRO.UI.DataAccess.Extensions;

[SuppressMessage("ReSharper", "UnusedMember.Global")]
public static class HttpResponseExtensions
{
    /// <summary>
    /// On failure the body is read as a ServiceErrorResponse; a non-empty FriendlyMessage is thrown
    /// as SimpleFriendlyException, otherwise EnsureSuccessStatusCode raises the standard
    /// HttpRequestException for the status code.
    /// </summary>
    public static async Task EnsureSuccessAsync(this HttpResponseMessage responseMessage)
    {
        if (responseMessage.IsSuccessStatusCode) return;

        var serverError = await responseMessage.ReadContentAs<ServiceErrorResponse>();
        if (string.IsNullOrEmpty(serverError?.FriendlyMessage))
            responseMessage.EnsureSuccessStatusCode();
        else
        {
            throw new SimpleFriendlyException(serverError.FriendlyMessage);
        }
    }
}
