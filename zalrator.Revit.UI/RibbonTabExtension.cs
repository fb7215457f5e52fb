using Autodesk.Windows;
using System.Linq;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// Finds ribbon tabs and orders their panels.
    /// </summary>
    public static class RibbonTabExtension
    {
        /// <summary>
        /// The tab with the id on the ribbon, or null.
        /// </summary>
        public static RibbonTab GetRibbonTab(this string tabId)
        {
            return ComponentManager.Ribbon.FindTab(tabId);
        }

        /// <summary>
        /// Orders the panels of the tab by their title.
        /// </summary>
        public static void SetPanelsOrderByTitle(this RibbonTab ribbonTab)
        {
            var ordered = ribbonTab.Panels.OrderBy(e => e.Source.Title).ToList();
            for (int i = 0; i < ordered.Count; i++)
                ribbonTab.Panels.Move(ribbonTab.Panels.IndexOf(ordered[i]), i);
        }

        /// <summary>
        /// Removes the panel from the tab.
        /// </summary>
        public static void Remove(this RibbonTab ribbonTab, RibbonPanel ribbonPanel)
        {
            ribbonTab.Panels.Remove(ribbonPanel);
        }
    }
}
