/*
 * Serves the GIS code and addresses from GisOptions, which are read once when the service is
 * built. The code falls back to the configuration key GIS when the options leave it blank, and
 * each address getter returns the stored value as is.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Norrador.Core.Extensions.StringExtensions;
using Norrador.Core.Hosting.Models;
using Norrador.Core.Hosting.Services.Interfaces;
using System.Collections.Generic;

namespace Norrador.Core.Hosting.Services;

/// <inheritdoc />
internal sealed class GisProviderService : IGisProviderService
{
    private readonly IConfiguration _configuration;

    /// <summary>
    /// Переменная окружения
    /// </summary>
    public const string GisEnvironmentKey = "GIS";

    private readonly GisOptions _gisOptions;

    /// <param name="configuration">Конфигурация</param>
    /// <param name="gisOptions">ГИС опции</param>
    public GisProviderService(IConfiguration configuration, IOptions<GisOptions> gisOptions)
    {
        _configuration = configuration;
        // Any IValidateOptions registered for GisOptions runs on this first access, and a failure
        // throws OptionsValidationException here.
        _gisOptions = gisOptions.Value;
    }

    /// <inheritdoc />
    public GisCode GetCode()
    {
        if (_gisOptions.Code.IsNotNullOrWhiteSpace())
            return _gisOptions.GetCode();

        // This line is reached when Code is blank; if the GIS key is also absent, GetValue returns
        // null and that null goes to GisCode.Create.
        return GisCode.Create(_configuration.GetValue<string>(GisEnvironmentKey));
    }

    /// <inheritdoc />
    public Uri GetIdentityServerAddress() => _gisOptions.IdentityServerAddress;

    /// <inheritdoc />
    public Uri GetApiGatewayAddress() => _gisOptions.ApiGatewayAddress;

    /// <inheritdoc />
    public Uri GetUiAddress() => _gisOptions.UiAddress;

    /// <inheritdoc />
    public Uri GetAdminUiAddress() => _gisOptions.AdminUiAddress;

    /// <inheritdoc />
    public Dictionary<string, Uri> GetAdditionalAddresses() => _gisOptions.AdditionalAddresses;
}
