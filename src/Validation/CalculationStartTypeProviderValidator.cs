/*
 * Rules for one start-type entry: Provider must be a defined CalculationProviders value other than
 * None, and Type must be a non-null, non-blank string.
 */
using FluentValidation;
using Norrador.Core.Hosting.Constants;
using Norrador.Core.Hosting.Options;
using Norrador.Core.Validation;

namespace Norrador.Core.Hosting.Validation;

public class CalculationStartTypeProviderValidator : CustomAbstractValidator<CalculationStartTypeProvider>
{
    protected override void DefineValidation()
    {
        RuleFor(x => x.Provider)
           .IsInEnum()
           .NotEqual(CalculationProviders.None);

        RuleFor(x => x.Type)
           .NotEmpty();
    }
}
