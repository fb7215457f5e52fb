using Autodesk.Revit.UI;
using System.Linq;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// Creates, removes and moves ribbon panels.
    /// </summary>
    public static class RibbonPanelExtension
    {
        /// <summary>
        /// Creates the panel in the tab, and the tab first when it is missing.
        /// </summary>
        public static RibbonPanel CreatePanel(this UIControlledApplication application, string tabName, string panelName)
        {
            if (RibbonTabExtension.GetRibbonTab(tabName) is null)
                application.CreateRibbonTab(tabName);
            return application.CreateRibbonPanel(tabName, panelName);
        }

        /// <summary>
        /// Creates the panel in the Add-Ins tab.
        /// </summary>
        public static RibbonPanel CreatePanel(this UIControlledApplication application, string panelName)
        {
            return application.CreateRibbonPanel(panelName);
        }

        /// <summary>
        /// Removes the panel from the tab where it stands on the ribbon.
        /// </summary>
        public static void Remove(this RibbonPanel ribbonPanel)
        {
            var awRibbonPanel = ribbonPanel.GetRibbonPanel();
            awRibbonPanel.Tab?.Panels.Remove(awRibbonPanel);
        }

        /// <summary>
        /// Moves the panel to the index in its tab.
        /// </summary>
        public static void MoveRibbonPanel(this Autodesk.Windows.RibbonPanel ribbonPanel, int index)
        {
            var panels = ribbonPanel.Tab?.Panels;
            if (panels is null) return;
            panels.Move(panels.IndexOf(ribbonPanel), index);
        }
    }
}
