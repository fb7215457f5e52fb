using Autodesk.Revit.UI;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// Creates split buttons.
    /// </summary>
    public static class RibbonSplitExtension
    {
        /// <summary>
        /// Adds a split button with the push buttons; the first one is the current button.
        /// </summary>
        public static SplitButton CreateSplitButton(this RibbonPanel ribbonPanel, params PushButtonData[] pushButtonDatas)
        {
            var name = $"SplitButton{ribbonPanel.GetItems().Count}";
            var splitButton = ribbonPanel.AddItem(new SplitButtonData(name, name)) as SplitButton;
            foreach (var pushButtonData in pushButtonDatas)
                splitButton.AddPushButton(pushButtonData);
            return splitButton;
        }
    }
}
