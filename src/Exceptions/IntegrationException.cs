/*
 * Exception type with only the three usual constructors, each passing its message and inner
 * exception straight to the base Exception.
 */
using System;
using JetBrains.Annotations;

namespace Norrador.Core.Hosting.Exceptions;

[UsedImplicitly]
public class IntegrationException : Exception
{
    public IntegrationException()
    {
    }

    public IntegrationException(string message) : base(message)
    {
    }

    public IntegrationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
