using Norrador.Core.DataModels.BaseModels;

namespace Norrador.Core.DataModels.RequestModels;

/// <summary>
/// Запрос на расчёт DM
/// </summary>
public class DmCalculationRequest : IEntityGuidId, ICalculationId
{
    public Guid Id { get; set; }
    public Guid CalculationId { get; set; }
}
