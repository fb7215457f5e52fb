/*
 * Enables a command only when Revit has an active UI document whose document exists and is a
 * project rather than a family; each check guards the next dereference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.CircuitName.Revit.Commands.Availability
{
    public class AvailableOnProject : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication uiapp, CategorySet categorySet)
        {
            if (uiapp.ActiveUIDocument is null) return false;
            if (uiapp.ActiveUIDocument.Document is null) return false;
            if (uiapp.ActiveUIDocument.Document.IsFamilyDocument) return false;

            return true;
        }
    }
}
