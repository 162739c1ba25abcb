namespace Norrador.Core.Hosting.Services.Interfaces;

/// <summary>
/// Передача данных для расчёта
/// </summary>
/// <typeparam name="TRequest">Тип передаваемых данных</typeparam>
/// <typeparam name="TKey">Тип ключа, по которому данные получают обратно</typeparam>
public interface ITransmitDataProvider<TRequest, TKey>
{
    /// <summary>
    /// Сохраняет данные и возвращает их ключ
    /// </summary>
    Task<TKey> SaveAsync(TRequest data, CancellationToken token);

    /// <summary>
    /// Получает данные по ключу
    /// </summary>
    Task<TRequest> GetAsync(TKey key, CancellationToken token);
}
