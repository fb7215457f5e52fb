/*
 * Keeps a button enabled in every context, because the availability check ignores the application
 * and the selected categories and returns true.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;

namespace zalrator.WireInConduit.Revit.Command
{
    public class ButtonAvailableAlways : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
