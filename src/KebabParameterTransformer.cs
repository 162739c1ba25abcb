/*
 * Lower-cases an outbound route value, inserting a hyphen between each lower-case letter and the
 * capital that follows it, so OrderItems becomes order-items.
 */
using Microsoft.AspNetCore.Routing;
using System.Text.RegularExpressions;

namespace Norrador.Core.Hosting;

/// <summary>
/// Преобразует значение маршрута в kebab-case
/// </summary>
public class KebabParameterTransformer : IOutboundParameterTransformer
{
    public string? TransformOutbound(object? value)
    {
        if (value is null) return null;

        // Заменяем PascalCase/camelCase на kebab-case
        return Regex.Replace(
                value.ToString()!, "([a-z])([A-Z])", "$1-$2", RegexOptions.CultureInvariant, TimeSpan.FromMilliseconds(100))
            .ToLowerInvariant();
    }
}
