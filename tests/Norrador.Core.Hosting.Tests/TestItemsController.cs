using Microsoft.AspNetCore.Mvc;
using Norrador.Core.Application.Abstractions.Attributes;

namespace Norrador.Core.Hosting.Tests;

[ApiController]
[Route("api/[controller]")]
public class TestItemsController : ControllerBase
{
    [HttpPost("filter")]
    public FilterModel Filter(FilterModel model) => model;

    [HttpPost("read-only-filter")]
    public ReadOnlyFilterModel ReadOnlyFilter(ReadOnlyFilterModel model) => model;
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
