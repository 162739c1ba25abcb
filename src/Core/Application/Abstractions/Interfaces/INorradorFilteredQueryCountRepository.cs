namespace Norrador.Core.Application.Abstractions.Interfaces;

/// <summary>
/// Репозиторий подсчёта сущностей по фильтру
/// </summary>
public interface INorradorFilteredQueryCountRepository<TEntity>
{
}
