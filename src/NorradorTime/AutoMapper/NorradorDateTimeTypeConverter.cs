/*
 * Non-nullable counterpart of the nullable converter: AutoMapper calls Convert for each
 * DateTime-to-string map, and the result is the time service's offset string in
 * DateFormats.Default.
 */
using AutoMapper;
using JetBrains.Annotations;
using Norrador.Core.Hosting.Constants;

namespace Norrador.Core.Hosting.NorradorTime.AutoMapper;

[UsedImplicitly]
public class NorradorDateTimeTypeConverter : ITypeConverter<DateTime, string>
{
    private readonly INorradorTimeService _timeService;

    public NorradorDateTimeTypeConverter(INorradorTimeService timeService)
    {
        _timeService = timeService;
    }

    public string Convert
        (DateTime source, string destination, ResolutionContext context) => _timeService.AddLocalUtcOffsetToUtcDate(source, DateFormats.Default);
}
