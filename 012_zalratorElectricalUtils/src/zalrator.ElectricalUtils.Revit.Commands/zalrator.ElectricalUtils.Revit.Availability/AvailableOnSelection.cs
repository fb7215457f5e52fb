/*
 * Enables a command in a project document when the selection is not empty. With four or fewer
 * distinct selected categories, at least one selected element must also be a family instance that
 * is not an element type. With more than four categories, that check is skipped.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;

namespace zalrator.ElectricalUtils.Revit.Availability
{
    public class AvailableOnSelection : IExternalCommandAvailability
    {
        const int SIZE_CATEGORIES = 4;
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData.ActiveUIDocument == null)
                return false;

            if (applicationData.ActiveUIDocument.Document == null)
                return false;

            if (applicationData.ActiveUIDocument.Document.IsFamilyDocument)
                return false;

            if (selectedCategories.IsEmpty)
                return false;

            if (selectedCategories.Size <= SIZE_CATEGORIES)
            {
                var document = applicationData.ActiveUIDocument.Document;
                var elements = applicationData.ActiveUIDocument.Selection.GetElementIds();
                // The collector is limited to the selected ids, so only the selection is scanned.
                return new FilteredElementCollector(document, elements).WhereElementIsNotElementType().OfClass(typeof(FamilyInstance)).ToElementIds().Any();
            }

            return true;
        }
    }
}
