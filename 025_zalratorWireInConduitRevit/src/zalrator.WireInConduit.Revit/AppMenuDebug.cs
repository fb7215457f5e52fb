/*
 * Creates a debug ribbon panel with a reddish title bar and a pulldown of four maintenance
 * commands, hidden at startup. SetVisible and ToggleVisible show or hide it later through the
 * static panel field. Both need OnStartup to have run first; otherwise the field is null and they
 * throw. OnShutdown removes the panel and tolerates a null field.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using zalrator.Revit.UI;
using zalrator.Revit.UI.Drawing;
using zalrator.WireInConduit.Revit.Command.Private;
using callRibbonButtonExtension = zalrator.Revit.UI.RibbonButtonExtension;
using callRibbonDescriptionExtension = zalrator.Revit.UI.RibbonDescriptionExtension;
using callRibbonItemDataExtension = zalrator.Revit.UI.RibbonItemDataExtension;
using callRibbonItemExtension = zalrator.Revit.UI.RibbonItemExtension;
using callRibbonPanelExtension = zalrator.Revit.UI.RibbonPanelExtension;
using callRibbonPulldownExtension = zalrator.Revit.UI.RibbonPulldownExtension;
using callRibbonUtilExtension = zalrator.Revit.UI.RibbonUtilExtension;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuDebug
    {
        static RibbonPanel ribbonPanel;
        public static Result OnStartup(UIControlledApplication application)
        {
            ribbonPanel = callRibbonPanelExtension.CreatePanel(application, "ExampleCo", "WireInConduit\rDebug");
            callRibbonUtilExtension.GetRibbonPanel(ribbonPanel).CustomPanelTitleBarBackground = System.Windows.Media.Brushes.LightCoral;
            // This brush replaces the one set on the line above, so the title bar ends up with RGB
            // 255, 150, 150.
            callRibbonUtilExtension.GetRibbonPanel(ribbonPanel).CustomPanelTitleBarBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 150, 150));

            // Data
            var pulldownButton = callRibbonPulldownExtension.CreatePulldownButton(ribbonPanel, "Commands", new[]
            {
                callRibbonButtonExtension.NewPushButtonData<CommandElectricalVisible>(ribbonPanel)
                .SetText("Electrical\rHide/Unhide")
                .SetToolTip("Open Dialog to hide/unhide electrical circuits in the view."),

                callRibbonButtonExtension.NewPushButtonData<SharedParameterDuplicatedCommand>(ribbonPanel)
                .SetText("Replace\rDuplicated")
                .SetToolTip("Replace Duplicated Shared Parameter with 'RI'"),

                callRibbonButtonExtension.NewPushButtonData<CommandElectricalEquipmentUpdate>(ribbonPanel)
                .SetText("Update\rEquipment")
                .SetToolTip("Update electrical parameters of Copy/Monitor ElectricalEquipment using te element in the Link."),

                callRibbonButtonExtension.NewPushButtonData<WireInConduitUpdateDCommand>(ribbonPanel)
                .SetText("Update\rType Families")
                .SetToolTip("Update all type WireInConduit families D parameter.")
            }).SetLargeImage(Properties.Resources.WireInConduit.GetBitmapSource());

            // The panel is hidden right after creation; it appears only after SetVisible or
            // ToggleVisible is called.
            ribbonPanel.Visible = false;

            // Only the shared Help link is set here; button text and tooltips come from the Set
            // calls on each button above.
            ribbonPanel.UpdateRibbonDescription(s =>
            {
                s.AddDefault(new RibbonDescription(LanguageType.Unknown)
                {
                    Help = "https://wireinconduit.example/",
                });
            });

            return Result.Succeeded;
        }

        public static Result OnShutdown(UIControlledApplication application)
        {
            ribbonPanel?.Remove();
            return Result.Succeeded;
        }

        /// <summary>
        /// The parameter defaults to true, so SetVisible() with no argument shows the panel.
        /// </summary>
        public static void SetVisible(bool visible = true)
        {
            ribbonPanel.Visible = visible;
        }

        public static void ToggleVisible()
        {
            // Flips the current state, so two calls in a row restore the original visibility.
            ribbonPanel.Visible = !ribbonPanel.Visible;
        }
    }
}
