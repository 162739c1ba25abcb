using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace Norrador.Core.Hosting.Tests;

/// <summary>
/// Starts a web app on a TestServer the way a calling service would, with the test controllers.
/// The execution context flows into requests, so an HttpTest of the test fakes downstream calls.
/// </summary>
internal static class TestApp
{
    public static async Task<HttpClient> StartAsync(Action<IServiceCollection> configureServices, Action<WebApplication>? configureApp = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ApplicationName = typeof(TestApp).Assembly.GetName().Name });
        builder.WebHost.UseTestServer(o => o.PreserveExecutionContext = true);
        configureServices(builder.Services);
        var app = builder.Build();
        configureApp?.Invoke(app);
        app.MapControllers();
        await app.StartAsync();
        return app.GetTestClient();
    }
}
