namespace Norrador.Core.Application.Abstractions.Attributes;

/// <summary>
/// Пустая коллекция в свойстве заменяется на null (см. NullIfEmptyCollectionFilter)
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class NullIfEmptyCollectionsAttribute : Attribute
{
}
