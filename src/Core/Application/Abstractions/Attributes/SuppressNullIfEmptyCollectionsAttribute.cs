namespace Norrador.Core.Application.Abstractions.Attributes;

/// <summary>
/// Свойство исключается из замены пустой коллекции на null, даже если его имя оканчивается на IdIn
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class SuppressNullIfEmptyCollectionsAttribute : Attribute
{
}
