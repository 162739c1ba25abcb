/*
 * Exposes HTTP endpoints that hand DM and route calculation requests to whichever
 * ITransmitDataProvider is registered for each request type, resolving it per action from the
 * container. A save returns the provider's key, and a later GET with that key reads the request
 * back. The GIS endpoint returns the configured GIS code and the given date formatted by
 * AutoMapper.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Norrador.Core.DataModels.RequestModels;
using Norrador.Core.Hosting.Services.Interfaces;

namespace Norrador.Core.Hosting.Example.Controllers;

/// <summary>
/// Обмен запросами на расчёт; маршрут в kebab-case: api/calculation-requests
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class CalculationRequestsController : ControllerBase
{
    /// <summary>
    /// The request is bound from the JSON body, and the response is the provider's key. With the
    /// file-system provider that key is "{CalculationId}/{Id}". The token follows the HTTP
    /// request's abort signal.
    /// </summary>
    [HttpPost("dm")]
    public Task<string> SaveDm(DmCalculationRequest request, [FromServices] ITransmitDataProvider<DmCalculationRequest, string> provider, CancellationToken token) =>
        provider.SaveAsync(request, token);

    /// <summary>
    /// The key comes from the query string and must be one returned by SaveDm. The file-system
    /// provider rejects a key whose two parts are not Guids.
    /// </summary>
    [HttpGet("dm")]
    public Task<DmCalculationRequest> GetDm(string key, [FromServices] ITransmitDataProvider<DmCalculationRequest, string> provider, CancellationToken token) =>
        provider.GetAsync(key, token);

    [HttpPost("route")]
    public Task<string> SaveRoute(RouteCalculationRequest request, [FromServices] ITransmitDataProvider<RouteCalculationRequest, string> provider, CancellationToken token) =>
        provider.SaveAsync(request, token);

    [HttpGet("route")]
    public Task<RouteCalculationRequest> GetRoute(string key, [FromServices] ITransmitDataProvider<RouteCalculationRequest, string> provider, CancellationToken token) =>
        provider.GetAsync(key, token);

    /// <summary>
    /// Код ГИС и дата из запроса (UTC) в местном времени пользователя
    /// </summary>
    [HttpGet("gis")]
    public object Gis(DateTime date, [FromServices] IGisProviderService gis, [FromServices] IMapper mapper) =>
        new { code = gis.GetCode().Code, date = mapper.Map<string>(date) };
}
