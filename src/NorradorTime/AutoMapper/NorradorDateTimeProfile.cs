using AutoMapper;

namespace Norrador.Core.Hosting.NorradorTime.AutoMapper;

/// <summary>
/// Профайл типов для преоброазования в строку UTC с локали пользователя для NORRADOR
/// </summary>
public class NorradorDateTimeProfile : Profile
{
    public NorradorDateTimeProfile()
    {
        CreateMap<DateTime, string>().ConstructUsingServiceLocator().ConvertUsing<NorradorDateTimeTypeConverter>();
        CreateMap<DateTime?, string>().ConstructUsingServiceLocator().ConvertUsing<NorradorDateTimeNullableTypeConverter>();
    }
}
