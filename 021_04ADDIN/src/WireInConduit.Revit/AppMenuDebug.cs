/*
 * Builds a hidden debug panel holding one pulldown of four maintenance commands, and removes it at
 * shutdown. The panel is stored statically so that SetVisible and ToggleVisible can show or hide
 * it later. Both require OnStartup to have run first, because they use the field without a null
 * check.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;

namespace zalrator.WireInConduit.Revit
{
    /// <summary>
    /// AppMenuDebug
    /// </summary>
    public class AppMenuDebug
    {
        static RibbonPanel ribbonPanel;

        public static Result OnStartup(UIControlledApplication application)
        {
            ribbonPanel = application.CreatePanel("Torvane", "WireInConduit\rDebug");
            var panelTheme = ribbonPanel.GetRibbonPanel();
            // The second assignment replaces the first, so the title bar ends up with the RGB(255,
            // 150, 150) brush.
            panelTheme.CustomPanelTitleBarBackground = System.Windows.Media.Brushes.LightCoral;
            panelTheme.CustomPanelTitleBarBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 150, 150));

            // Labels and tooltips are set directly on each button's data here rather than through
            // the description callback.
            ribbonPanel.CreatePulldownButton("Commands",
                 ribbonPanel.NewPushButtonData<zalrator.WireInConduit.Revit.Command.Private.CommandElectricalVisible>(null)
                 .SetText("Electrical\rHide/Unhide")
                 .SetToolTip("Open Dialog to hide/unhide electrical circuits in the view.")
                ,
                 ribbonPanel.NewPushButtonData<zalrator.WireInConduit.Revit.Command.Private.SharedParameterDuplicatedCommand>(null)
                 .SetText("Replace\rDuplicated")
                 .SetToolTip("Replace Duplicated Shared Parameter with 'RI'")
                ,
                 ribbonPanel.NewPushButtonData<zalrator.WireInConduit.Revit.Command.Private.CommandElectricalEquipmentUpdate>(null)
                 .SetText("Update\rEquipment")
                 .SetToolTip("Update electrical parameters of Copy/Monitor ElectricalEquipment using te element in the Link.")
                ,
                 ribbonPanel.NewPushButtonData<zalrator.WireInConduit.Revit.Command.Private.WireInConduitUpdateDCommand>(null)
                 .SetText("Update\rType Families")
                 .SetToolTip("Update all type WireInConduit families D parameter.")
                ).SetLargeImage("Resources/Icons/WireInConduit.tiff");

            // The panel starts hidden and appears only through SetVisible or ToggleVisible.
            ribbonPanel.Visible = false;

            ribbonPanel.UpdateRibbonDescription(setting =>
            {
                // Only the shared Help default is registered, since the buttons already carry
                // their own text.
                setting.AddDefault(new RibbonDescription(LanguageType.Unknown) { Help = "https://wireinconduit.example/" });
            });

            return Result.Succeeded;
        }

        public static Result OnShutdown(UIControlledApplication application)
        {
            ribbonPanel?.Remove();
            return Result.Succeeded;
        }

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
