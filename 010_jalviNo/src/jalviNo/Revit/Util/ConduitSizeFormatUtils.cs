using Autodesk.Revit.DB;

namespace jalviNo
{
    /// <summary>
    /// ConduitSizeFormatUtils: a conduit size as the project's units show it.
    /// </summary>
    internal static class ConduitSizeFormatUtils
    {
        public static string Format(Document document, double size)
        {
            return document.UnitsElectricalFormatConduitSize(size);
        }
    }
}
