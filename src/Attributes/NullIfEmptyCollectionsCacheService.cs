/*
 * Builds, once per runtime type, compiled accessors for walking an object's public instance
 * properties. A non-string collection property qualifies when it is not marked with the suppress
 * attribute and its name ends in the suffix or it carries the opt-in attribute; each such property
 * gets a getter and setter pair. Other class, interface and non-simple struct properties get only
 * a getter and are listed as nested members. Results are kept in a process-wide concurrent cache.
 * A qualifying property without a public setter makes the build throw.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using Norrador.Core.Application.Abstractions.Attributes;


namespace Norrador.Core.Hosting.Attributes;


internal static class NullIfEmptyCollectionsCacheService
{
    /// <summary>
    /// The match is ordinal and case-sensitive: "UserIdIn" qualifies, "UserIdin" does not.
    /// </summary>
    private const string SuffixPattern = "IdIn";

    public static TypeMetadata GetMetadata(Type type)
    {
        // ConcurrentDictionary may run BuildMetadata more than once for a type under contention
        // but stores one result; a build that throws stores nothing, so each later call throws
        // again.
        return Cache.GetOrAdd(type, BuildMetadata);
    }

    private static TypeMetadata BuildMetadata(Type type)
    {
        var collections = new List<CollectionMemberInfo>();
        var nested = new List<Func<object, object>>();

        // Inherited public properties are included; static and non-public ones are skipped.
        foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            var propType = prop.PropertyType;

            // Suppression wins over both the suffix and the opt-in attribute; the false argument
            // means attributes are read only from this property's own declaration, not from an
            // overridden base.
            if (IsCollectionType(propType) &&
                !prop.IsDefined(typeof(SuppressNullIfEmptyCollectionsAttribute), false) &&
                (prop.Name.EndsWith(SuffixPattern, StringComparison.Ordinal) ||
                 prop.IsDefined(typeof(NullIfEmptyCollectionsAttribute), false)))
            {
                // The setter must be public because the compiled setter assigns through the
                // property; failing here surfaces the problem the first time the type is
                // inspected.
                if (prop.SetMethod?.IsPublic != true)
                {
                    throw new InvalidOperationException(
                        $"""
                         {nameof(NullIfEmptyCollectionFilter)} не смог обработать свойство `{prop.Name}` в типе `{type.FullName}`.
                         Свойство доступно только для чтения (отсутствует публичный сеттер), но при этом попадает под условия обработки:
                          • имя оканчивается на '{SuffixPattern}', или
                          • имеет атрибут `[NullIfEmptyCollections]`.
                         ➤ Что можно сделать:
                           • Добавить публичный сеттер
                           • Исключить свойство из обработки с помощью атрибута `[SuppressNullIfEmptyCollections]`.
                         """);
                }

                collections.Add(new CollectionMemberInfo(CompileGetter(prop), CompileSetter(prop)));
            }
            else if (propType != typeof(string) &&
                     ((propType.IsClass || propType.IsInterface) ||
                      (propType.IsValueType && !IsSimpleValueType(propType))))
            {
                // Collections that do not qualify also land here, since they are classes or
                // interfaces, for example a List<int> named Tags.
                nested.Add(CompileGetter(prop));
            }
        }

        return new TypeMetadata(collections, nested);
    }

    // Фильтрация простых структур/перечислений вне обработки дочерних объектов, чтобы
    // обойти значения как nullable типа по типу DateOnly?/TimeOnly/Enum
    private static bool IsSimpleValueType(Type type)
    {
        // IsPrimitive covers int, bool, double and similar, but not decimal, so decimal is listed
        // separately.
        return type.IsPrimitive ||
               type == typeof(decimal) ||
               type == typeof(DateTime) ||
               type == typeof(DateTimeOffset) ||
               type == typeof(TimeSpan) ||
               type == typeof(Guid) ||
               type == typeof(DateOnly) ||
               type == typeof(TimeOnly) ||
               type.IsEnum;
    }

    // Фильтрация строк, так как они классы но при этом IEnumerable.
    private static bool IsCollectionType(Type type) => type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);

    /// <summary>
    /// Casts the object to the declaring type, reads the property and boxes value-type results; an
    /// instance of another type makes the cast throw.
    /// </summary>
    private static Func<object, object> CompileGetter(PropertyInfo prop)
    {
        var instanceParam = Expression.Parameter(typeof(object));
        return Expression.Lambda<Func<object, object>>(
            Expression.Convert(
                Expression.Property(
                    Expression.Convert(instanceParam, prop.DeclaringType!),
                    prop
                ), typeof(object)
            ), instanceParam
        ).Compile();
    }

    /// <summary>
    /// The value must be null or convertible to the property type, or the cast throws when the
    /// setter runs.
    /// </summary>
    private static Action<object, object> CompileSetter(PropertyInfo prop)
    {
        var instanceParam = Expression.Parameter(typeof(object));
        var valueParam = Expression.Parameter(typeof(object));

        var convertedInstance = Expression.Convert(instanceParam, prop.DeclaringType!);
        var convertedValue = Expression.Convert(valueParam, prop.PropertyType);

        return Expression.Lambda<Action<object, object>>(
            Expression.Assign(
                Expression.Property(convertedInstance, prop),
                convertedValue
            ),
            instanceParam,
            valueParam
        ).Compile();
    }

    /// <summary>
    /// Entries are keyed by exact runtime type and never evicted, so a derived type gets its own
    /// entry.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, TypeMetadata> Cache = new();
    internal record TypeMetadata(
        IReadOnlyList<CollectionMemberInfo> CollectionMembers,
        IReadOnlyList<Func<object, object?>> NestedMembers
    );

    internal record CollectionMemberInfo(
        Func<object, object?> Getter,
        Action<object, object?> Setter
    );
}
