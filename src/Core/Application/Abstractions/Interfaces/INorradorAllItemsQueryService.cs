namespace Norrador.Core.Application.Abstractions.Interfaces;

/// <summary>
/// Сервис запроса всех сущностей
/// </summary>
public interface INorradorAllItemsQueryService<TEntity>
{
}
