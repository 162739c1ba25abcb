/*
 * Converts UTC dates into the caller's local time. The offset comes from a UI header on the
 * current request, or, without that header, from the local time zone of the injected TimeProvider.
 * The string and nullable overloads funnel into the DateTime overload, which gets the offset from
 * GetLocalTimeZoneOffset, adds it and formats the result. AdjustUtcToLocalTimeZone uses the same
 * offset to build a DateTimeOffset.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;
using Norrador.Core.Hosting.Constants;

namespace Norrador.Core.Hosting.NorradorTime;

[UsedImplicitly]
public class NorradorTimeService : INorradorTimeService
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ILogger _logger;
    private readonly TimeProvider _timeProvider;

    public NorradorTimeService(IHttpContextAccessor httpContextAccessor, ILogger<NorradorTimeService> logger, TimeProvider timeProvider)
    {
        _httpContextAccessor = httpContextAccessor;
        _logger = logger;
        _timeProvider = timeProvider;
    }

    public virtual string AddLocalUtcOffsetToUtcDate(string utcDate, string format = DateFormats.Default)
    {
        // The text is parsed first with the current culture and then with the invariant culture.
        // AdjustToUniversal converts an input that has an offset to UTC and keeps an input without
        // one as it reads.
        var formattedDateParsed = DateTime.TryParse(
            utcDate,
            null,
            DateTimeStyles.AdjustToUniversal,
            out var parsedDate);

        if (!formattedDateParsed)
        {
            formattedDateParsed = DateTime.TryParse(
                utcDate,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal,
                out parsedDate);
        }

        // Text that neither culture can parse is returned unchanged instead of throwing.
        return formattedDateParsed
            ? AddLocalUtcOffsetToUtcDate(parsedDate, format)
            : utcDate;
    }

    public string AddLocalUtcOffsetToUtcDate(DateTime? utcDate, string format = DateFormats.Default)
    {
        // A null date yields an empty string.
        return utcDate.HasValue
            ? AddLocalUtcOffsetToUtcDate(utcDate.Value, format)
            : "";
    }

    public string AddLocalUtcOffsetToUtcDate(DateTime utcDate, string format = DateFormats.Default)
    {
        var timeZoneOffset = GetLocalTimeZoneOffset(utcDate);
        _logger.LogInformation(
            "{LogKey} | {Method} | Используем {CultureEntity}: {CultureEntityName}",
            LogKeys.LocalDate,
            nameof(AddLocalUtcOffsetToUtcDate),
            nameof(CultureInfo.CurrentCulture),
            CultureInfo.CurrentCulture.Name);

        // Add shifts the ticks without looking at Kind, so the result is wall-clock local time;
        // for example, 12:00 with a +03:00 offset formats as 15:00.
        var localDate = utcDate.Add(timeZoneOffset);
        var localDateString = localDate.ToString(format);

        _logger.LogInformation(
            "{LogKey} | {Method} | UtcDate: {UtcDate} | Результат LocalDate: {LocalDate}",
            LogKeys.LocalDate,
            nameof(AddLocalUtcOffsetToUtcDate),
            utcDate,
            localDateString);
        return localDateString;
    }

    public TimeSpan GetLocalTimeZoneOffset(DateTime? utcDate = null)
    {
        var headers = _httpContextAccessor?.HttpContext?.Request.Headers;

        TimeSpan timeZoneOffset;
        if (headers != null && headers.ContainsKey(HttpContextSettings.UiTimeZoneOffset))
        {
            var clientOffsetString = headers[HttpContextSettings.UiTimeZoneOffset].FirstOrDefault();
            var parsed = int.TryParse(clientOffsetString, out var clientOffset);
            // The header holds minutes with the opposite sign, so its value is negated: 180 gives
            // -3 hours and -180 gives +3 hours. A header that is present but not an integer gives
            // a zero offset, not the server zone.
            timeZoneOffset = TimeSpan.FromMinutes(parsed ? -clientOffset : 0);

            _logger.LogInformation(
                "{LogKey} | {Method} | Используем {HeaderKey}={Offset} | CurrentTimeZone: {TimeZone}",
                LogKeys.LocalDate,
                nameof(AddLocalUtcOffsetToUtcDate),
                nameof(HttpContextSettings.UiTimeZoneOffset),
                clientOffsetString,
                timeZoneOffset);
        }
        else
        {
            // The server zone's offset is taken at the given instant, or at the current time, so
            // daylight-saving changes are honoured. The ticks are read as UTC whatever the
            // DateTime Kind.
            timeZoneOffset = _timeProvider.LocalTimeZone.GetUtcOffset(
                new DateTimeOffset((utcDate ?? _timeProvider.GetUtcNow().UtcDateTime).Ticks, TimeSpan.Zero));

            _logger.LogInformation(
                "{LogKey} | {Method} | Используем серверную CurrentTimeZone: {TimeZone}",
                LogKeys.LocalDate,
                nameof(AddLocalUtcOffsetToUtcDate),
                timeZoneOffset);
        }

        return timeZoneOffset;
    }

    public DateTimeOffset AdjustUtcToLocalTimeZone(DateTime dateTime)
    {
        var timeZoneOffset = GetLocalTimeZoneOffset(dateTime);
        // The ticks are taken as a UTC instant and shifted to the offset, so 09:00 with +03:00
        // becomes 12:00+03:00.
        return new DateTimeOffset(dateTime.Ticks, TimeSpan.Zero).ToOffset(timeZoneOffset);
    }
}
