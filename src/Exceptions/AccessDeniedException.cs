/*
 * Exception type with only the three usual constructors, each passing its message and inner
 * exception straight to the base Exception.
 */
using System;
using JetBrains.Annotations;

namespace Norrador.Core.Hosting.Exceptions;

[UsedImplicitly]
public class AccessDeniedException : Exception
{
    public AccessDeniedException()
    {
    }

    public AccessDeniedException(string message) : base(message)
    {
    }

    public AccessDeniedException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
