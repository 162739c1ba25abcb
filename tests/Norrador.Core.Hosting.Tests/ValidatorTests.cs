/*
 * Runs the request and options validators on default or filled objects and compares the property
 * names of their errors in reported order, so an added rule or a changed order fails the test.
 */
using FluentValidation;
using Norrador.Core.DataModels.RequestModels;
using Norrador.Core.Hosting.Constants;
using Norrador.Core.Hosting.Options;
using Norrador.Core.Hosting.Validation;

namespace Norrador.Core.Hosting.Tests;

public class ValidatorTests
{
    private static string[] Invalid<T>(IValidator<T> validator, T value) =>
        validator.Validate(value).Errors.Select(e => e.PropertyName).ToArray();

    [Fact]
    public void Validators_reject_missing_settings_and_ids_and_the_none_provider()
    {
        Assert.Equal(["RootFolder", "StartTypeProviders"], Invalid(new CalcRequestOptionsValidator(), new CalcRequestOptions()));
        Assert.Equal(["Provider", "Type"], Invalid(new CalculationStartTypeProviderValidator(), new CalculationStartTypeProvider()));
        // Setting both Type and the FileSystem provider clears every error.
        Assert.Empty(Invalid(new CalculationStartTypeProviderValidator(), new CalculationStartTypeProvider { Type = "Dm", Provider = CalculationProviders.FileSystem }));
        // Both calculation requests need an Id and a CalculationId.
        Assert.Equal(["Id", "CalculationId"], Invalid(new DmCalculationRequestValidator(), new DmCalculationRequest()));
        Assert.Equal(["Id", "CalculationId"], Invalid(new RouteCalculationRequestValidator(), new RouteCalculationRequest()));
    }
}
