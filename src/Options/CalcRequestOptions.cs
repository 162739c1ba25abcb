namespace Norrador.Core.Hosting.Options;

/// <summary>
/// Параметры расчетов
/// </summary>
public class CalcRequestOptions
{
    /// <summary>
    /// Корневая папка для обмена файлами
    /// </summary>
    public string RootFolder { get; set; } = default!;

    /// <summary>
    /// Провайдеры запуска расчетов
    /// </summary>
    public CalculationStartTypeProvider[] StartTypeProviders { get; set; } = default!;
}
