/*
 * Makes a command available only inside a project document: Revit calls IsCommandAvailable, which
 * returns false when no UI document or document is active or the active document is a family. The
 * method is virtual, so subclasses can replace the rule.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// IExternalCommandAvailabilityProject
    /// </summary>
    public class IExternalCommandAvailabilityProject : IExternalCommandAvailability
    {
        /// <summary>
        /// IsCommandAvailable
        /// </summary>
        /// <param name="applicationData"></param>
        /// <param name="selectedCategories"></param>
        /// <returns></returns>
        public virtual bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // Any exception raised by these checks is caught and discarded, and the method then
            // reports the command as available.
            try
            {
                if (applicationData.ActiveUIDocument == null)
                    return false;

                if (applicationData.ActiveUIDocument.Document == null)
                    return false;

                if (applicationData.ActiveUIDocument.Document.IsFamilyDocument)
                    return false;

            }
            catch (System.Exception)
            {
            }

            return true;
        }
    }
}
