namespace Norrador.Core.DataModels.BaseModels;

/// <summary>
/// Сущность с идентификатором Guid
/// </summary>
public interface IEntityGuidId
{
    Guid Id { get; }
}
