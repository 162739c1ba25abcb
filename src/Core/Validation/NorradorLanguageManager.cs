using System.Globalization;
using FluentValidation.Resources;

namespace Norrador.Core.Validation;

/// <summary>
/// Сообщения FluentValidation на русском языке
/// </summary>
public class NorradorLanguageManager : LanguageManager
{
    public NorradorLanguageManager()
    {
        Culture = new CultureInfo("ru");
        Enabled = true;
    }
}
