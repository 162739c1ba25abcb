/*
 * Turns the 422 response body of a failed Flurl call into one text of validation messages joined
 * by newlines. The body is first read as an object with an Errors array, and if no array comes out
 * it is read again as a map from field names to message arrays. Any other status, or a body that
 * gives neither shape, throws the original exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Http;
using Norrador.Core.Extensions.EnumerableExtensions;
using Norrador.Core.Hosting.Attributes;

namespace Norrador.Core.Hosting.Extensions;

[PublicAPI]
public static class FlurlHttpExceptionExtensions
{
    public static async Task<string> GetValidationMessageAsync(this FlurlHttpException exception,
        CancellationToken token)
    {
        // Only a 422 body is parsed, so a 500, for example, reaches the caller as the same
        // exception.
        if (exception.StatusCode != StatusCodes.Status422UnprocessableEntity)
            throw exception;

        var body = await exception.GetResponseStringAsync();
        var jsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };
        var arrayStyle = JsonSerializer.Deserialize<ValidationExceptionView>(body, jsonOptions);
        token.ThrowIfCancellationRequested();

        if (arrayStyle?.Errors != null)
            return arrayStyle.Errors.Select(x => x.ErrorMessage).JoinStrings(Environment.NewLine);

        // Fallback shape: a body like {"name":["required","too long"]} gives "required" and "too
        // long" on separate lines, and the field names are dropped.
        var keyValueStyle = JsonSerializer.Deserialize<Dictionary<string, string[]>>(body, jsonOptions);
        token.ThrowIfCancellationRequested();
        if (keyValueStyle == null)
            throw exception;

        return keyValueStyle.SelectMany(x => x.Value).JoinStrings(Environment.NewLine);
    }
}
