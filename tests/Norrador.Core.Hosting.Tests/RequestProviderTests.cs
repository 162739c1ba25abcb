/*
 * Runs the file-system request providers against an in-memory MockFileSystem. Providers taken from
 * DI write each request under its own folder, and the returned key reads it back. Invalid requests
 * and malformed keys throw ValidationException before anything is written. A provider derived from
 * the named/yearly base class builds its keys from the name and the optional year.
 */
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Norrador.Core.DataModels.BaseModels;
using Norrador.Core.DataModels.RequestModels;
using Norrador.Core.Hosting.Options;
using Norrador.Core.Hosting.Services;
using Norrador.Core.Hosting.Services.Interfaces;
using Norrador.Core.Hosting.Validation;

namespace Norrador.Core.Hosting.Tests;

public class RequestProviderTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with an empty file system.
    /// </summary>
    private readonly MockFileSystem _fileSystem = new();

    /// <summary>
    /// Uses the same provider registrations as the example service, but with the mock file system
    /// and "/calc" as the root folder.
    /// </summary>
    private IServiceProvider BuildServices() => new ServiceCollection()
        .AddLogging()
        .AddSingleton<IFileSystem>(_fileSystem)
        .AddValidatorsFromAssemblyContaining<DmCalculationRequestValidator>()
        .Configure<CalcRequestOptions>(o => o.RootFolder = "/calc")
        .AddScoped<ITransmitDataProvider<DmCalculationRequest, string>, FileSystemDmRequestDataProvider>()
        .AddScoped<ITransmitDataProvider<RouteCalculationRequest, string>, FileSystemRouteRequestDataProvider>()
        .BuildServiceProvider();

    [Fact]
    public async Task Registered_providers_save_requests_under_their_folders_and_read_them_back()
    {
        var services = BuildServices();
        var dm = new DmCalculationRequest { Id = Guid.NewGuid(), CalculationId = Guid.NewGuid() };
        var route = new RouteCalculationRequest { Id = Guid.NewGuid(), CalculationId = Guid.NewGuid() };
        var dmProvider = services.GetRequiredService<ITransmitDataProvider<DmCalculationRequest, string>>();
        var routeProvider = services.GetRequiredService<ITransmitDataProvider<RouteCalculationRequest, string>>();

        // The key is "{CalculationId}/{Id}", and the file is written at
        // "{root}/{folder}/{CalculationId}/{Id}.json".
        var dmKey = await dmProvider.SaveAsync(dm, CancellationToken.None);
        var routeKey = await routeProvider.SaveAsync(route, CancellationToken.None);

        Assert.Equal($"{dm.CalculationId}/{dm.Id}", dmKey);
        // DM and route requests go to separate folders, DmRequests and RouteRequests.
        Assert.True(_fileSystem.FileExists($"/calc/DmRequests/{dm.CalculationId}/{dm.Id}.json"));
        Assert.True(_fileSystem.FileExists($"/calc/RouteRequests/{route.CalculationId}/{route.Id}.json"));
        Assert.Equal(dm.Id, (await dmProvider.GetAsync(dmKey, CancellationToken.None)).Id);
        Assert.Equal(route.CalculationId, (await routeProvider.GetAsync(routeKey, CancellationToken.None)).CalculationId);
    }

    [Fact]
    public async Task Invalid_request_and_key_that_is_not_guids_are_rejected()
    {
        var provider = BuildServices().GetRequiredService<ITransmitDataProvider<DmCalculationRequest, string>>();

        // Id is left at its default and only CalculationId is set. The registered validator
        // reports exactly one error, on Id.
        var invalid = await Assert.ThrowsAsync<ValidationException>(() => provider.SaveAsync(new DmCalculationRequest { CalculationId = Guid.NewGuid() }, CancellationToken.None));
        // The second part of the key, "request", is not a Guid, so the key is rejected before any
        // read.
        var badKey = await Assert.ThrowsAsync<ValidationException>(() => provider.GetAsync($"{Guid.NewGuid()}/request", CancellationToken.None));

        Assert.Equal(nameof(DmCalculationRequest.Id), invalid.Errors.Single().PropertyName);
        // Validation fails before anything is written, so the mock file system stays empty.
        Assert.Empty(_fileSystem.AllFiles);
        Assert.Contains("CalculationId\\RequestId (Guids)", badKey.Message);
    }

    [Fact]
    public async Task Yearly_requests_are_saved_by_name_under_the_year_when_they_have_one()
    {
        var yearly = new YearlyRequest { Id = Guid.NewGuid(), CalculationId = Guid.NewGuid(), Name = "model", Year = 2025 };
        var named = new NamedRequest { Id = Guid.NewGuid(), CalculationId = Guid.NewGuid(), Name = "model" };

        var yearlyKey = await CreateProvider<YearlyRequest>().SaveAsync(yearly, CancellationToken.None);
        var namedKey = await CreateProvider<NamedRequest>().SaveAsync(named, CancellationToken.None);

        // A type that implements IEntityYear gets the key "{CalculationId}/{Year}/{Name}", here
        // ".../2025/model". Without a year the key is "{CalculationId}/{Name}".
        Assert.Equal($"{yearly.CalculationId}/2025/model", yearlyKey);
        Assert.Equal($"{named.CalculationId}/model", namedKey);
        Assert.True(_fileSystem.FileExists($"/calc/Yearly/{yearly.CalculationId}/2025/model.json"));
        // A new provider instance reads the file back, so the request is stored only in the file
        // system.
        Assert.Equal(2025, (await CreateProvider<YearlyRequest>().GetAsync(yearlyKey, CancellationToken.None)).Year);
        Assert.Equal(named.Id, (await CreateProvider<NamedRequest>().GetAsync(namedKey, CancellationToken.None)).Id);
    }

    /// <summary>
    /// Builds the provider directly, without DI. The InlineValidator has no rules and accepts every
    /// request, and the root folder is "/calc".
    /// </summary>
    private NamedRequestProvider<T> CreateProvider<T>() where T : IEntityGuidId, ICalculationId, INameEntity =>
        new(_fileSystem, new InlineValidator<T>(), Microsoft.Extensions.Options.Options.Create(new CalcRequestOptions { RootFolder = "/calc" }), NullLogger.Instance);

    private sealed class NamedRequestProvider<T>(IFileSystem fileSystem, IValidator<T> validator, Microsoft.Extensions.Options.IOptions<CalcRequestOptions> options, Microsoft.Extensions.Logging.ILogger logger)
        : FileSystemNYearsDataProviderBase<T>(fileSystem, validator, options, logger) where T : IEntityGuidId, ICalculationId, INameEntity
    {
        /// <summary>
        /// Both NamedRequest and YearlyRequest are stored under the "Yearly" folder.
        /// </summary>
        protected override string Folder() => "Yearly";
    }

    public class NamedRequest : IEntityGuidId, ICalculationId, INameEntity
    {
        public Guid Id { get; set; }
        public Guid CalculationId { get; set; }
        public string Name { get; set; } = "";
    }

    /// <summary>
    /// Adds IEntityYear to NamedRequest, so the same provider also puts the year into the key.
    /// </summary>
    public class YearlyRequest : NamedRequest, IEntityYear
    {
        public int Year { get; set; }
    }
}
