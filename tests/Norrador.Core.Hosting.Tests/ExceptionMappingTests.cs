/*
 * Starts a test app with both exception filters and checks the status code and message for each
 * kind of failure thrown by a test controller. It also checks how downstream Flurl errors are
 * translated and how validation messages are read from error bodies. The last test covers the
 * helpers that build ValidationException.
 */
using System.Net;
using System.Text.Json.Nodes;
using Flurl.Http;
using Flurl.Http.Testing;
using Norrador.Core.Hosting.Attributes;
using Norrador.Core.Hosting.Constants;
using Norrador.Core.Hosting.DependencyInjectionExtensions;
using Norrador.Core.Hosting.Extensions;

namespace Norrador.Core.Hosting.Tests;

public class ExceptionMappingTests
{
    /// <summary>
    /// Maps each property name to an array of messages. The translator joins these messages with
    /// newlines in key order.
    /// </summary>
    private const string KeyValueBody = """{"Name":["Name is required"],"Id":["bad id"]}""";

    /// <summary>
    /// Each call starts a fresh app with both filters and requests fail/{kind}. It returns the
    /// status code with the body parsed as JSON.
    /// </summary>
    private static async Task<(HttpStatusCode, JsonNode?)> GetAsync(string kind)
    {
        var client = await TestApp.StartAsync(s => s.ConfigureNorradorWebApiConventions(SerializerType.NewtonsoftJson, o =>
        {
            o.Filters.Add<HandleUiExceptionAttribute>();
            o.Filters.Add<HandleIntegrationExceptionAttribute>();
        }));
        var response = await client.GetAsync($"api/test-items/fail/{kind}");
        return (response.StatusCode, JsonNode.Parse(await response.Content.ReadAsStringAsync()));
    }

    [Theory]
    [InlineData("validation", HttpStatusCode.UnprocessableEntity, "Сообщение об ошибке")]
    [InlineData("access", HttpStatusCode.Forbidden, "Нет доступа")]
    [InlineData("conflict", HttpStatusCode.Conflict, "Конфликт")]
    [InlineData("integration", HttpStatusCode.InternalServerError, "Сбой интеграции")]
    public async Task Exceptions_map_to_status_and_message(string kind, HttpStatusCode status, string message)
    {
        var (actual, body) = await GetAsync(kind);

        Assert.Equal(status, actual);
        // The body may be a bare JSON string, an object with "message", or a validation object
        // whose first error carries "errorMessage". Any of the three shapes is accepted.
        Assert.Equal(message, body is JsonValue ? body.GetValue<string>() : (string)(body!["message"] ?? body["errors"]![0]!["errorMessage"])!);
    }

    [Theory]
    [InlineData(422, HttpStatusCode.UnprocessableEntity)]
    [InlineData(403, HttpStatusCode.Forbidden)]
    [InlineData(409, HttpStatusCode.Conflict)]
    public async Task Downstream_errors_are_translated(int downstreamStatus, HttpStatusCode status)
    {
        using var http = new HttpTest();
        // The test controller's outgoing Flurl call gets this body and status instead of reaching
        // the network.
        http.RespondWith(KeyValueBody, downstreamStatus);

        var (actual, body) = await GetAsync("downstream");

        Assert.Equal(status, actual);
        // Only the 422 case carries the flattened validation text. The other statuses are checked
        // by code alone.
        if (downstreamStatus == 422)
            Assert.Equal($"Name is required{Environment.NewLine}bad id", (string)body!["errors"]![0]!["errorMessage"]!);
    }

    [Fact]
    public async Task Validation_message_is_read_from_array_and_key_value_bodies()
    {
        using var http = new HttpTest();
        // The three queued responses are used in order by the three GetMessageAsync calls.
        http.RespondWith("""{"errors":[{"errorMessage":"first"},{"errorMessage":"second"}]}""", 422)
            .RespondWith(KeyValueBody, 422)
            .RespondWith("oops", 500);

        Assert.Equal($"first{Environment.NewLine}second", await GetMessageAsync());
        Assert.Equal($"Name is required{Environment.NewLine}bad id", await GetMessageAsync());
        // A non-JSON 500 body yields no validation message, and a FlurlHttpException is thrown
        // instead.
        await Assert.ThrowsAsync<FlurlHttpException>(GetMessageAsync);
    }

    private static async Task<string> GetMessageAsync()
    {
        // The downstream call must fail under HttpTest first. Its exception is then turned into a
        // message.
        var exception = await Assert.ThrowsAsync<FlurlHttpException>(() => "http://downstream.test/api".GetStringAsync());
        return await exception.GetValidationMessageAsync(CancellationToken.None);
    }

    [Fact]
    public void Validation_exceptions_are_made_from_a_message_or_an_exception()
    {
        var fromMessage = "Неверное имя".CreateValidationException("Name");
        // A ValidationException built from another exception carries that exception's message
        // under an empty property name.
        var fromException = new InvalidOperationException("Внешнее").CreateValidationException();

        Assert.Equal(("Name", "Неверное имя"), (fromMessage.Errors.Single().PropertyName, fromMessage.Errors.Single().ErrorMessage));
        Assert.Equal(("", "Внешнее"), (fromException.Errors.Single().PropertyName, fromException.Errors.Single().ErrorMessage));
    }
}
