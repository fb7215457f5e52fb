// Part of the stand-in for Autodesk Revit: the labels of built-in parameters (the stand-in has one language: the label is the member's name).
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public static partial class LabelUtils
    {
        public static string GetLabelFor(BuiltInParameter builtInParameter) => builtInParameter.ToString();

        public static string GetLabelFor(BuiltInParameter builtInParameter, LanguageType language) => GetLabelFor(builtInParameter);
    }
}
