using Autodesk.Revit.UI;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// Creates pulldown buttons.
    /// </summary>
    public static class RibbonPulldownExtension
    {
        /// <summary>
        /// Adds a pulldown button named <paramref name="text"/> with the push buttons.
        /// </summary>
        public static PulldownButton CreatePulldownButton(this RibbonPanel ribbonPanel, string text, params PushButtonData[] pushButtonDatas)
        {
            var pulldownButton = ribbonPanel.AddItem(new PulldownButtonData(text, text)) as PulldownButton;
            foreach (var pushButtonData in pushButtonDatas)
                pulldownButton.AddPushButton(pushButtonData);
            return pulldownButton;
        }
    }
}
