/*
 * Contract for moving UTC dates into the local zone, either as formatted text or as an
 * offset-bearing value. The default format equals DateFormats.Default but is a separate literal.
 */
namespace Norrador.Core.Hosting.NorradorTime;

public interface INorradorTimeService
{
    string AddLocalUtcOffsetToUtcDate(string utcDate, string format = "dd.MM.yyyy HH:mm");
    string AddLocalUtcOffsetToUtcDate(DateTime? utcDate, string format = "dd.MM.yyyy HH:mm");
    string AddLocalUtcOffsetToUtcDate(DateTime utcDate, string format = "dd.MM.yyyy HH:mm");

    TimeSpan GetLocalTimeZoneOffset(DateTime? utcDate = null);
    DateTimeOffset AdjustUtcToLocalTimeZone(DateTime dateTime);
}
