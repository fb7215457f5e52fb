/*
 * Exposes the Revit English (USA) and Brazilian Portuguese language values, and reports whether
 * the UI language extension flags Brazilian Portuguese.
 */
using Autodesk.Revit.ApplicationServices;

namespace zalrator.WireInConduit;

public static class ApiLanguage
{
    public static LanguageType LanguageEnglish()
    {
        return LanguageType.English_USA;
    }

    public static LanguageType LanguageBrazilian()
    {
        return LanguageType.Brazilian_Portuguese;
    }
    public static bool IsLanguageBrazilian()
    {
        return zalrator.Revit.UI.LanguageExtension.IsBrazilianPortuguese;
    }
}
