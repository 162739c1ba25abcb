/*
 * Registers MVC controllers and their web API conventions in the service collection, with JSON
 * serialization, validation behaviour and response compression. Two entry points exist. The
 * obsolete AddNorradorControllers overloads all end in one method that forces Newtonsoft.Json,
 * enables FluentValidation auto-validation with Russian messages and scans assemblies for
 * validators. The ConfigureNorradorWebApiConventions overloads all end in one method that picks
 * Newtonsoft.Json or System.Text.Json from SerializerType and can swap the global FluentValidation
 * language manager. It does not register validators or auto-validation. Both paths share kebab
 * route tokens, Async-suffix trimming, 422 responses for invalid model state and gzip/Brotli
 * compression. Each returns the same IServiceCollection for chaining.
 */
using System.Globalization;
using System.IO.Compression;
using FluentValidation;
using FluentValidation.AspNetCore;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Norrador.Core.Hosting.Constants;
using Norrador.Core.Hosting.JsonConverters;
using Norrador.Core.Hosting.Models;
using Norrador.Core.Validation;
using JsonOptions = Microsoft.AspNetCore.Mvc.JsonOptions;

namespace Norrador.Core.Hosting.DependencyInjectionExtensions
{
    [PublicAPI]
    public static class WebHostExtensions
    {
        /// <summary>
        /// Необходимо использовать методы <see cref="ConfigureNorradorWebApiConventions(IServiceCollection, SerializerType, bool)"/>
        /// </summary>
        /// <remarks>
        /// !ВАЖНО! При использовании методов <see cref="ConfigureNorradorWebApiConventions(IServiceCollection, SerializerType, bool)"/> регистрировать и вызывать валидаторы вы должны будете самостоятельно 
        /// </remarks>  
        [Obsolete(
            "Необходимо использовать методы " +
            $"{nameof(ConfigureNorradorWebApiConventions)}" +
            ". !ВАЖНО! При использовании методов " +
            $"{nameof(ConfigureNorradorWebApiConventions)}" +
            " регистрировать и вызывать валидаторы вы должны будете самостоятельно")]
        public static IServiceCollection AddNorradorControllers(this IServiceCollection services, params Type[] validators)
        {
            // Forwards with no MVC or JSON customization, only the validator marker types.
            return services.AddNorradorControllers(null, null, validators);
        }

        /// <summary>
        /// Необходимо использовать методы <see cref="ConfigureNorradorWebApiConventions(IServiceCollection, SerializerType, bool)"/>
        /// </summary>
        /// <remarks>
        /// !ВАЖНО! При использовании методов <see cref="ConfigureNorradorWebApiConventions(IServiceCollection, SerializerType, bool)"/> регистрировать и вызывать валидаторы вы должны будете самостоятельно 
        /// </remarks>  
        [Obsolete(
            "Необходимо использовать методы " +
            $"{nameof(ConfigureNorradorWebApiConventions)}" +
            ". !ВАЖНО! При использовании методов " +
            $"{nameof(ConfigureNorradorWebApiConventions)}" +
            " регистрировать и вызывать валидаторы вы должны будете самостоятельно")]
        public static IServiceCollection AddNorradorControllers(this IServiceCollection services, Action<MvcOptions>? applyMvcOptions = null, params Type[] validators)
        {
            // Forwards with no Newtonsoft.Json customization.
            return services.AddNorradorControllers(applyMvcOptions, null, validators);
        }

        /// <summary>
        /// Необходимо использовать методы <see cref="ConfigureNorradorWebApiConventions(IServiceCollection, SerializerType, bool)"/>
        /// </summary>
        /// <remarks>
        /// !ВАЖНО! При использовании методов <see cref="ConfigureNorradorWebApiConventions(IServiceCollection, SerializerType, bool)"/> регистрировать и вызывать валидаторы вы должны будете самостоятельно 
        /// </remarks>  
        [Obsolete(
            "Необходимо использовать методы " +
            $"{nameof(ConfigureNorradorWebApiConventions)}" +
            ". !ВАЖНО! При использовании методов " +
            $"{nameof(ConfigureNorradorWebApiConventions)}" +
            " регистрировать и вызывать валидаторы вы должны будете самостоятельно")]
        public static IServiceCollection AddNorradorControllers(this IServiceCollection services, Action<MvcOptions>? applyMvcOptions = null, Action<MvcNewtonsoftJsonOptions>? applyNewtonsoftJsonOptions = null, params Type[] validators)
        {
#pragma warning disable CS0612, CS0618
            services.AddControllers(o =>
            {
                // Route tokens such as [controller] and [action] are passed through
                // KebabParameterTransformer before they become URL segments.
                o.Conventions.Add(new RouteTokenTransformerConvention(new KebabParameterTransformer()));
                // An action named GetItemsAsync is routed and linked as GetItems.
                o.SuppressAsyncSuffixInActionNames = true;
                // The caller's callback runs after the defaults above, so it can add to or
                // override them.
                applyMvcOptions?.Invoke(o);
            })
            .AddNewtonsoftJson(o =>
            {
                // Property names are written in camelCase, and output has no indentation.
                o.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
                o.SerializerSettings.Formatting = Formatting.None;
                // Invoked after the defaults, so caller settings win.
                applyNewtonsoftJsonOptions?.Invoke(o);
            })
            .ConfigureApiBehaviorOptions(options =>
            {
                // When model binding or data-annotation validation fails, the ModelState
                // dictionary is returned as JSON with 422 instead of the framework's default 400
                // problem response.
                options.InvalidModelStateResponseFactory = context =>
                    new BadRequestObjectResult(context.ModelState)
                    {
                        StatusCode = StatusCodes.Status422UnprocessableEntity, 
                        ContentTypes = new ()
                        {
                            "application/json"
                        }
                    };
            });
#pragma warning restore CS0612, CS0618
            // FluentValidation runs automatically on bound action arguments. The culture and
            // enabled flag are set on the static ValidatorOptions.Global, so they apply to every
            // validator in the process, not just this registration.
            services.AddFluentValidationAutoValidation(fv =>
            {
                ValidatorOptions.Global.LanguageManager.Culture = new CultureInfo("ru");
                ValidatorOptions.Global.LanguageManager.Enabled = true;
                // Data-annotation attributes are still evaluated alongside FluentValidation rules.
                fv.DisableDataAnnotationsValidation = false;
            });

            // Each type only marks an assembly: every validator in the assembly containing it is
            // registered. An empty array registers none.
            foreach (var validatorType in validators)
            {
                services.AddValidatorsFromAssemblyContaining(validatorType);
            }


            // This only registers compression services and options; responses are compressed once
            // the response compression middleware is in the pipeline.
            services.AddResponseCompression(o =>
            {
                o.Providers.Add<GzipCompressionProvider>();
                o.Providers.Add<BrotliCompressionProvider>();
                // Compression over HTTPS is off by default in ASP.NET Core and is enabled
                // explicitly here.
                o.EnableForHttps = true;
                // This list replaces the default MIME types, so only these content types are
                // compressed.
                o.MimeTypes = new[]
                {
                    "application/javascript",
                    "application/json",
                    "application/xml",
                    "text/css",
                    "text/html",
                    "text/json",
                    "text/plain",
                    "text/xml",
                    "text/javascript"
                };
            });

            // Both providers trade CPU for smaller output; Optimal applies to every compressed
            // response.
            services.Configure<GzipCompressionProviderOptions>(o => { o.Level = CompressionLevel.Optimal; });
            services.Configure<BrotliCompressionProviderOptions>(o => { o.Level = CompressionLevel.Optimal; });


            return services;
        }

        public static IServiceCollection ConfigureNorradorWebApiConventions(
            this IServiceCollection services,
            SerializerType serializerType,
            bool useNorradorFluentValidationMessageConvention = false)
        {
            // Forwards with no MVC or JSON callbacks; the validation-message flag passes through
            // unchanged.
            return services.ConfigureNorradorWebApiConventions(serializerType, null, null, useNorradorFluentValidationMessageConvention);
        }

        public static IServiceCollection ConfigureNorradorWebApiConventions(
            this IServiceCollection services,
            SerializerType serializerType,
            Action<MvcOptions>? applyMvcOptions,
            bool useNorradorFluentValidationMessageConvention = false)
        {
            // Forwards with no JSON callback.
            return services.ConfigureNorradorWebApiConventions(serializerType, applyMvcOptions, null, useNorradorFluentValidationMessageConvention);
        }

        public static IServiceCollection ConfigureNorradorWebApiConventions(
            this IServiceCollection services,
            SerializerType serializerType,
            Action<MvcOptions>? applyMvcOptions,
            Action<NorradorJsonSerializerOptions>? applyJsonOptions,
            bool useNorradorFluentValidationMessageConvention = false)
        {
            // The builder is kept so that exactly one serializer can be attached below according
            // to serializerType.
            var mvcBuilder = services.AddControllers(o =>
                {
                    o.Conventions.Add(new RouteTokenTransformerConvention(new KebabParameterTransformer()));
                    o.SuppressAsyncSuffixInActionNames = true;
                    applyMvcOptions?.Invoke(o);
                })
                .ConfigureApiBehaviorOptions(options =>
                {
                    // This is the same 422 ModelState response as the obsolete path, so both entry
                    // points give clients one error format.
                    options.InvalidModelStateResponseFactory = context => new BadRequestObjectResult(context.ModelState)
                    {
                        StatusCode = StatusCodes.Status422UnprocessableEntity, 
                        ContentTypes = new()
                        {
                            "application/json"
                        }
                    };
                });

            // The two checks are exclusive. For any other SerializerType value neither block runs,
            // and MVC keeps its default System.Text.Json settings with no camelCase override or
            // DateTimeOffset converter.
            if (serializerType is SerializerType.NewtonsoftJson)
            {
                mvcBuilder.AddNewtonsoftJson(options =>
                {
                    options.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
                    options.SerializerSettings.Formatting = Formatting.None;
                    // The caller receives a NorradorJsonSerializerOptions wrapper built from the
                    // serializer type and the live options. It runs after the defaults, so it can
                    // change them.
                    applyJsonOptions?.Invoke(new NorradorJsonSerializerOptions(serializerType, options));
                });
            }

            if (serializerType is SerializerType.SystemTextJson)
            {
#pragma warning disable CS0618
                mvcBuilder.AddJsonOptions(options =>
#pragma warning restore CS0618
                {
                    options.JsonSerializerOptions.PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase;
                    options.JsonSerializerOptions.WriteIndented = false;
                    // Added to the converter list before the caller's callback, so a converter the
                    // caller adds later for the same type is consulted after this one.
                    options.JsonSerializerOptions.Converters.Add(new UtcDateTimeOffsetConverter());
                    // Same callback as the Newtonsoft branch, wrapped around System.Text.Json
                    // options, so one callback works for either serializer.
                    applyJsonOptions?.Invoke(new NorradorJsonSerializerOptions(serializerType, options));
                });
            }


            // This replaces the static global language manager for every validator in the process.
            // When the flag is false, whatever manager is already set stays in place.
            if (useNorradorFluentValidationMessageConvention)
                ValidatorOptions.Global.LanguageManager = new NorradorLanguageManager();

            // Same providers and HTTPS setting as the obsolete path, but with a wider list that
            // also covers problem details, JSON patch, CSV, event streams, WebAssembly and form
            // posts.
            services.AddResponseCompression(o =>
            {
                o.Providers.Add<GzipCompressionProvider>();
                o.Providers.Add<BrotliCompressionProvider>();
                o.EnableForHttps = true;
                o.MimeTypes = new[]
                {
                    "application/javascript",
                    "application/json",
                    "application/json-patch+json",
                    "application/json-seq",
                    "application/problem+json",
                    "application/xml",
                    "application/xml-dtd",
                    "application/problem+xml",
                    "application/manifest+json",
                    "application/wasm",
                    "application/x-www-form-urlencoded",
                    "application/soap+xml",
                    "application/yaml",
                    "text/css",
                    "text/html",
                    "text/plain",
                    "text/xml",
                    "text/javascript",
                    "text/csv",
                    "text/event-stream",
                    "text/markdown",
                    "text/richtext",
                    "text/rtf"
                };
            });

            // Compression levels are set through the options system, so later Configure calls for
            // the same options type can still change them.
            services.Configure<GzipCompressionProviderOptions>(o => { o.Level = CompressionLevel.Optimal; });
            services.Configure<BrotliCompressionProviderOptions>(o => { o.Level = CompressionLevel.Optimal; });


            // Validators are not registered here, so callers must register and invoke them
            // themselves.
            return services;
        }
    }
}
