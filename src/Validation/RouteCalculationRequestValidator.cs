/*
 * Rules for RouteCalculationRequest: Id and CalculationId must both be non-empty, so null or
 * default values such as an empty Guid fail validation.
 */
using FluentValidation;
using JetBrains.Annotations;
using Norrador.Core.DataModels.RequestModels;
using Norrador.Core.Validation;

namespace Norrador.Core.Hosting.Validation;

[UsedImplicitly]
public class RouteCalculationRequestValidator : CustomAbstractValidator<RouteCalculationRequest>
{
    protected override void DefineValidation()
    {
        RuleFor(x => x.Id)
           .NotEmpty();

        RuleFor(x => x.CalculationId)
           .NotEmpty();
    }
}
