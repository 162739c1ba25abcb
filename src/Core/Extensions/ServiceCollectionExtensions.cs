using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Norrador.Core.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Регистрирует каждый неабстрактный класс сборок под каждой закрытой формой обобщённого интерфейса, которую он реализует
    /// </summary>
    /// <param name="services"><see cref="IServiceCollection"/></param>
    /// <param name="openGenericInterface">Открытый обобщённый интерфейс, например typeof(IService&lt;&gt;)</param>
    /// <param name="assemblies">Сборки для поиска классов</param>
    /// <param name="lifetime">Время жизни регистраций</param>
    /// <returns><see cref="IServiceCollection"/></returns>
    public static IServiceCollection AddAllGenericTypes(
        this IServiceCollection services,
        Type openGenericInterface,
        Assembly[] assemblies,
        ServiceLifetime lifetime)
    {
        var implementations = assemblies
            .SelectMany(assembly => assembly.DefinedTypes)
            .Where(type => type is { IsClass: true, IsAbstract: false, ContainsGenericParameters: false });

        foreach (var implementation in implementations)
        {
            foreach (var serviceType in implementation.ImplementedInterfaces.Where(type =>
                         type.IsGenericType && type.GetGenericTypeDefinition() == openGenericInterface))
            {
                services.Add(new ServiceDescriptor(serviceType, implementation, lifetime));
            }
        }

        return services;
    }
}
