/*
 * Posts JSON to a test endpoint through an app that has only NullIfEmptyCollectionFilter and
 * checks which collections come back null. Empty IdIn and marked collections are nulled, also
 * inside nested objects, unless their property is suppressed. An IdIn collection without a public
 * setter makes the request throw.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Norrador.Core.Hosting.Attributes;
using Norrador.Core.Hosting.Constants;
using Norrador.Core.Hosting.DependencyInjectionExtensions;

namespace Norrador.Core.Hosting.Tests;

public class NullIfEmptyCollectionFilterTests
{
    private static Task<HttpClient> StartAsync() =>
        TestApp.StartAsync(s => s.ConfigureNorradorWebApiConventions(SerializerType.NewtonsoftJson, o => o.Filters.Add<NullIfEmptyCollectionFilter>()));

    [Fact]
    public async Task Empty_id_in_and_marked_collections_become_null_recursively_unless_suppressed()
    {
        var client = await StartAsync();
        var id = Guid.NewGuid();

        var response = await client.PostAsJsonAsync("api/test-items/filter",
            new { userIdIn = new[] { id }, keptIdIn = Array.Empty<Guid>(), tags = Array.Empty<string>(), children = new[] { new { userIdIn = Array.Empty<Guid>() } } });
        var body = JsonNode.Parse(await response.Content.ReadAsStringAsync())!;

        Assert.Equal(id, body["userIdIn"]![0]!.GetValue<Guid>());
        Assert.Empty(body["keptIdIn"]!.AsArray());
        Assert.Null(body["tags"]);
        Assert.Null(body["children"]![0]!["userIdIn"]);
    }

    [Fact]
    public async Task Id_in_collection_without_public_setter_throws()
    {
        var client = await StartAsync();

        // The filter cannot assign null to an IdIn collection without a public setter, and the
        // request throws InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => client.PostAsJsonAsync("api/test-items/read-only-filter", new { }));
    }
}
