using Autodesk.Windows;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace zalrator.Revit.UI.ContextMenu
{
    /// <summary>
    /// A right-click menu on a ribbon panel: it opens when the ribbon opens a context menu over the panel.
    /// </summary>
    public class RibbonControlPanelContextMenu
    {
        public RibbonControlPanelContextMenu(RibbonPanel ribbonPanel, params RibbonMenuItem[] ribbonMenuItems)
        {
            RibbonPanel = ribbonPanel;
            RibbonMenuItems = ribbonMenuItems;
            ComponentManager.Ribbon.ContextMenuOpening += OnContextMenuOpening;
        }

        public RibbonPanel RibbonPanel { get; }
        public RibbonMenuItem[] RibbonMenuItems { get; }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (!IsOverPanel(e.OriginalSource as DependencyObject)) return;

            var contextMenu = new System.Windows.Controls.ContextMenu();
            foreach (var ribbonMenuItem in RibbonMenuItems)
            {
                var menuItem = new MenuItem { Header = ribbonMenuItem.Header, ToolTip = ribbonMenuItem.ToolTip };
                menuItem.Click += (s, a) => ribbonMenuItem.Action?.Invoke();
                contextMenu.Items.Add(menuItem);
            }
            contextMenu.PlacementTarget = e.OriginalSource as UIElement;
            contextMenu.IsOpen = true;
            e.Handled = true;
        }

        private bool IsOverPanel(DependencyObject element)
        {
            while (element != null)
            {
                if (element is FrameworkElement frameworkElement && frameworkElement.DataContext == RibbonPanel) return true;
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return false;
        }
    }

    public static class RibbonControlPanelContextMenuExtension
    {
        /// <summary>
        /// Adds a right-click menu with the items to the panel.
        /// </summary>
        public static RibbonControlPanelContextMenu CreateContextMenu(this RibbonPanel ribbonPanel, params RibbonMenuItem[] ribbonMenuItems)
        {
            return new RibbonControlPanelContextMenu(ribbonPanel, ribbonMenuItems);
        }
    }
}
