/*
 * Enables a command only when Revit has an active UI document whose document is a project rather
 * than a family; the category set is ignored.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.ConduitMaterial.Revit.Commands.Availability
{
    public class AvailableOnProject : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication uiapp, CategorySet categorySet)
        {
            if (uiapp.ActiveUIDocument == null) return false;
            if (uiapp.ActiveUIDocument.Document == null) return false;

            if (uiapp.ActiveUIDocument.Document.IsFamilyDocument) return false;
            return true;
        }
    }
}
