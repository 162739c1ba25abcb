using Norrador.Core.Hosting.Constants;

namespace Norrador.Core.Hosting.Options;

public class CalculationStartTypeProvider
{
    /// <summary>
    /// Тип расчета
    /// </summary>
    public string Type { get; set; } = default!;

    /// <summary>
    /// Провайдер запуска
    /// </summary>
    public CalculationProviders Provider { get; set; }
}
