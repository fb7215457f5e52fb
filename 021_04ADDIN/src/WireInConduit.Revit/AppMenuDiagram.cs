/*
 * Registers a separate panel holding one diagram-update button as its own external application,
 * and removes that panel at shutdown. The button text switches to Portuguese when the session
 * language is Brazilian Portuguese.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Command;
using zalrator.WireInConduit.Revit.RibbonControl;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuDiagram : IExternalApplication
    {
        static RibbonPanel ribbonPanel;
        public Result OnStartup(UIControlledApplication application)
        {
            ribbonPanel = application.CreatePanel("WireInConduit.Diagram");
            // Takes the text before the first dot, so "WireInConduit.Diagram" gives the title
            // "WireInConduit".
            ribbonPanel.Title = ribbonPanel.Name.Split('.')[0];

            var pushbutton = ribbonPanel
                .CreatePushButton<CommandDiagramPanelUpdateView>()
                .SetText("Diagram\rUpdate View")
                .SetToolTip("Update Electrical Diagram with the Panel protection and circuits.")
                .SetLargeImage("/Resources/Icons/DiagramPanel.tiff")
                .SetContextualHelp("https://wireinconduit.example")
                ;

            if (LanguageExtension.GetLanguageType() == LanguageType.Brazilian_Portuguese)
            {
                // English text is set first and overwritten only here, so every other language
                // keeps the English labels.
                pushbutton
                .SetText("Diagrama\rAtualizar Vista")
                .SetToolTip("Atualiza o diagrama elétrico com a proteção do painel e circuitos.");
            }

            ribbonPanel.MoveToRibbonTab();
            ribbonPanel.SetAllowInToolBar(false);

            ribbonPanel.GetRibbonPanel().AutoVisibleWhenAnyRibbonAvailable();

            return Result.Succeeded;
        }
        public Result OnShutdown(UIControlledApplication application)
        {
            ribbonPanel?.Remove();

            return Result.Succeeded;
        }
    }
}
