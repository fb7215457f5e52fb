using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Events;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// The language of Revit's user interface.
    /// </summary>
    public static class LanguageExtension
    {
        public static LanguageType GetLanguageType()
        {
            return new RibbonItemEventArgs().Application.Application.Language;
        }

        public static bool IsBrazilianPortuguese => GetLanguageType() == LanguageType.Brazilian_Portuguese;
    }
}
