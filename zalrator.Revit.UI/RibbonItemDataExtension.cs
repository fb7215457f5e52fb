using Autodesk.Revit.UI;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// Fluent setters of <see cref="RibbonItemData"/>.
    /// </summary>
    public static class RibbonItemDataExtension
    {
        public static T SetText<T>(this T ribbonItemData, string text) where T : RibbonItemData
        {
            ribbonItemData.Text = text;
            return ribbonItemData;
        }

        public static T SetToolTip<T>(this T ribbonItemData, string toolTip) where T : RibbonItemData
        {
            ribbonItemData.ToolTip = toolTip;
            return ribbonItemData;
        }
    }
}
