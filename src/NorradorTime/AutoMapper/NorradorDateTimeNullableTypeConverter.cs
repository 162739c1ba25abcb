/*
 * AutoMapper converter from a nullable DateTime to a string, built around an injected time
 * service; the profile registers it through the service locator, so the container supplies that
 * service.
 */
using AutoMapper;
using JetBrains.Annotations;
using Norrador.Core.Hosting.Constants;

namespace Norrador.Core.Hosting.NorradorTime.AutoMapper;

[UsedImplicitly]
public class NorradorDateTimeNullableTypeConverter : ITypeConverter<DateTime?, string>
{
    private readonly INorradorTimeService _timeService;

    public NorradorDateTimeNullableTypeConverter(INorradorTimeService timeService)
    {
        _timeService = timeService;
    }

    public string Convert
        (DateTime? source, string destination, ResolutionContext context)
    {
        return _timeService.AddLocalUtcOffsetToUtcDate(source, DateFormats.Default);
    }
}
