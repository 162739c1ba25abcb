namespace Norrador.Core.Hosting.NorradorTime;

/// <summary>
/// Текущие дата и время в UTC
/// </summary>
public interface INorradorUtcTimeService
{
    DateTime CurrentDateTime { get; }
    DateOnly CurrentDate { get; }
    TimeOnly CurrentTime { get; }
}
