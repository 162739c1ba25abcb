/*
 * Checks bound GisOptions and reports every missing setting at once rather than stopping at the
 * first. A blank Code and each of the four required addresses left null add one message apiece,
 * and any message fails validation.
 */
using Microsoft.Extensions.Options;
using Norrador.Core.Extensions.EnumerableExtensions;
using Norrador.Core.Extensions.StringExtensions;
using Norrador.Core.Hosting.Models;
using System.Collections.Generic;

namespace Norrador.Core.Hosting.Services;

public class GisOptionsValidator : IValidateOptions<GisOptions>
{
    public ValidateOptionsResult Validate(string? name, GisOptions options)
    {
        var errors = new List<string>();
        if (options.Code.IsNullOrWhiteSpace())
            errors.Add("Код должен быть установлен");

        if (options.IdentityServerAddress is null)
            errors.Add("Адрес Identity Server должен быть установлен");

        if (options.ApiGatewayAddress is null)
            errors.Add("Адрес Gateway должен быть установлен");

        if (options.UiAddress is null)
            errors.Add("Адрес UI должен быть установлен");

        // AdditionalAddresses is not checked, so it may be null or empty.
        if (options.AdminUiAddress is null)
            errors.Add("Адрес UI панели администратора должен быть установлен");

        if (errors.IsNotNullOrEmpty())
            return ValidateOptionsResult.Fail(errors);

        return ValidateOptionsResult.Success;
    }
}
