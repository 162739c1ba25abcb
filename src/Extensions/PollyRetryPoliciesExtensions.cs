/*
 * Runs an async function under a Polly retry policy with exponential back-off. It retries on any
 * exception except Flurl HTTP failures with status 401, 403 or 422, which fail at once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Http;
using Polly;
using Polly.Retry;

namespace Norrador.Core.Hosting.Extensions;

[PublicAPI]
public static class PollyRetryPoliciesExtensions
{
    public static async Task<T> ExecuteWithRetryAsync<T>(Func<Task<T>> func, int retryCount, CancellationToken token)
    {
        var policy = Policy
            .Handle<Exception>(ex =>
                ex is not FlurlHttpException { StatusCode: StatusCodes.Status401Unauthorized or StatusCodes.Status403Forbidden or StatusCodes.Status422UnprocessableEntity })
            .WaitAndRetryAsync(retryCount, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));
        
        token.ThrowIfCancellationRequested();

        // The token goes to Polly, so cancellation also cuts the waits short; func itself does not
        // receive it.
        return await policy.ExecuteAsync(_ => func(), token);
    }
}
