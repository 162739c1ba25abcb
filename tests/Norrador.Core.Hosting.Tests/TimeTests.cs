/*
 * Hosts the test controller with the Norrador time services over a fixed server clock and zone,
 * then checks how UTC dates are shown locally. A request may carry a UI offset header; without it,
 * the zone of the injected TimeProvider decides.
 */
using System.Text.Json;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Norrador.Core.Hosting.Constants;
using Norrador.Core.Hosting.DependencyInjectionExtensions;
using Norrador.Core.Hosting.NorradorTime.AutoMapper;

namespace Norrador.Core.Hosting.Tests;

public class TimeTests
{
    private const string Url = "api/test-items/{0}?date={1}";

    private static Task<HttpClient> StartAsync(Action<IServiceCollection>? configure = null) =>
        TestApp.StartAsync(s =>
        {
            s.AddSingleton<TimeProvider>(new ServerTimeProvider());
            configure?.Invoke(s);
            s.ConfigureNorradorWebApiConventions(SerializerType.SystemTextJson).AddNorradorTime();
        });

    private static async Task<string[]> GetAsync(HttpClient client, string action, string? offset, string date = "2026-01-02T10:00:00Z")
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, string.Format(Url, action, date));
        if (offset != null)
            request.Headers.Add(HttpContextSettings.UiTimeZoneOffset, offset);
        var response = await client.SendAsync(request);
        return JsonSerializer.Deserialize<string[]>(await response.Content.ReadAsStringAsync())!;
    }

    [Fact]
    public async Task Utc_dates_become_local_by_the_request_offset_or_else_the_server_zone()
    {
        var client = await StartAsync();

        // An offset of -180 yields +03:00, so 10:00Z becomes 13:00 and the fixed now of 05:30Z
        // becomes 08:30.
        Assert.Equal(["02.01.2026 13:00", "2026-03-04T08:30:00.0000000+03:00"], await GetAsync(client, "time", "-180"));
        // Without the header, January falls in standard time, so the server's UTC+5 gives 15:00
        // and 10:30.
        Assert.Equal(["02.01.2026 15:00", "2026-03-04T10:30:00.0000000+05:00"], await GetAsync(client, "time", null));
        // 2 July lies inside the April to October rule, so the zone is UTC+6 and 10:00Z reads
        // 16:00.
        Assert.Equal("02.07.2026 16:00", (await GetAsync(client, "time", null, "2026-07-02T10:00:00Z"))[0]);
    }

    [Fact]
    public async Task Date_time_profile_maps_dates_to_local_text()
    {
        var client = await StartAsync(s => s.AddAutoMapper(_ => { }, typeof(NorradorDateTimeProfile)));

        // The profile maps a DateTime to the same local text as the time service and a null
        // DateTime? to an empty string.
        Assert.Equal(["02.01.2026 13:00", ""], await GetAsync(client, "mapped-time", "-180"));
    }

    /// <summary>
    /// The server's clock and zone: 2026-03-04 05:30 UTC, UTC+5, UTC+6 from April to October.
    /// </summary>
    private sealed class ServerTimeProvider : TimeProvider
    {
        /// <summary>
        /// One adjustment rule over all years adds an hour from 1 April at 02:00 until 1 October at
        /// 03:00, local time.
        /// </summary>
        public override TimeZoneInfo LocalTimeZone { get; } = TimeZoneInfo.CreateCustomTimeZone("Server", TimeSpan.FromHours(5), "Server", "Server", "Server summer",
        [
            TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(DateTime.MinValue, DateTime.MaxValue.Date, TimeSpan.FromHours(1),
                TimeZoneInfo.TransitionTime.CreateFixedDateRule(DateTime.MinValue.AddHours(2), 4, 1),
                TimeZoneInfo.TransitionTime.CreateFixedDateRule(DateTime.MinValue.AddHours(3), 10, 1))
        ]);

        public override DateTimeOffset GetUtcNow() => new(2026, 3, 4, 5, 30, 0, TimeSpan.Zero);
    }
}
