/*
 * Rules for calculation options: RootFolder must be non-null and not blank, and StartTypeProviders
 * must be a non-null array with at least one element.
 */
using FluentValidation;
using JetBrains.Annotations;
using Norrador.Core.Hosting.Options;
using Norrador.Core.Validation;

namespace Norrador.Core.Hosting.Validation;

[UsedImplicitly]
public class CalcRequestOptionsValidator : CustomAbstractValidator<CalcRequestOptions>
{
    protected override void DefineValidation()
    {
        RuleFor(x => x.RootFolder)
           .NotEmpty();

        RuleFor(x => x.StartTypeProviders)
           .NotEmpty();
    }
}
