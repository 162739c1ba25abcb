using System;
using System.Reflection;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Norrador.Core.Application.Abstractions.Interfaces;
using Norrador.Core.Extensions;
using Norrador.Core.Hosting.NorradorTime;

namespace Norrador.Core.Hosting.DependencyInjectionExtensions;

[PublicAPI]
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddNorradorTime(this IServiceCollection services)
    {
        services.AddHttpContextAccessor();
        services.AddSingleton<INorradorTimeService, NorradorTimeService>();
        services.AddSingleton<INorradorUtcTimeService, NorradorUtcTimeService>();
        services.TryAddSingleton(service => TimeProvider.System);

        return services;
    }

    /// <summary>
    /// Добавляет классы-мапперы, реализующие <see cref="INorradorMapper{TDestination,TSource}"/>
    /// </summary>
    /// <param name="services"><see cref="IServiceCollection"/></param>
    /// <typeparam name="TAssembly">Данный класс будет отправной точкой для загрузки сборок</typeparam>
    /// <returns><see cref="IServiceCollection"/></returns>
    public static IServiceCollection AddNorradorMappers<TAssembly>(this IServiceCollection services)
    {
        return services.AddAllGenericTypes(
            typeof(INorradorMapper<,>),
            [typeof(TAssembly).Assembly],
            ServiceLifetime.Scoped);
    }

    /// <summary>
    /// Добавляет классы-репозитории, реализующие <see cref="INorradorFilteredQueryRepository{T,TEntity}"/>,
    /// <see cref="INorradorAllItemsQueryRepository{TEntity}"/>, <see cref="INorradorFilteredQueryCountRepository{TEntity}"/>
    /// </summary>
    /// <param name="services"><see cref="IServiceCollection"/></param>
    /// <typeparam name="TAssembly">Данный класс будет отправной точкой для загрузки сборок</typeparam>
    /// <returns><see cref="IServiceCollection"/></returns>
    public static IServiceCollection AddNorradorQueryRepositories<TAssembly>(this IServiceCollection services)
    {
        return services
            .AddAllGenericTypes(
                typeof(INorradorFilteredQueryRepository<,>),
                [typeof(TAssembly).Assembly],
                ServiceLifetime.Scoped)
            .AddAllGenericTypes(
                typeof(INorradorAllItemsQueryRepository<>),
                [typeof(TAssembly).Assembly],
                ServiceLifetime.Scoped)
            .AddAllGenericTypes(
                typeof(INorradorFilteredQueryCountRepository<>),
                [typeof(TAssembly).Assembly],
                ServiceLifetime.Scoped);
    }

    /// <summary>
    /// Добавляет классы-сервисы, реализующие <see cref="INorradorFilteredQueryService{TUiEntity,TEntity}"/>,
    /// <see cref="INorradorAllItemsQueryService{TEntity}"/>
    /// </summary>
    /// <param name="services"><see cref="IServiceCollection"/></param>
    /// <typeparam name="TAssembly">Данный класс будет отправной точкой для загрузки сборок</typeparam>
    /// <returns><see cref="IServiceCollection"/></returns>
    public static IServiceCollection AddNorradorQueryServices<TAssembly>(this IServiceCollection services)
    {
        return services
            .AddAllGenericTypes(
                typeof(INorradorFilteredQueryService<,>),
                [typeof(TAssembly).Assembly],
                ServiceLifetime.Scoped)
            .AddAllGenericTypes(
                typeof(INorradorAllItemsQueryService<>),
                [typeof(TAssembly).Assembly],
                ServiceLifetime.Scoped);
    }
}
