/*
 * MVC output formatter that writes string results as text/javascript in UTF-8 or UTF-16. It takes
 * a result only when the declared or runtime type is string and the base checks pass, and it then
 * writes the string to the response unchanged.
 */
using JetBrains.Annotations;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Formatters;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Norrador.Core.Hosting.Formatters;

[UsedImplicitly]
public class JsonpOutputFormatter : StringOutputFormatter
{
    public JsonpOutputFormatter()
    {
        SupportedEncodings.Add(Encoding.UTF8);
        SupportedEncodings.Add(Encoding.Unicode);
        SupportedMediaTypes.Add("text/javascript");
    }

    public override bool CanWriteResult(OutputFormatterCanWriteContext context)
    {
        if (context == null) throw new ArgumentNullException(nameof(context));

        // Checking both ObjectType and the runtime Object lets a string returned through an
        // object-typed action still match.
        return (context.ObjectType == typeof(string) || context.Object is string)
               && base.CanWriteResult(context);
    }

    public override Task WriteResponseBodyAsync(OutputFormatterWriteContext context, Encoding encoding)
    {
        if (context == null) throw new ArgumentNullException(nameof(context));
        if (encoding == null) throw new ArgumentNullException(nameof(encoding));

        var str = (string)context.Object;
        // A null or empty string produces an empty body rather than an error.
        if (string.IsNullOrEmpty(str))
            return Task.CompletedTask;

        return context.HttpContext.Response.WriteAsync(str, encoding);
    }
}
