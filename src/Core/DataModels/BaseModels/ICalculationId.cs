namespace Norrador.Core.DataModels.BaseModels;

/// <summary>
/// Сущность, относящаяся к расчёту
/// </summary>
public interface ICalculationId
{
    Guid CalculationId { get; }
}
