/*
 * Enables a command only while the active UI document holds a family document, and disables it
 * when there is no active UI document or document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.WireInConduit.Revit.Command
{
    public class AvailabilityFamily : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            try
            {
                if (applicationData.ActiveUIDocument is null)
                    return false;

                if (applicationData.ActiveUIDocument.Document is null)
                    return false;

                return applicationData.ActiveUIDocument.Document.IsFamilyDocument;
            }
            catch (System.Exception)
            {
                //ignore
            }
            // This line is reached only when reading the active document throws. The exception is
            // swallowed and the command stays enabled.
            return true;
        }
    }
}
