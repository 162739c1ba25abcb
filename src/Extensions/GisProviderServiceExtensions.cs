/*
 * Registers the GisOptions bound from the "GisOptions" configuration section, which
 * GisOptionsValidator checks when the host starts. It also registers a singleton GIS provider
 * service.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using JetBrains.Annotations;
using Microsoft.Extensions.Options;
using Norrador.Core.Hosting.Models;
using Norrador.Core.Hosting.Services;
using Norrador.Core.Hosting.Services.Interfaces;

namespace Norrador.Core.Hosting.Extensions;

[PublicAPI]
public static class GisProviderServiceExtensions
{
    public static IServiceCollection AddNorradorGisProvider(this IServiceCollection services, IConfiguration configuration)
    {
        services
            .AddOptionsWithValidateOnStart<GisOptions>()
            .BindConfiguration("GisOptions");

        // TryAdd keeps any IGisProviderService that was registered before this call.
        services.TryAddSingleton<IGisProviderService, GisProviderService>();
        
        // Together with ValidateOnStart, this validator makes invalid options stop startup instead
        // of failing on first use.
        services.AddSingleton<IValidateOptions<GisOptions>, GisOptionsValidator>();
        
        return services;
    }
}
