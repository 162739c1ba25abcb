using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Norrador.Core.Hosting.Extensions;
using Norrador.Core.Hosting.Models;
using Norrador.Core.Hosting.Services.Interfaces;

namespace Norrador.Core.Hosting.Tests;

public class GisTests
{
    private static IHost Build(Dictionary<string, string?> settings)
    {
        var builder = Host.CreateApplicationBuilder();
        builder.Configuration.AddInMemoryCollection(settings);
        builder.Services.AddNorradorGisProvider(builder.Configuration);
        return builder.Build();
    }

    [Fact]
    public async Task Start_reports_every_missing_setting_at_once()
    {
        var host = Build(new() { ["GisOptions:Code"] = " ", ["GisOptions:IdentityServerAddress"] = "http://localhost:5001" });

        var exception = await Assert.ThrowsAsync<OptionsValidationException>(() => host.StartAsync());

        Assert.Equal(
            ["Код должен быть установлен", "Адрес Gateway должен быть установлен", "Адрес UI должен быть установлен", "Адрес UI панели администратора должен быть установлен"],
            exception.Failures);
    }
}
