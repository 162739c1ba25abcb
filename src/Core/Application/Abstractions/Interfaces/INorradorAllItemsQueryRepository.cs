namespace Norrador.Core.Application.Abstractions.Interfaces;

/// <summary>
/// Репозиторий запроса всех сущностей
/// </summary>
public interface INorradorAllItemsQueryRepository<TEntity>
{
}
