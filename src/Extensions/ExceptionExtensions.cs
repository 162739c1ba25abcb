using FluentValidation;
using FluentValidation.Results;
using JetBrains.Annotations;

namespace Norrador.Core.Hosting.Extensions;

/// <summary>
/// Расширение для исключений на стороне сервера
/// </summary>
[UsedImplicitly]
public static class ExceptionExtensions
{
    /// <summary>
    /// Создание исключения валидации по сообщению
    /// </summary>
    /// <param name="message">Сообщения об ошибке</param>
    /// <param name="propertyName">Имя параметра, который не прошел валидацию</param>
    /// <param name="innerException">Внутреннее исключение</param>
    [UsedImplicitly]
    public static ValidationException CreateValidationException(this string message, string? propertyName = null, Exception? innerException = null)
    {
        return new ValidationException
            (innerException?.Message ?? message, new[] { new ValidationFailure(propertyName ?? "", message) });
    }

    /// <summary>
    /// Создание исключения валидации по существующему исключению
    /// </summary>
    /// <param name="exception">Исключение для обработки</param>
    /// <param name="propertyName">Имя параметра, который не прошел валидацию</param>
    [UsedImplicitly]
    public static ValidationException CreateValidationException<T>(this T exception, string? propertyName = null) where T : Exception
    {
        var message = exception?.Message ?? "Ошибка валидации";
        return message.CreateValidationException(propertyName, exception?.InnerException);
    }
}
