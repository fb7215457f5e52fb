/*
 * Reorders the panels of one ribbon tab after Revit finishes initializing: OnStartup subscribes a
 * static handler to ApplicationInitialized and OnShutdown removes it. The handler sorts the tab's
 * panels by title, then moves the panel titled PanelMoveFirst to the front.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using System.Linq;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuOrder
    {
        private const string TabId = "Fabrikam";
        private const string PanelMoveFirst = "Fabrikam";

        public static Result OnStartup(UIControlledApplication application)
        {
            application.ControlledApplication.ApplicationInitialized += ControlledApplication_ApplicationInitialized;
            return Result.Succeeded;
        }

        public static Result OnShutdown(UIControlledApplication application)
        {
            application.ControlledApplication.ApplicationInitialized -= ControlledApplication_ApplicationInitialized;
            return Result.Succeeded;
        }

        private static void ControlledApplication_ApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            OrderPanelAndMove();
        }

        public static void OrderPanelAndMove()
        {
            var ribbonTab = TabId.GetRibbonTab();
            ribbonTab?.SetPanelsOrderByTitle();

            // This runs after sorting, so the matched panel ends up at index 0. A missing tab or
            // panel makes the ?. chain do nothing.
            var firstPanel = ribbonTab?.Panels.FirstOrDefault(e => e.Source.Title == PanelMoveFirst);
            firstPanel?.MoveRibbonPanel(0);
        }
    }
}
