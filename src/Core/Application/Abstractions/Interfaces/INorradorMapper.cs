namespace Norrador.Core.Application.Abstractions.Interfaces;

/// <summary>
/// Маппер из TSource в TDestination
/// </summary>
public interface INorradorMapper<TDestination, TSource>
{
}
