using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleIdling.Extensions
{
    public static class DocumentUtils
    {
        /// <summary>
        /// The document is there and still open.
        /// </summary>
        public static bool IsValid(this Document document)
        {
            return document != null && document.IsValidObject;
        }
    }
}
