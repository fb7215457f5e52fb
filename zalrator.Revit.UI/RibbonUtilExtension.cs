using Autodesk.Revit.UI;
using System.Reflection;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// The AdWindows ribbon objects behind Revit's ribbon panels and items.
    /// </summary>
    public static class RibbonUtilExtension
    {
        public static Autodesk.Windows.RibbonPanel GetRibbonPanel(this RibbonPanel ribbonPanel)
        {
            var field = typeof(RibbonPanel).GetField("m_RibbonPanel", BindingFlags.Instance | BindingFlags.NonPublic);
            return field.GetValue(ribbonPanel) as Autodesk.Windows.RibbonPanel;
        }

        public static Autodesk.Windows.RibbonItem GetRibbonItem(this RibbonItem ribbonItem)
        {
            var method = typeof(RibbonItem).GetMethod("getRibbonItem", BindingFlags.Instance | BindingFlags.NonPublic);
            return method.Invoke(ribbonItem, null) as Autodesk.Windows.RibbonItem;
        }

        /// <summary>
        /// The tab where the panel stands now.
        /// </summary>
        public static Autodesk.Windows.RibbonTab GetRibbonTab(this RibbonPanel ribbonPanel)
        {
            return ribbonPanel.GetRibbonPanel().Tab;
        }
    }
}
