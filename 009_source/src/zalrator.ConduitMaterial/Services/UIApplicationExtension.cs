using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.ConduitMaterial.Services
{
    public static class UIApplicationExtension
    {
        public static Document GetDocument(this UIApplication uiapp)
        {
            return uiapp.ActiveUIDocument.Document;
        }
    }
}
