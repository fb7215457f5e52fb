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
        /// Moves the panel from the tab where it stands to the tab with the id (Revit's Modify tab when none is given).
        /// </summary>
        public static void MoveToRibbonTab(this RibbonPanel ribbonPanel, string tabId = "Modify")
        {
            var ribbonTab = RibbonTabExtension.GetRibbonTab(tabId);
            if (ribbonTab is null) return;
            var awRibbonPanel = ribbonPanel.GetRibbonPanel();
            awRibbonPanel.Tab?.Panels.Remove(awRibbonPanel);
            ribbonTab.Panels.Add(awRibbonPanel);
        }

        /// <summary>
        /// Sets whether the items of the panel may be added to the Quick Access Toolbar.
        /// </summary>
        public static void SetAllowInToolBar(this RibbonPanel ribbonPanel, bool allowInToolBar)
        {
            foreach (var ribbonItem in ribbonPanel.GetItems())
                ribbonItem.GetRibbonItem().AllowInToolBar = allowInToolBar;
        }

        /// <summary>
        /// Stacks the large items in one row of the panel, where the first of them stood.
        /// </summary>
        public static void RowLargeStackedItems(this RibbonPanel ribbonPanel, params RibbonItem[] ribbonItems)
        {
            var items = ribbonPanel.GetRibbonPanel().Source.Items;
            var awRibbonItems = ribbonItems.Select(e => e.GetRibbonItem()).Where(items.Contains).ToList();
            if (awRibbonItems.Count == 0) return;
            var rowPanel = new Autodesk.Windows.RibbonRowPanel();
            items.Insert(items.IndexOf(awRibbonItems[0]), rowPanel);
            foreach (var awRibbonItem in awRibbonItems)
            {
                items.Remove(awRibbonItem);
                rowPanel.Items.Add(awRibbonItem);
            }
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
