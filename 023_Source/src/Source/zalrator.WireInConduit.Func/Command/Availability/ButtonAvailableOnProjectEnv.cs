/*
 * Enables a command for project documents. It disables the command when there is no active UI
 * document or document, or when the active document is a family document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace zalrator.WireInConduit.Revit.Command
{
    public class ButtonAvailableOnProjectEnv : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            try
            {
                if (applicationData.ActiveUIDocument is null)
                    return false;

                if (applicationData.ActiveUIDocument.Document is null)
                    return false;

                if (applicationData.ActiveUIDocument.Document.IsFamilyDocument)
                    return false;
            }
            catch (Exception)
            {
                //ignore
            }
            // This line is reached for a project document and also when any check throws, so an
            // exception leaves the command enabled.
            return true;
        }
    }
}
