/*
 * Turns any IntegrationException thrown by an MVC action or filter into a 500 JSON response
 * carrying only the exception message; every other exception is passed to the base filter and
 * stays unhandled.
 */
using JetBrains.Annotations;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Norrador.Core.Hosting.Exceptions;

namespace Norrador.Core.Hosting.Attributes
{
    [UsedImplicitly]
    public sealed class HandleIntegrationExceptionAttribute: ExceptionFilterAttribute
    {
        public override void OnException(ExceptionContext context)
        {
            ArgumentNullException.ThrowIfNull(context);
            if (context.Exception is IntegrationException exception)
            {
                context.ExceptionHandled = true;
                context.HttpContext.Response.ContentType = "application/json";
                context.HttpContext.Response.StatusCode = StatusCodes.Status500InternalServerError;
                // The anonymous object serializes as {"message": "..."}, so clients read one field
                // whatever the inner exception held.
                context.Result = new JsonResult(new {message = exception.Message});
            }
            else
            {
                base.OnException(context);
            }
        }
    }
}
