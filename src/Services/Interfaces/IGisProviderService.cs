/*
 * Contract that gives a region's code, its identity server, API gateway, UI and admin UI
 * addresses, and extra named addresses.
 */
using Norrador.Core.Hosting.Models;


namespace Norrador.Core.Hosting.Services.Interfaces;


public interface IGisProviderService
{
    GisCode GetCode();
    Uri GetIdentityServerAddress();
    Uri GetApiGatewayAddress();
    Uri GetUiAddress();
    Uri GetAdminUiAddress();
    Dictionary<string, Uri> GetAdditionalAddresses();
}
