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
        var forwardedIp = forwarded?.Split(',').First().Trim();

        if (IPAddress.TryParse(forwardedIp, out var forwardedIpAddress))
            return (forwardedIpAddress.IsIPv4MappedToIPv6 ? forwardedIpAddress.MapToIPv4() : forwardedIpAddress).ToString();

        var ipAddress = httpContextAccessor.HttpContext?.Connection.RemoteIpAddress;

        return ipAddress == null
            ? "127.0.0.1"
            : (ipAddress.IsIPv4MappedToIPv6 ? ipAddress.MapToIPv4() : ipAddress).ToString();
    }
}
