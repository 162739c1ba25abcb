/*
 * Resolves the caller's IP address as text. It prefers the first entry of the X-Forwarded-For
 * header, then falls back to the connection's remote address, and then to the loopback address.
 */
using JetBrains.Annotations;
using Microsoft.AspNetCore.Http;
using System.Linq;
using System.Net;

namespace Norrador.Core.Hosting.Extensions;

[PublicAPI]
public static class HttpContextAccessorExtensions
{
    public static string GetClientIpAddress(this IHttpContextAccessor httpContextAccessor)
    {
        var forwarded = httpContextAccessor.HttpContext?.Request.Headers["X-Forwarded-For"].FirstOrDefault();
        // The first comma-separated entry is taken, so "a, b" yields a. A value that does not
        // parse falls through to the connection address.
        var forwardedIp = forwarded?.Split(',').First().Trim();

        if (IPAddress.TryParse(forwardedIp, out var forwardedIpAddress))
            return ToClientAddressString(forwardedIpAddress);

        var ipAddress = httpContextAccessor.HttpContext?.Connection.RemoteIpAddress;

        return ipAddress == null
            ? "127.0.0.1"
            : ToClientAddressString(ipAddress);
    }

    /// <summary>
    /// IPv4-mapped IPv6 addresses are printed in plain IPv4 form.
    /// </summary>
    private static string ToClientAddressString(IPAddress address) =>
        (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString();
}
