using System.Collections;

namespace Norrador.Core.Extensions.EnumerableExtensions;

public static class EnumerableExtensions
{
    public static bool IsNotNullOrEmpty<T>(this IEnumerable<T>? source) => source != null && source.Any();

    public static string JoinStrings(this IEnumerable<string> source, string separator) => string.Join(separator, source);

    /// <summary>
    /// Возвращает null для null или пустой коллекции, иначе ту же коллекцию
    /// </summary>
    public static IEnumerable? NullIfEmpty(this IEnumerable? source) => source?.Cast<object>().Any() == true ? source : null;
}
