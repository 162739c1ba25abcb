namespace Norrador.Core.Hosting.Constants;

/// <summary>
/// Сериализатор JSON для контроллеров
/// </summary>
public enum SerializerType
{
    NewtonsoftJson,
    SystemTextJson
}
