using System.IO.Abstractions;
using FluentValidation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Norrador.Core.DataModels.RequestModels;
using Norrador.Core.Hosting.Options;

namespace Norrador.Core.Hosting.Services;

/// <inheritdoc />
public class FileSystemRouteRequestDataProvider : FileSystemRequestDataProviderBase<RouteCalculationRequest>
{
    /// <inheritdoc />
    public FileSystemRouteRequestDataProvider(
        IFileSystem                                  fileSystem,
        IValidator<RouteCalculationRequest>          validator,
        IOptions<CalcRequestOptions>                 options,
        ILogger<FileSystemRouteRequestDataProvider> logger) : base(fileSystem, validator, options, logger)
    {
    }

    /// <inheritdoc />
    protected override string Folder() => "RouteRequests";
}
