/*
 * Localize returns the Portuguese text when the current UI culture name starts with "pt" in any
 * case, such as pt-BR. Otherwise it returns the original text.
 */
using System;
using System.Globalization;

namespace CircuitParameterHelpers
{
    internal static class LocalizationExtensions
    {
        public static bool IsLanguageMatch(this CultureInfo culture)
        {
            return culture != null && culture.Name.StartsWith("pt", StringComparison.OrdinalIgnoreCase);
        }
        public static string Localize(this string text, string localizedText)
        {
            if (CultureInfo.CurrentUICulture.IsLanguageMatch()) return localizedText;
            return text;
        }
    }
}
