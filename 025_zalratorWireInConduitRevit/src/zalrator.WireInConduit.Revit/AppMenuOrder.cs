/*
 * Reorders the panels of the ExampleCo tab once Revit finishes initializing. OnStartup subscribes
 * to ApplicationInitialized, and the handler sorts the tab's panels by title, then moves the panel
 * titled ExampleCo to the front. OnShutdown unsubscribes the same handler.
 */
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using System.Linq;
using callRibbonPanelExtension = zalrator.Revit.UI.RibbonPanelExtension;
using callRibbonTabExtension = zalrator.Revit.UI.RibbonTabExtension;
using callRibbonUtilExtension = zalrator.Revit.UI.RibbonUtilExtension;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuOrder
    {
        const string TabId = "ExampleCo";
        const string PanelMoveFirst = "ExampleCo";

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

        private static void ControlledApplication_ApplicationInitialized(object sender, Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs e)
        {
            OrderPanelAndMove();
        }

        public static void OrderPanelAndMove()
        {
            var ribbonTab = callRibbonTabExtension.GetRibbonTab(TabId);
            // The sort runs first, so the move below puts the ExampleCo panel at index 0 wherever
            // its title falls alphabetically.
            ribbonTab?.SetPanelsOrderByTitle();

            // A missing tab or a missing panel ends the method quietly without changing anything
            // further.
            if (ribbonTab is null) return;

            var panelReved = ribbonTab.Panels.FirstOrDefault(e => e.Source.Title == PanelMoveFirst);
            if (panelReved is null) return;

            panelReved.MoveRibbonPanel(0);
        }
    }
}
