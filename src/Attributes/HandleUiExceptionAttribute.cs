/*
 * Maps known exception types from MVC actions to JSON error responses for a UI-facing API. MVC
 * calls OnExceptionAsync. For a Flurl HTTP failure from a downstream call, it first copies the
 * remote status code onto the response and, for 401, 403, 409 and 422, swaps the exception for a
 * local type. It then calls the base OnExceptionAsync, which runs the synchronous OnException on
 * the possibly replaced exception. That switch marks validation, access-denied and conflict
 * exceptions as handled and writes their 422, 403 or 409 body. Anything else is left unhandled for
 * later filters or middleware.
 */
using Flurl.Http;
using FluentValidation;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Norrador.Core.Extensions;
using Norrador.Core.Hosting.Exceptions;
using Norrador.Core.Hosting.Extensions;

namespace Norrador.Core.Hosting.Attributes
{
    [UsedImplicitly]
    public class HandleUiExceptionAttribute: ExceptionFilterAttribute
    {
        public override void OnException(ExceptionContext context)
        {
            ArgumentNullException.ThrowIfNull(context);
            switch (context.Exception)
            {
                // When Errors is null or empty, one ValidationFailure with an empty property name
                // and the exception message is sent. A bare new ValidationException("Bad input")
                // therefore yields a single error reading "Bad input", so the client always gets a
                // non-empty Errors array.
                case ValidationException exception:
                    context.ExceptionHandled = true;
                    var messages = new ValidationExceptionView
                    {
                        Errors = exception.Errors?.Any() == true
                                 ? exception.Errors.ToArray()
                                 : [
                                     new FluentValidation.Results.ValidationFailure("", exception.Message)
                                 ]
                    };

                    context.Result = new JsonResult(messages);
                    context.HttpContext.Response.StatusCode = StatusCodes.Status422UnprocessableEntity;
                    break;
                case AccessDeniedException exception:
                    context.ExceptionHandled = true;
                    // The body is just the message serialized as a JSON string, not an object.
                    context.Result = new JsonResult(exception.Message);
                    context.HttpContext.Response.StatusCode = StatusCodes.Status403Forbidden;
                    break;
                case ConflictedDataException exception:
                    context.ExceptionHandled = true;
                    context.Result = new JsonResult(exception.Message);
                    context.HttpContext.Response.StatusCode = StatusCodes.Status409Conflict;
                    break;
                default:
                    // The base implementation does nothing, so ExceptionHandled stays false and
                    // the exception keeps propagating.
                    base.OnException(context);
                    break;
            }
        }

        public override async Task OnExceptionAsync(ExceptionContext context)
        {
            var exception = context.Exception;
            if (exception is FlurlHttpException flEx)
            {
                // The exception is left unhandled here on purpose: only the OnException switch
                // reached through the base call below decides whether it is handled.
                context.ExceptionHandled = false;
                // A null StatusCode means no response came back from the remote call, so 500 is
                // used. Codes with no case below keep this status and the original Flurl
                // exception.
                context.HttpContext.Response.StatusCode = flEx.StatusCode ?? StatusCodes.Status500InternalServerError;
                switch (flEx.StatusCode)
                {
                    case StatusCodes.Status422UnprocessableEntity:
                        var logger = context.HttpContext.RequestServices.GetRequiredService<ILogger<HandleUiExceptionAttribute>>();
                        // The response body is read with the request's abort token, so a client
                        // disconnect cancels the read.
                        var exceptionMessage = await flEx.GetValidationMessageAsync(context.HttpContext.RequestAborted);
                        logger.LogDebug(flEx, "ValidationException: {ExceptionMessage}", exceptionMessage);
                        // The replacement exception is what OnException then sees, so a validation
                        // failure from the downstream service is re-rendered in this API's own 422
                        // format.
                        context.Exception = exceptionMessage.CreateValidationException();
                        break;
                    case StatusCodes.Status401Unauthorized:
                        // UnauthorizedAccessException has no case in OnException, so the response
                        // keeps status 401 but the exception remains unhandled.
                        context.Exception = new UnauthorizedAccessException(flEx.Message, flEx);
                        break;
                    case StatusCodes.Status403Forbidden:
                        context.Exception = new AccessDeniedException(flEx.Message, flEx);
                        break;
                    case StatusCodes.Status409Conflict:
                        context.Exception = new ConflictedDataException(flEx.Message, flEx);
                        break;
                }
            }
            // This must run last: the base method invokes OnException synchronously on the
            // replaced context.Exception.
            await base.OnExceptionAsync(context);
        }
    }
}
