/*
 * Adds a "Circuits" panel with a Rebalance Loads button that is placed onto ribbon tabs containing
 * a panel-schedule panel. OnStartup creates and labels the button and switches to Portuguese text
 * when the UI language is Brazilian Portuguese. It then calls Remove on the panel and subscribes
 * to tab changes, adding the Windows ribbon panel to any active tab that holds a panel whose id
 * starts with the panel-schedule prefix. OnShutdown removes the panel and disposes the tab
 * service.
 */
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Command.REVIT2021;
using zalrator.WireInConduit.Revit.RibbonControl;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuCircuits : IExternalApplication
    {
        private static Autodesk.Revit.UI.RibbonPanel ribbonPanel;
        private static RibbonControlTabChangedService ribbonControlTabChangedService;

        public Result OnStartup(UIControlledApplication application)
        {
            ribbonPanel = application.CreatePanel("Circuits");

            // PanelScheduleViewCommand is passed as both type arguments, so the command class also
            // fills the second role that the other menus give to the ButtonAvailable classes.
            var pushButton = ribbonPanel.CreatePushButton<PanelScheduleViewCommand, PanelScheduleViewCommand>()
                .SetText("Rebalance\rLoads")
                .SetToolTip("Switch phases until rebalance the loads on the panel schedules.")
                .SetLargeImage("/Resources/Icons/RebalanceLoads.tiff")
                .SetContextualHelp("https://plugin.example/wireinconduit");

            // Only Brazilian Portuguese overrides the title and text; any other language keeps the
            // English values set above.
            if(LanguageExtension.GetLanguageType() == Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
            {
                ribbonPanel.Title = "Circuitos";
                pushButton
                    .SetText("Rebalancear\rcargas")
                    .SetToolTip("Alterna as fases até reequilibra cargas na tabela do painel.")
                    ;
            }

            // Remove runs before the tab handler is wired; the Windows ribbon panel fetched next
            // is what the handler places on matching tabs.
            ribbonPanel?.Remove();

            var awRibbonPanel = ribbonPanel.GetRibbonPanel();

            ribbonControlTabChangedService = new RibbonControlTabChangedService();
            ribbonControlTabChangedService.ActiveTabChanged += (s, e) =>
            {
                var panelScheduleStartWithId = "Dialog_BuildingSystems_PanelScheduleLoad";
                var ribbonTab = e.GetRibbonTab();
                // This is a prefix test, so any panel id that begins with this text counts as a
                // match.
                if (ribbonTab.Panels.Any(a => a.Source.Id.StartsWith(panelScheduleStartWithId)))
                {
                    awRibbonPanel.IsVisible = true;
                    awRibbonPanel.IsEnabled = true;
                    // The Contains check keeps the panel from being added a second time when the
                    // same tab becomes active again.
                    if (!ribbonTab.Panels.Contains(awRibbonPanel))
                    {
                        ribbonTab.Panels.Add(awRibbonPanel);
                    }
                }
            };
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            ribbonPanel?.Remove();
            // Disposed after the panel is removed; both calls are null-conditional in case startup
            // did not run.
            ribbonControlTabChangedService?.Dispose();
            return Result.Succeeded;
        }
    }
}
