/*
 * Reports the current UTC date and time, together and as separate date and time-of-day values,
 * from the injected TimeProvider. Each property reads the provider anew.
 */
using System;

namespace Norrador.Core.Hosting.NorradorTime;

public class NorradorUtcTimeService : INorradorUtcTimeService
{
    private readonly TimeProvider _provider;

    public NorradorUtcTimeService(TimeProvider provider)
    {
        _provider = provider;
    }

    public DateTime CurrentDateTime => _provider.GetUtcNow().UtcDateTime;
    public DateOnly CurrentDate => DateOnly.FromDateTime(CurrentDateTime);
    public TimeOnly CurrentTime => TimeOnly.FromDateTime(CurrentDateTime);
}
