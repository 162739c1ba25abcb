/*
 * Echo endpoints for a hosted test app: each action returns its bound model or a fixed value, so
 * tests can see what binding, validation, serialization, error handling, formatters and time
 * conversion did to a request. Services come from the container that each test configures.
 */
using AutoMapper;
using FluentValidation;
using Flurl.Http;
using Microsoft.AspNetCore.Mvc;
using Norrador.Core.Application.Abstractions.Attributes;
using Norrador.Core.Hosting.Exceptions;
using Norrador.Core.Hosting.NorradorTime;

namespace Norrador.Core.Hosting.Tests;

/// <summary>
/// The tests reach these actions under api/test-items, so the registered route conventions rewrite
/// the [controller] token from the class name.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class TestItemsController : ControllerBase
{
    [HttpPost("filter")]
    public FilterModel Filter(FilterModel model) => model;

    [HttpPost("read-only-filter")]
    public ReadOnlyFilterModel ReadOnlyFilter(ReadOnlyFilterModel model) => model;

    [HttpPost("named")]
    public NamedModel Named(NamedModel model) => model;

    [HttpGet("jsonp")]
    public string Jsonp() => "callback({})";

    /// <summary>
    /// Each named kind throws its exception type for the error handling to turn into a response;
    /// any other kind makes an outbound GET, which a test can intercept.
    /// </summary>
    [HttpGet("fail/{kind}")]
    public async Task<string> Fail(string kind) => kind switch
    {
        "validation" => throw new ValidationException("Сообщение об ошибке"),
        "access" => throw new AccessDeniedException("Нет доступа"),
        "conflict" => throw new ConflictedDataException("Конфликт"),
        "integration" => throw new IntegrationException("Сбой интеграции"),
        _ => await "http://downstream.test/api".GetStringAsync()
    };

    [HttpGet("time")]
    public string[] Time(DateTime date, [FromServices] INorradorTimeService time, [FromServices] INorradorUtcTimeService utcTime) =>
        [time.AddLocalUtcOffsetToUtcDate(date), time.AdjustUtcToLocalTimeZone(utcTime.CurrentDateTime).ToString("O")];

    [HttpGet("mapped-time")]
    public string[] MappedTime(DateTime date, [FromServices] IMapper mapper) =>
        [mapper.Map<string>(date), mapper.Map<DateTime?, string>(null)];
}

public class FilterModel
{
    public List<Guid>? UserIdIn { get; set; }
    [SuppressNullIfEmptyCollections] public List<Guid>? KeptIdIn { get; set; }
    [NullIfEmptyCollections] public List<string>? Tags { get; set; }
    public List<FilterModel>? Children { get; set; }
}

public class ReadOnlyFilterModel
{
    public List<Guid> UserIdIn { get; } = [];
}

public class NamedModel
{
    [System.ComponentModel.DataAnnotations.Required] public string? Name { get; set; }
    public DateTimeOffset At { get; set; }
}

public class NamedModelValidator : AbstractValidator<NamedModel>
{
    public NamedModelValidator() => RuleFor(x => x.Name).NotEqual("forbidden");
}
