/*
 * Checks the two extension methods that turn a failed HttpResponseMessage into an exception.
 * EnsureSuccessStatusCodeOrThrowServiceException2 maps 404 to NotFoundServiceException and other
 * failures to GeneralServiceException. The exception's friendly message is read from a wrapped or
 * plain service error body, or from the reason phrase when the body is not JSON.
 * EnsureSuccessAsync raises SimpleFriendlyException when the body carries a FriendlyMessage and
 * otherwise an HttpRequestException with the status code.
 */
using System.Net;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.ServiceInfrastructure.ErrorHandling.Exceptions;
using TELTATRO.UI.DataAccess.Extensions;

namespace TELTATRO.UI.Tests.DataAccess;

/// <summary>
/// How a failed response becomes an exception, by the shape of its body.
/// </summary>
public class HttpResponseErrorTests
{
    /// <summary>
    /// Each response carries the reason phrase "Reason" and a request address, so a test can tell
    /// which of the two ends up in the exception.
    /// </summary>
    private static HttpResponseMessage Response(HttpStatusCode status, string body) => new(status)
    {
        Content = new StringContent(body),
        ReasonPhrase = "Reason",
        RequestMessage = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/scalar/Demo")
    };

    [Fact]
    public async Task A_success_throws_nothing()
    {
        await Response(HttpStatusCode.OK, "{}").EnsureSuccessStatusCodeOrThrowServiceException2();
        await Response(HttpStatusCode.OK, "{}").EnsureSuccessAsync();
    }

    [Fact]
    public async Task Not_found_names_the_address()
    {
        // The body is empty, so the message can only name the address taken from the request.
        var error = await Assert.ThrowsAsync<NotFoundServiceException>(() =>
            Response(HttpStatusCode.NotFound, "").EnsureSuccessStatusCodeOrThrowServiceException2());
        Assert.Contains("http://127.0.0.1/scalar/Demo", error.Message);
    }

    [Theory]
    [InlineData("""{"ServiceErrorResponse":{"FriendlyMessage":"Wrapped","Timestamp":"2026-01-02T03:04:05"}}""", "Wrapped")]
    [InlineData("""{"FriendlyMessage":"Plain","Timestamp":"2026-01-02T03:04:05"}""", "Plain")]
    [InlineData("not json", "Reason")]
    public async Task A_service_error_keeps_its_friendly_message(string body, string friendlyMessage)
    {
        var error = await Assert.ThrowsAsync<GeneralServiceException>(() =>
            Response(HttpStatusCode.BadRequest, body).EnsureSuccessStatusCodeOrThrowServiceException2());
        Assert.Equal(friendlyMessage, error.ServiceErrorResponse.FriendlyMessage);
    }

    [Fact]
    public async Task Any_other_json_object_is_read_as_an_http_request_exception()
    {
        var error = await Assert.ThrowsAsync<GeneralServiceException>(() =>
            Response(HttpStatusCode.BadRequest, """{"Message":"M","ExceptionMessage":"Inner","ExceptionType":"T","StackTrace":"S"}""")
                .EnsureSuccessStatusCodeOrThrowServiceException2());
        // A JSON object without FriendlyMessage yields the default HttpRequestException message.
        // It is compared against a newly built exception, so the test does not depend on that
        // text.
        Assert.Equal(new HttpRequestException().Message, error.ServiceErrorResponse.FriendlyMessage);
    }

    [Fact]
    public async Task A_friendly_message_becomes_a_simple_friendly_exception_and_none_an_http_error()
    {
        var friendly = await Assert.ThrowsAsync<SimpleFriendlyException>(() =>
            Response(HttpStatusCode.InternalServerError, """{"FriendlyMessage":"Try later"}""").EnsureSuccessAsync());
        Assert.Equal("Try later", friendly.Message);

        var plain = await Assert.ThrowsAsync<HttpRequestException>(() =>
            Response(HttpStatusCode.InternalServerError, "{}").EnsureSuccessAsync());
        Assert.Equal(HttpStatusCode.InternalServerError, plain.StatusCode);
    }
}
