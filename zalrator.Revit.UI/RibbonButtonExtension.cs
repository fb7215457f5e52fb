using Autodesk.Revit.UI;
using System.Windows.Media;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// Creates push buttons bound to a command class (and its availability class).
    /// </summary>
    public static class RibbonButtonExtension
    {
        /// <summary>
        /// New <see cref="PushButtonData"/> that runs <typeparamref name="TCommand"/>; the text is the class name when none is given.
        /// </summary>
        public static PushButtonData NewPushButtonData<TCommand>(this RibbonPanel ribbonPanel, string text = null)
            where TCommand : IExternalCommand
        {
            var type = typeof(TCommand);
            return new PushButtonData(type.Name, text ?? type.Name, type.Assembly.Location, type.FullName);
        }

        /// <summary>
        /// New <see cref="PushButtonData"/> that runs <typeparamref name="TCommand"/> when <typeparamref name="TAvailability"/> says so.
        /// </summary>
        public static PushButtonData NewPushButtonData<TCommand, TAvailability>(this RibbonPanel ribbonPanel, string text = null)
            where TCommand : IExternalCommand
            where TAvailability : IExternalCommandAvailability
        {
            var pushButtonData = ribbonPanel.NewPushButtonData<TCommand>(text);
            pushButtonData.AvailabilityClassName = typeof(TAvailability).FullName;
            return pushButtonData;
        }

        /// <summary>
        /// Adds a push button that runs <typeparamref name="TCommand"/> to the panel.
        /// </summary>
        public static PushButton CreatePushButton<TCommand>(this RibbonPanel ribbonPanel, string text = null)
            where TCommand : IExternalCommand
        {
            return ribbonPanel.AddItem(ribbonPanel.NewPushButtonData<TCommand>(text)) as PushButton;
        }

        /// <summary>
        /// Adds a push button that runs <typeparamref name="TCommand"/> when <typeparamref name="TAvailability"/> says so.
        /// </summary>
        public static PushButton CreatePushButton<TCommand, TAvailability>(this RibbonPanel ribbonPanel, string text = null)
            where TCommand : IExternalCommand
            where TAvailability : IExternalCommandAvailability
        {
            return ribbonPanel.AddItem(ribbonPanel.NewPushButtonData<TCommand, TAvailability>(text)) as PushButton;
        }

        /// <summary>
        /// Sets the large image of the button (string resources: see <see cref="RibbonItemExtension"/>).
        /// </summary>
        public static T SetLargeImage<T>(this T ribbonButton, ImageSource imageSource) where T : RibbonButton
        {
            ribbonButton.LargeImage = imageSource;
            return ribbonButton;
        }
    }
}
