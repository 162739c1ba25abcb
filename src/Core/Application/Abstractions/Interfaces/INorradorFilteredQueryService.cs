namespace Norrador.Core.Application.Abstractions.Interfaces;

/// <summary>
/// Сервис запроса сущностей по фильтру
/// </summary>
public interface INorradorFilteredQueryService<TUiEntity, TEntity>
{
}
