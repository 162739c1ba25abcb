using System.IO.Abstractions;
using FluentValidation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Norrador.Core.DataModels.RequestModels;
using Norrador.Core.Hosting.Options;

namespace Norrador.Core.Hosting.Services;

/// <inheritdoc />
public class FileSystemDmRequestDataProvider : FileSystemRequestDataProviderBase<DmCalculationRequest>
{
    /// <inheritdoc />
    public FileSystemDmRequestDataProvider(
        IFileSystem                             fileSystem,
        IValidator<DmCalculationRequest>        validator,
        IOptions<CalcRequestOptions>            options,
        ILogger<FileSystemDmRequestDataProvider> logger) : base(fileSystem, validator, options, logger)
    {
    }

    /// <inheritdoc />
    protected override string Folder() => "DmRequests";
}
