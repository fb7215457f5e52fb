/*
 * Enables a command only when there is an active UI document that holds a document, and that
 * document is a project rather than a family.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.ElectricalUtils.Revit.Availability
{
    public class AvailableOnProject : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData.ActiveUIDocument == null)
                return false;

            if (applicationData.ActiveUIDocument.Document == null)
                return false;

            if (applicationData.ActiveUIDocument.Document.IsFamilyDocument)
                return false;

            return true;
        }
    }
}
