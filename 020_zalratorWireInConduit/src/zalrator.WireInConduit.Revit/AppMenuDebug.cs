/*
 * Builds a hidden "WireInConduit Debug" panel on the "zalrator" tab, with a pulldown of
 * maintenance commands and a reddish title bar. The panel starts invisible. SetVisible and
 * ToggleVisible change that later through the static field, so both need OnStartup to have run
 * first. OnShutdown removes the panel.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Command.Private;
using System.Windows.Media;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuDebug
    {
        private static Autodesk.Revit.UI.RibbonPanel ribbonPanel;
        public static Result OnStartup(UIControlledApplication application)
        {
            ribbonPanel = application.CreatePanel("zalrator", "WireInConduit\rDebug");
            ribbonPanel.GetRibbonPanel().CustomPanelTitleBarBackground = Brushes.LightCoral;
            // This RGB (255,150,150) brush replaces the LightCoral one set on the line above, so
            // it is the title-bar colour that stays.
            ribbonPanel.GetRibbonPanel().CustomPanelTitleBarBackground = new SolidColorBrush(Color.FromRgb(255, 150, 150));

            // Each button's label and tooltip are set inline here rather than through a
            // description callback; the icon applies to the pulldown itself.
            ribbonPanel.CreatePulldownButton("Commands",
                ribbonPanel.NewPushButtonData<CommandElectricalVisible>().SetText("Electrical\rHide/Unhide").SetToolTip("Open Dialog to hide/unhide electrical circuits in the view."),
                ribbonPanel.NewPushButtonData<SharedParameterDuplicatedCommand>().SetText("Replace\rDuplicated").SetToolTip("Replace Duplicated Shared Parameter with 'RI'"),
                ribbonPanel.NewPushButtonData<CommandElectricalEquipmentUpdate>().SetText("Update\rEquipment").SetToolTip("Update electrical parameters of Copy/Monitor ElectricalEquipment using te element in the Link."),
                ribbonPanel.NewPushButtonData<WireInConduitUpdateDCommand>().SetText("Update\rType Families").SetToolTip("Update all type WireInConduit families D parameter.")
                )
                .SetLargeImage("Resources/Icons/WireInConduit.tiff");

            // Hidden right after creation, so the panel only shows once SetVisible or
            // ToggleVisible turns it on.
            ribbonPanel.Visible = false;

            // Only the default help link is given; no per-command descriptions are added for this
            // panel.
            ribbonPanel.UpdateRibbonDescription(setting =>
            {
                setting.AddDefault(new RibbonDescription(LanguageType.Unknown) { Help = "https://plugin.example/wireinconduit/" });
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
            // Needs OnStartup to have run, because the field is dereferenced without the null
            // check that OnShutdown uses.
            ribbonPanel.Visible = visible;
        }

        public static void ToggleVisible()
        {
            // Reads the current state and flips it, so two calls in a row restore the original
            // visibility.
            ribbonPanel.Visible = !ribbonPanel.Visible;
        }
    }
}
