namespace Norrador.Core.DataModels.BaseModels;

/// <summary>
/// Сущность с именем
/// </summary>
public interface INameEntity
{
    string Name { get; }
}
