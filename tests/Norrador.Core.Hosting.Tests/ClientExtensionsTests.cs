/*
 * Tests client-side helpers: the retry wrapper and how it treats failures and cancellation, and
 * how the client IP address is resolved from forwarded headers or the connection. They also cover
 * the factory that accepts any server certificate, and JSON converters that normalise dates to
 * UTC.
 */
using System.Net;
using System.Net.Security;
using System.Text.Json;
using Flurl.Http;
using Flurl.Http.Testing;
using Microsoft.AspNetCore.Http;
using Norrador.Core.Hosting.Extensions;
using Norrador.Core.Hosting.Infrastructure;
using Norrador.Core.Hosting.JsonConverters;

namespace Norrador.Core.Hosting.Tests;

public class ClientExtensionsTests
{
    [Fact]
    public async Task Failing_calls_are_retried_but_not_a_downstream_422()
    {
        // One counter is shared by both retry runs, so its final value adds up the calls from
        // each.
        var calls = 0;
        using var http = new HttpTest();
        // HttpTest catches every Flurl call in this test, and each one answers 422.
        http.RespondWith("", 422);

        // The first call throws HttpRequestException and is retried. The second call returns
        // calls, which is then 2.
        var result = await PollyRetryPoliciesExtensions.ExecuteWithRetryAsync(
            () => ++calls == 1 ? throw new HttpRequestException("сбой") : Task.FromResult(calls), 2, CancellationToken.None);
        // The 422 surfaces as FlurlHttpException after a single call, so the counter goes from 2
        // to 3 and no retry follows.
        await Assert.ThrowsAsync<FlurlHttpException>(() => PollyRetryPoliciesExtensions.ExecuteWithRetryAsync(
            () => { calls++; return "http://downstream.test/api".GetStringAsync(); }, 2, CancellationToken.None));

        Assert.Equal(2, result);
        Assert.Equal(3, calls);
    }

    [Fact]
    public async Task Retries_stop_when_the_caller_cancels()
    {
        // The action always throws, so only this 200 ms cancellation can end the retries.
        // ThrowsAnyAsync also accepts TaskCanceledException.
        using var cancellation = new CancellationTokenSource(TimeSpan.FromMilliseconds(200));

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => PollyRetryPoliciesExtensions.ExecuteWithRetryAsync<int>(
            () => throw new HttpRequestException("сбой"), 1, cancellation.Token));
    }

    [Fact]
    public void Client_address_prefers_forwarded_for_then_the_connection_as_ipv4()
    {
        var forwarded = new DefaultHttpContext();
        // Only the first address in the chain counts as the client.
        forwarded.Request.Headers["X-Forwarded-For"] = "203.0.113.5, 198.51.100.1";
        var direct = new DefaultHttpContext();
        // An IPv4-mapped IPv6 address is reported in dotted IPv4 form.
        direct.Connection.RemoteIpAddress = IPAddress.Parse("::ffff:192.0.2.7");
        var ipv6 = new DefaultHttpContext();
        // A pure IPv6 address is kept as it is and reported as "::1".
        ipv6.Connection.RemoteIpAddress = IPAddress.IPv6Loopback;

        Assert.Equal("203.0.113.5", new HttpContextAccessor { HttpContext = forwarded }.GetClientIpAddress());
        Assert.Equal("192.0.2.7", new HttpContextAccessor { HttpContext = direct }.GetClientIpAddress());
        Assert.Equal("::1", new HttpContextAccessor { HttpContext = ipv6 }.GetClientIpAddress());
        Assert.Equal("127.0.0.1", new HttpContextAccessor { HttpContext = null }.GetClientIpAddress());
    }

    [Fact]
    public void Untrusted_cert_factory_accepts_any_server_certificate()
    {
        var handler = (HttpClientHandler)new UntrustedCertClientFactory().CreateMessageHandler();

        // The callback returns true even though chain errors are reported.
        Assert.True(handler.ServerCertificateCustomValidationCallback!(new HttpRequestMessage(), null, null, SslPolicyErrors.RemoteCertificateChainErrors));
    }

    [Fact]
    public void Utc_converters_read_and_write_utc()
    {
        var options = new JsonSerializerOptions { Converters = { new UtcDateTimeConverter(), new UtcDateTimeOffsetConverter() } };
        // 13:00 at +03:00 is 10:00 UTC.
        const string local = "\"2026-01-02T13:00:00+03:00\"";

        var dateTime = JsonSerializer.Deserialize<DateTime>(local, options);

        Assert.Equal((DateTimeKind.Utc, 10), (dateTime.Kind, dateTime.Hour));
        Assert.Equal("\"2026-01-02T10:00:00Z\"", JsonSerializer.Serialize(dateTime, options));
        // A DateTimeOffset is written with a +00:00 offset instead of Z.
        Assert.Equal("\"2026-01-02T10:00:00+00:00\"", JsonSerializer.Serialize(JsonSerializer.Deserialize<DateTimeOffset>(local, options), options));
    }
}
