/*
 * Holds the request key for the UI time zone offset, plus a retry timeout and a retry limit.
 */
using JetBrains.Annotations;

namespace Norrador.Core.Hosting.Constants;

[PublicAPI]
public static class HttpContextSettings
{
    public const string UiTimeZoneOffset = "TimeZoneOffset";

    public const int RetryTimeout = 5;
    public const int MaxRetries = 5;
}
