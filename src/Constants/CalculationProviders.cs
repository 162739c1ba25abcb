namespace Norrador.Core.Hosting.Constants;

/// <summary>
/// Провайдеры запуска расчетов
/// </summary>
public enum CalculationProviders
{
    /// <summary>
    /// Не задан
    /// </summary>
    None,

    /// <summary>
    /// Обмен запросами через файловую систему
    /// </summary>
    FileSystem
}
