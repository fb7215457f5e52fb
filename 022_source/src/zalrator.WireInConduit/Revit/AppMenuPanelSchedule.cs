/*
 * Adds a Rebalance Loads button for PanelScheduleViewCommand that shows only on ribbon tabs
 * containing panel schedule panels. At startup the panel is built and localized, then removed from
 * its tab. Its underlying ribbon panel object is kept, and whenever the active tab changes it is
 * added to that tab if any panel there has an Id beginning with the panel schedule prefix.
 * OnShutdown removes the panel and disposes the tab-change service.
 */
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Command.REVIT2021;
using zalrator.WireInConduit.Revit.RibbonControl;
using System.Linq;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuPanelSchedule : IExternalApplication
    {
        private static RibbonPanel ribbonPanel;
        private static RibbonControlTabChangedService ribbonControlTabChangedService;

        public Result OnStartup(UIControlledApplication application)
        {
            ribbonPanel = application.CreatePanel("WireInConduit.PanelSchedule");
            ribbonPanel.Title = ribbonPanel.Name.Split('.').First();

            var pushButton = ribbonPanel.CreatePushButton<PanelScheduleViewCommand, PanelScheduleViewCommand>()
                .SetText("Rebalance\rLoads")
                .SetToolTip("Switch phases until rebalance the loads on the panel schedules.")
                .SetLargeImage("/Resources/Icons/RebalanceLoads.tiff")
                .SetContextualHelp("https://help.example/wireinconduit");

            if (LanguageExtension.GetLanguageType() == Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
            {
                pushButton.SetText("Rebalancear\rcargas")
                          .SetToolTip("Alterna as fases até reequilibra cargas na tabela do painel.");
            }

            ribbonPanel.SetAllowInToolBar(false);
            // Removing the panel keeps the button off its default tab. awRibbonPanel, taken
            // afterwards, is the object the handler adds back to panel schedule tabs.
            ribbonPanel.Remove();

            var awRibbonPanel = ribbonPanel.GetRibbonPanel();

            ribbonControlTabChangedService = new RibbonControlTabChangedService();
            ribbonControlTabChangedService.ActiveTabChanged += (s, e) =>
            {
                var panelScheduleStartWithId = "Dialog_BuildingSystems_PanelScheduleLoad";
                var ribbonTab = e.GetRibbonTab();
                // A tab qualifies when any of its panels has an Id beginning with the prefix. On
                // other tabs the handler hides and removes nothing.
                var contains = ribbonTab.Panels.Any((a) => a.Source.Id.StartsWith(panelScheduleStartWithId));
                if(contains)
                {
                    awRibbonPanel.IsVisible = true;
                    awRibbonPanel.IsEnabled = true;
                    // This check stops the same panel from being added twice when the user returns
                    // to a tab it was already added to.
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
            ribbonControlTabChangedService?.Dispose();
            return Result.Succeeded;
        }
    }
}
