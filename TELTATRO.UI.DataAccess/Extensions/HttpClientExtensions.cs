/*
 * JSON helpers for HttpClient: the two write helpers serialize the payload with the ToJson
 * extension as UTF-8 application/json, and ReadContentAs reads the whole body as a string before
 * FromJson turns it into the requested type.
 */
using System.Diagnostics.CodeAnalysis;

namespace TELTATRO.UI.DataAccess.Extensions;

[SuppressMessage("ReSharper", "UnusedMember.Global")]
public static class HttpClientExtensions
{
    public static async Task<HttpResponseMessage> PostAsJson<T>(this HttpClient httpClient, string url, T data)
    {
        var requestContent = new StringContent(data.ToJson(), System.Text.Encoding.UTF8, "application/json");
        var response = await httpClient.PostAsync(url, requestContent);
        return response;
    }

    /// <summary>
    /// Returns the PutAsync task without awaiting it, so the caller's await observes the send.
    /// </summary>
    public static Task<HttpResponseMessage> PutAsJson<T>(this HttpClient httpClient, string url, T data)
    {
        var requestContent = new StringContent(data.ToJson(), System.Text.Encoding.UTF8, "application/json");
        var response = httpClient.PutAsync(url, requestContent);
        return response;
    }

    public static async Task<T> ReadContentAs<T>(this HttpResponseMessage response)
    {
        var dataAsString = await response.Content.ReadAsStringAsync();
        var result = dataAsString.FromJson<T>();
        return result;
    }
}
