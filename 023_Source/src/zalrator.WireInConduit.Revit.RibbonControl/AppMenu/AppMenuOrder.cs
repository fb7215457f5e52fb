/*
 * Defers ribbon ordering until Revit raises ApplicationInitialized, then sorts the panels of one
 * tab by title and moves the panel whose title equals the string used to find the tab to the
 * front.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Resources;
using zalrator.Revit.UI;
using System.Linq;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuOrder
    {
        private const string databaseApiApplicationName = "ExampleVendor";
        private const string uiApiApplicationName = "ExampleVendor";

        public static Result OnStartup(UIControlledApplication application)
        {
            application.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;

            return Result.Succeeded;
        }

        public static Result OnShutdown(UIControlledApplication application)
        {
            application.ControlledApplication.ApplicationInitialized -= OnApplicationInitialized;

            return Result.Succeeded;
        }

        private static void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            AppMenuOrder.OrderPanelAndMove();
        }

        public static void OrderPanelAndMove()
        {
            var ribbonTab = StringTable.Text49().GetRibbonTab();
            // Sorting runs before the move, so the chosen panel ends at index 0 instead of being
            // pushed back by the sort. A missing tab skips both steps.
            ribbonTab?.SetPanelsOrderByTitle();
            if (ribbonTab is null)
                return;
            var ribbonPanel = ribbonTab.Panels.FirstOrDefault(d => d.Source.Title == StringTable.Text49());
            if (ribbonPanel is null)
                return;
            ribbonPanel.MoveRibbonPanel(0);
        }
    }
}
