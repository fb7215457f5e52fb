/*
 * Runs the circuit parameter updater for the active view only, after the same version warning
 * check that CommandDiagramPanel uses. Its availability check requires the project-level test to
 * pass and the active view to resolve to a base equipment id through the view finder service.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using Resources;
using zalrator.Revit.UI.ContextMenu;
using zalrator.WireInConduit.Revit.Core.ViewFinder;
using zalrator.WireInConduit.Revit.Services;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Command
{
    [DisplayName("Command - Diagram Update")]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandDiagramPanelUpdateView : ExternalCommand, IExternalCommandAvailability
    {
        public override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            var UIApplication = commandData.Application;

            if (WarningVersionUtils.WarningVersionEquals(UIApplication.Application, StringTable.StringAt882(), StringTable.StringAt883()))
                return Autodesk.Revit.UI.Result.Cancelled;

            new CircuitParameterUpdater(UIApplication).RunForActiveView();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        /// <summary>
        /// Declared with new, so it hides the inherited member of the same name. Calls made through
        /// IExternalCommandAvailability, which this class implements directly, reach this version.
        /// </summary>
        public new bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (!this.IsCommandAvailableProject(applicationData)) return false;

            var service = new ViewFinderService();
            // The null-conditional gives a null view when there is no active UI document, and that
            // null is passed on to the service.
            var view = applicationData.ActiveUIDocument?.ActiveView;

            var equipament = service.GetBaseEquipamentId(view);

            // Both null and InvalidElementId mean the view is not tied to any equipment, so the
            // command stays disabled.
            if (equipament == null || equipament == ElementId.InvalidElementId)
                return false;

            return true;
        }
    }
}
