/*
 * Stores and loads calculation requests as JSON files under RootFolder, the subclass's Folder(),
 * the CalculationId and, for models that expose a year, a year folder. SaveAsync validates the
 * model, writes Name.json and returns a relative key; GetAsync takes such a key, checks that it
 * begins with a Guid and reads key.json back from under Folder(). Paths are joined and keys split
 * with the file system's separator character.
 */
using System.IO.Abstractions;
using JetBrains.Annotations;
using FluentValidation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Norrador.Core.DataModels.BaseModels;
using Norrador.Core.DataModels.RequestModels;
using Norrador.Core.Hosting.Constants;
using Norrador.Core.Hosting.Options;
using Norrador.Core.Hosting.Services.Interfaces;

namespace Norrador.Core.Hosting.Services;

/// <summary>
/// Десериализатор входной модели с деревом вида CalculationId\Year\ModelName с наследованием от <see cref="IEntityYear"/>
/// </summary>
/// <typeparam name="TRequest">тип обрабатываемых данных</typeparam>
[UsedImplicitly]
public abstract class FileSystemNYearsDataProviderBase<TRequest> : ITransmitDataProvider<TRequest, string>
    where TRequest : IEntityGuidId, ICalculationId, INameEntity
{
    private readonly IValidator<TRequest> _validator;
    private readonly IFileSystem          _fileSystem;
    private readonly CalcRequestOptions   _calcRequestOptions;
    private readonly ILogger              _logger;

    /// <summary>
    /// Folder name placed between RootFolder and the calculation folder; SaveAsync and GetAsync
    /// both use it, so a subclass must return the same value each time.
    /// </summary>
    protected abstract string Folder();

    /// <inheritdoc />
    protected FileSystemNYearsDataProviderBase(
        IFileSystem                                   fileSystem,
        IValidator<TRequest>                          validator,
        IOptions<CalcRequestOptions>                  options,
        ILogger                                       logger)
    {
        _fileSystem = fileSystem;
        _logger = logger;
        // Options are read once; a null wrapper or null Value fails construction with
        // ArgumentNullException.
        _calcRequestOptions = options?.Value ?? throw new ArgumentNullException(nameof(options), "Настройки расчета не были установлены");
        _validator = validator;
    }

    /// <inheritdoc />
    public async Task<string> SaveAsync(TRequest data, CancellationToken token)
    {
        // A failed validation throws before anything is serialized or written.
        await _validator.ValidateAndThrowAsync(data, token).ConfigureAwait(false);

        if (_logger.IsEnabled(LogLevel.Information))
            _logger.LogInformation("{LogKey} | {Method} | Модель {Model} прошла валидацию", LogKeys.TransmitData, nameof(SaveAsync), typeof(TRequest).Name);

        var str = JsonConvert.SerializeObject(data);

        var subFolder = GetSubFolder(data);
        // Path.Combine drops the empty subfolder, so models without a year land directly in the
        // CalculationId folder; CreateDirectory makes missing levels and reuses an existing
        // folder.
        var folderInfo = _fileSystem.Directory.CreateDirectory(
            _fileSystem.Path.Combine(_calcRequestOptions.RootFolder, Folder(), data.CalculationId.ToString(), subFolder));

        // Named by Name, so saving another model with the same Name, calculation and year
        // overwrites the file.
        var fileName = data.Name + ".json";
        var    filePath = _fileSystem.Path.Combine(folderInfo.FullName, fileName);

        await folderInfo.FileSystem.File.WriteAllTextAsync(filePath, str, token).ConfigureAwait(false);

        if (_logger.IsEnabled(LogLevel.Information))
            _logger.LogInformation(
                "{LogKey} | {Method} | Файл {FileName} успешно записан в папку {Folder}{SubFolder}", LogKeys.TransmitData,
                nameof(SaveAsync), fileName, Folder(), subFolder);

        // Builds the key GetAsync accepts: with a year, CalculationId g, Year 7 and Name N give
        // g\7\N on Windows; without one, folderInfo.Name is the CalculationId folder and the empty
        // subfolder is dropped, giving g\N.
        return _fileSystem.Path.Combine( string.IsNullOrWhiteSpace(subFolder) 
                                            ? folderInfo.Name 
                                            : $"{data.CalculationId}"
                                       , subFolder
                                       , folderInfo.GetFiles(fileName).FirstOrDefault()?.Name.Replace(".json",""));
    }
    
    private static string GetSubFolder(TRequest data)
    {
        var folder = string.Empty;

        // Only IEntityYear models get a year folder; all others get an empty string.
        if (data is IEntityYear years)
        {
            folder = $"{years.Year}";
        }

        return folder;
    }

    /// <inheritdoc />
    public async Task<TRequest> GetAsync(string key, CancellationToken token)
    {
        ValidateKey(key);

        // The key is used as a path below Folder(), so it must hold the CalculationId and any year
        // segment exactly as SaveAsync returned them.
        var fileName    = key + ".json";
        var relativePath = _fileSystem.Path.Combine(Folder(), fileName);

        var fileInfo = _fileSystem.FileInfo.New(_fileSystem.Path.Combine(_calcRequestOptions.RootFolder, relativePath));
        if (!fileInfo.Exists)
            throw new FileNotFoundException($"Файл {relativePath} с данными для расчёта не найден");

        var fileText = await _fileSystem.File.ReadAllTextAsync(fileInfo.FullName, token).ConfigureAwait(false);

        if (_logger.IsEnabled(LogLevel.Information))
            _logger.LogInformation("{LogKey} | {Method} | Файл {FileName} успешно получен", LogKeys.TransmitData, nameof(GetAsync), fileInfo.Name);

        return JsonConvert.DeserializeObject<TRequest>(fileText);
    }

    private void ValidateKey(string key)
    {
        // Only the first segment must parse as a Guid; later segments are not checked. On failure
        // the message shows the year form for three segments and the two-part form otherwise.
        var keys = key.Split( _fileSystem.Path.DirectorySeparatorChar );
        if (Guid.TryParse(keys[0], out _))
            return;
        
        var pathView = keys.Length == 3
                           ? "CalculationId\\Year\\ModelName (Guid\\string)"
                           : "CalculationId\\ModelName (Guid\\string)";
        
        throw new ValidationException($"Идентификатор {key} должен состоять из {pathView}");
    }
}
