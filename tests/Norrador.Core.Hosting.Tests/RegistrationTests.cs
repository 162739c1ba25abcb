/*
 * Checks that the three AddNorrador registration extensions scan the assembly of their type
 * argument. Each concrete class must be registered as scoped under every closed form of the
 * matching open interfaces it implements.
 */
using Microsoft.Extensions.DependencyInjection;
using Norrador.Core.Application.Abstractions.Interfaces;
using Norrador.Core.Hosting.DependencyInjectionExtensions;

namespace Norrador.Core.Hosting.Tests;

public class RegistrationTests
{
    [Fact]
    public void Classes_of_the_assembly_are_registered_scoped_under_each_closed_interface()
    {
        var services = new ServiceCollection()
            .AddNorradorMappers<RegistrationTests>()
            .AddNorradorQueryRepositories<RegistrationTests>()
            .AddNorradorQueryServices<RegistrationTests>();

        // Every descriptor has the scoped lifetime, whichever extension added it.
        Assert.All(services, d => Assert.Equal(ServiceLifetime.Scoped, d.Lifetime));
        // The sequence is compared in order and must hold exactly these six pairs: mappers first,
        // then repositories, then services. A class with several matching interfaces adds one
        // descriptor per interface.
        Assert.Equal(
            [
                (typeof(INorradorMapper<string, int>), typeof(ItemMapper)),
                (typeof(INorradorFilteredQueryRepository<string, int>), typeof(ItemRepository)),
                (typeof(INorradorAllItemsQueryRepository<int>), typeof(ItemRepository)),
                (typeof(INorradorFilteredQueryCountRepository<int>), typeof(ItemRepository)),
                (typeof(INorradorFilteredQueryService<string, int>), typeof(ItemQueryService)),
                (typeof(INorradorAllItemsQueryService<int>), typeof(ItemQueryService))
            ],
            services.Select(d => (d.ServiceType, d.ImplementationType!)));
    }

    private class ItemMapper : INorradorMapper<string, int>;

    private class ItemRepository : INorradorFilteredQueryRepository<string, int>, INorradorAllItemsQueryRepository<int>, INorradorFilteredQueryCountRepository<int>;

    private class ItemQueryService : INorradorFilteredQueryService<string, int>, INorradorAllItemsQueryService<int>;

    /// <summary>
    /// This class is abstract, so it gets no registration. That is why only six pairs are expected.
    /// </summary>
    private abstract class AbstractQueryService : INorradorAllItemsQueryService<long>;
}
