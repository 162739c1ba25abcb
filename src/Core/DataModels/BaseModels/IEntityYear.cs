namespace Norrador.Core.DataModels.BaseModels;

/// <summary>
/// Сущность, относящаяся к году
/// </summary>
public interface IEntityYear
{
    int Year { get; }
}
