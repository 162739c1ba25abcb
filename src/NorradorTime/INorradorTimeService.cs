/*
 * Contract for moving UTC dates into the local zone, either as formatted text or as an
 * offset-bearing value.
 */
using Norrador.Core.Hosting.Constants;

namespace Norrador.Core.Hosting.NorradorTime;

public interface INorradorTimeService
{
    string AddLocalUtcOffsetToUtcDate(string utcDate, string format = DateFormats.Default);
    string AddLocalUtcOffsetToUtcDate(DateTime? utcDate, string format = DateFormats.Default);
    string AddLocalUtcOffsetToUtcDate(DateTime utcDate, string format = DateFormats.Default);

    TimeSpan GetLocalTimeZoneOffset(DateTime? utcDate = null);
    DateTimeOffset AdjustUtcToLocalTimeZone(DateTime dateTime);
}
