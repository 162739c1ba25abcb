/*
 * Extension wrappers over string.IsNullOrWhiteSpace that can be called on a null string.
 */
namespace Norrador.Core.Extensions.StringExtensions;

public static class StringExtensions
{
    public static bool IsNullOrWhiteSpace(this string? value) => string.IsNullOrWhiteSpace(value);

    public static bool IsNotNullOrWhiteSpace(this string? value) => !string.IsNullOrWhiteSpace(value);
}
