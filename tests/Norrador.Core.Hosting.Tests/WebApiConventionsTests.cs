/*
 * Starts the test app with the Norrador Web API conventions and checks the results on the wire:
 * JSON casing and date handling under each serializer, the 422 answer for invalid models, the
 * obsolete controller registration with FluentValidation, and the JSONP formatter. Each test
 * builds its own host, but the FluentValidation language manager is process-wide static state.
 */
using System.Net;
using System.Net.Http.Json;
using FluentValidation;
using Microsoft.AspNetCore.Builder;
using Norrador.Core.Hosting.Constants;
using Norrador.Core.Hosting.DependencyInjectionExtensions;
using Norrador.Core.Hosting.Formatters;
using Norrador.Core.Hosting.Models;
using Norrador.Core.Validation;

namespace Norrador.Core.Hosting.Tests;

public class WebApiConventionsTests
{
    /// <summary>
    /// The +03:00 offset in At shows whether a serializer keeps it or normalizes it.
    /// </summary>
    private static readonly object Named = new { Name = "Имя", At = "2026-01-02T13:00:00+03:00" };

    [Theory]
    [InlineData(SerializerType.NewtonsoftJson, """{"name":"Имя","at":"2026-01-02T13:00:00+03:00"}""")]
    [InlineData(SerializerType.SystemTextJson, """{"name":"Имя","at":"2026-01-02T10:00:00+00:00"}""")]
    public async Task Chosen_serializer_writes_camel_case_and_gets_the_json_options_callback(SerializerType type, string expected)
    {
        NorradorJsonSerializerOptions? options = null;
        // The callback captures the options object that the conventions build, for the check
        // below.
        var client = await TestApp.StartAsync(s => s.ConfigureNorradorWebApiConventions(type, null, o => options = o));

        var response = await client.PostAsJsonAsync("api/test-items/named", Named);

        Assert.Equal(expected, System.Text.RegularExpressions.Regex.Unescape(await response.Content.ReadAsStringAsync()));
        // Reading the options of the serializer that was not chosen throws.
        Assert.Throws<MemberAccessException>(() => type == SerializerType.NewtonsoftJson
            ? (object)options!.SystemTextJsonSerializerOptions
            : options!.NewtonsoftJsonSerializerOptions);
    }

    [Fact]
    public async Task Invalid_model_answers_422_with_model_state_compressed_and_language_manager_is_set_when_asked()
    {
        // The true argument asks for the Norrador language manager; the compression middleware
        // comes in through the app callback.
        var client = await TestApp.StartAsync(s => s.ConfigureNorradorWebApiConventions(SerializerType.NewtonsoftJson, true), app => app.UseResponseCompression());
        using var request = new HttpRequestMessage(HttpMethod.Post, "api/test-items/named") { Content = JsonContent.Create(new { }) };
        request.Headers.AcceptEncoding.ParseAdd("gzip");

        var response = await client.SendAsync(request);
        var body = await new StreamReader(new System.IO.Compression.GZipStream(await response.Content.ReadAsStreamAsync(), System.IO.Compression.CompressionMode.Decompress)).ReadToEndAsync();

        Assert.Equal(HttpStatusCode.UnprocessableEntity, response.StatusCode);
        // The empty body lacks the required Name, so the model state errors are keyed by the
        // camel-case name.
        Assert.StartsWith("""{"name":[""", body);
        Assert.IsType<NorradorLanguageManager>(ValidatorOptions.Global.LanguageManager);
    }

    [Fact]
    public async Task Obsolete_controllers_validate_arguments_with_the_validators_of_the_given_assemblies()
    {
#pragma warning disable CS0618
        // Validators are found in the assembly of the given type, so NamedModelValidator runs on
        // each bound NamedModel.
        var client = await TestApp.StartAsync(s => s.AddNorradorControllers(typeof(NamedModelValidator)));
#pragma warning restore CS0618

        var valid = await client.PostAsJsonAsync("api/test-items/named", Named);
        var invalid = await client.PostAsJsonAsync("api/test-items/named", new { Name = "forbidden" });

        Assert.StartsWith("""{"name":""", await valid.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.UnprocessableEntity, invalid.StatusCode);
    }

    [Fact]
    public async Task Jsonp_formatter_writes_a_string_as_javascript()
    {
        var client = await TestApp.StartAsync(s => s.ConfigureNorradorWebApiConventions(SerializerType.NewtonsoftJson, o => o.OutputFormatters.Add(new JsonpOutputFormatter())));
        using var request = new HttpRequestMessage(HttpMethod.Get, "api/test-items/jsonp");
        // Asking for text/javascript selects the added formatter, which writes the string as is,
        // without JSON quotes.
        request.Headers.Accept.ParseAdd("text/javascript");

        var response = await client.SendAsync(request);

        Assert.Equal("text/javascript", response.Content.Headers.ContentType!.MediaType);
        Assert.Equal("callback({})", await response.Content.ReadAsStringAsync());
    }
}
