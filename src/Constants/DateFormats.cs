/*
 * Holds the default day-first date pattern with a 24-hour clock.
 */
using JetBrains.Annotations;

namespace Norrador.Core.Hosting.Constants;

[PublicAPI]
public static class DateFormats
{
    public const string Default = "dd.MM.yyyy HH:mm";
}
