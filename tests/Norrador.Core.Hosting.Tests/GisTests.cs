/*
 * Builds a generic host from in-memory settings with the GIS provider registered. It checks that
 * missing options are reported when the host starts, that the provider returns the code and
 * addresses from the options, and that a blank code falls back to a top-level GIS key.
 */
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
    /// <summary>
    /// configure runs after the provider is registered, so a test's own registration comes last and
    /// is the one that gets resolved.
    /// </summary>
    private static IHost Build(Dictionary<string, string?> settings, Action<IServiceCollection>? configure = null)
    {
        var builder = Host.CreateApplicationBuilder();
        builder.Configuration.AddInMemoryCollection(settings);
        builder.Services.AddNorradorGisProvider(builder.Configuration);
        configure?.Invoke(builder.Services);
        return builder.Build();
    }

    [Fact]
    public async Task Start_reports_every_missing_setting_at_once()
    {
        // A code of only whitespace counts as missing, like the three addresses that are left out.
        var host = Build(new() { ["GisOptions:Code"] = " ", ["GisOptions:IdentityServerAddress"] = "http://localhost:5001" });

        // Build succeeds. The validation failures appear only when the host starts.
        var exception = await Assert.ThrowsAsync<OptionsValidationException>(() => host.StartAsync());

        // All four failures come in one exception, in this order.
        Assert.Equal(
            ["Код должен быть установлен", "Адрес Gateway должен быть установлен", "Адрес UI должен быть установлен", "Адрес UI панели администратора должен быть установлен"],
            exception.Failures);
    }

    [Fact]
    public void Provider_gives_the_code_and_addresses_from_the_options()
    {
        var gis = Build(new()
        {
            ["GisOptions:Code"] = "TS",
            ["GisOptions:IdentityServerAddress"] = "http://localhost:5001",
            ["GisOptions:ApiGatewayAddress"] = "http://localhost:5002",
            ["GisOptions:UiAddress"] = "http://localhost:5003",
            ["GisOptions:AdminUiAddress"] = "http://localhost:5004"
        }).Services.GetRequiredService<IGisProviderService>();

        // "TS" is parsed to GisCode.TerritorialScheme.
        Assert.Equal(GisCode.TerritorialScheme, gis.GetCode());
        Assert.Equal(new Uri("http://localhost:5003"), gis.GetUiAddress());
        Assert.Equal(new Uri("http://localhost:5002"), gis.GetApiGatewayAddress());
    }

    [Fact]
    public void Blank_code_falls_back_to_the_gis_key_and_unknown_codes_are_rejected()
    {
        // Registering an empty GisOptions leaves Code blank, so the provider reads the top-level
        // "GIS" key instead.
        var gis = Build(new() { ["GIS"] = "ROP" }, s => s.AddSingleton(Microsoft.Extensions.Options.Options.Create(new GisOptions())))
            .Services.GetRequiredService<IGisProviderService>();

        Assert.Equal("ROP", (string)gis.GetCode());
        // A code outside the known set is rejected when GisCode is created.
        Assert.Throws<ArgumentOutOfRangeException>(() => GisCode.Create("XX"));
    }
}
