using Norrador.Core.DataModels.BaseModels;

namespace Norrador.Core.DataModels.RequestModels;

/// <summary>
/// Запрос на расчёт маршрутов
/// </summary>
public class RouteCalculationRequest : IEntityGuidId, ICalculationId
{
    public Guid Id { get; set; }
    public Guid CalculationId { get; set; }
}
