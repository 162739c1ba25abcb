/*
 * Carries FluentValidation failures as an array, so they can be sent back as a body.
 */
using FluentValidation.Results;


namespace Norrador.Core.Hosting.Attributes;


public class ValidationExceptionView
{
    public ValidationFailure[]? Errors { get; set; }
}
