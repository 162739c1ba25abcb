using FluentValidation;

namespace Norrador.Core.Validation;

/// <summary>
/// Валидатор, правила которого задаются в <see cref="DefineValidation"/>
/// </summary>
public abstract class CustomAbstractValidator<T> : AbstractValidator<T>
{
    protected CustomAbstractValidator()
    {
        DefineValidation();
    }

    /// <summary>
    /// Задаёт правила валидации
    /// </summary>
    protected abstract void DefineValidation();
}
