// A minimal service that wires Norrador.Core.Hosting the way a Norrador back-end service does.
using System.IO.Abstractions;
using FluentValidation;
using Norrador.Core.DataModels.RequestModels;
using Norrador.Core.Hosting.Attributes;
using Norrador.Core.Hosting.Constants;
using Norrador.Core.Hosting.DependencyInjectionExtensions;
using Norrador.Core.Hosting.Extensions;
using Norrador.Core.Hosting.NorradorTime.AutoMapper;
using Norrador.Core.Hosting.Options;
using Norrador.Core.Hosting.Services;
using Norrador.Core.Hosting.Services.Interfaces;
using Norrador.Core.Hosting.Validation;

// Builds the host from the command-line arguments and the default configuration sources.
var builder = WebApplication.CreateBuilder(args);

// Each extension returns the service collection, so the whole registration is one chain.
builder.Services
    .ConfigureNorradorWebApiConventions(SerializerType.NewtonsoftJson, o =>
    {
        // Maps UI-facing exceptions to status codes: validation 422, access 403 and conflict 409,
        // as ExceptionMappingTests checks.
        o.Filters.Add<HandleUiExceptionAttribute>();
        // Turns integration failures into 500 and translates 422, 403 and 409 answers from
        // downstream HTTP calls.
        o.Filters.Add<HandleIntegrationExceptionAttribute>();
        // Nulls empty IdIn and marked collections in bound arguments before the action runs.
        o.Filters.Add<NullIfEmptyCollectionFilter>();
    })
    .AddNorradorTime()
    .AddNorradorGisProvider(builder.Configuration)
    .AddAutoMapper(_ => { }, typeof(NorradorDateTimeProfile))
    .Configure<CalcRequestOptions>(builder.Configuration.GetSection(nameof(CalcRequestOptions)))
    .AddSingleton<IFileSystem, FileSystem>()
    .AddValidatorsFromAssemblyContaining<DmCalculationRequestValidator>()
    .AddScoped<ITransmitDataProvider<DmCalculationRequest, string>, FileSystemDmRequestDataProvider>()
    .AddScoped<ITransmitDataProvider<RouteCalculationRequest, string>, FileSystemRouteRequestDataProvider>();

var app = builder.Build();
// Compresses responses before controllers write them.
app.UseResponseCompression();
// Maps the attribute-routed controllers, such as CalculationRequestsController.
app.MapControllers();
app.Run();
