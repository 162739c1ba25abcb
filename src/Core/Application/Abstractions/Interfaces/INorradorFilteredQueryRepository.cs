namespace Norrador.Core.Application.Abstractions.Interfaces;

/// <summary>
/// Репозиторий запроса сущностей по фильтру
/// </summary>
public interface INorradorFilteredQueryRepository<T, TEntity>
{
}
