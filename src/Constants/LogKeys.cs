/*
 * Holds key names for logged values: the local date and transmitted data.
 */
using JetBrains.Annotations;

namespace Norrador.Core.Hosting.Constants;

[PublicAPI]
public static class LogKeys
{
    public const string LocalDate = "LocalDate";
    public const string TransmitData = "TransmitData";
}
