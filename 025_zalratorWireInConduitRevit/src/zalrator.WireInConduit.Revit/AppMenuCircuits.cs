/*
 * Adds a Circuits panel with one Rebalance Loads button and shows it only inside the ribbon tab
 * that holds Revit's panel schedule panels. OnStartup builds and labels the button, switching to
 * Portuguese text when the UI language is Brazilian Portuguese. It then hooks a tab-changed
 * service whose handler inserts the panel's underlying ribbon control into the newly active tab,
 * but only when that tab contains a panel whose source Id starts with the panel schedule prefix.
 * The panel and the service are static so OnShutdown can remove and dispose them.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.Revit.Mvvm;
using callLanguageExtension = zalrator.Revit.UI.LanguageExtension;
using callRibbonItemExtension = zalrator.Revit.UI.RibbonItemExtension;
using callRibbonButtonExtension = zalrator.Revit.UI.RibbonButtonExtension;
using callRibbonDescriptionExtension = zalrator.Revit.UI.RibbonDescriptionExtension;
using callRibbonPanelExtension = zalrator.Revit.UI.RibbonPanelExtension;
using callRibbonUtilExtension = zalrator.Revit.UI.RibbonUtilExtension;
using callRevitApiExtensibleShortcuts = zalrator.Revit.ExtensibleShortcuts;
using callRibbonPushButtonExtension = zalrator.WireInConduit.Revit.Command.REVIT2021;
using System.Linq;
using callRibbonControlTabChangedService = zalrator.WireInConduit.Revit.RibbonControl;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuCircuits : IExternalApplication
    {
        static RibbonPanel ribbonPanel;
        /// <summary>
        /// Kept for the whole session so its ActiveTabChanged handler keeps firing; it is disposed
        /// in OnShutdown.
        /// </summary>
        static callRibbonControlTabChangedService.RibbonControlTabChangedService ribbonControlTabChangedService;

        public Result OnStartup(UIControlledApplication application)
        {
            // Update to panel
            ribbonPanel = callRibbonPanelExtension.CreatePanel(application, "Circuits");

            var button = callRibbonButtonExtension.CreatePushButton<
                callRibbonPushButtonExtension.PanelScheduleViewCommand,
                callRibbonPushButtonExtension.PanelScheduleViewCommand>(ribbonPanel)
                .SetText("Rebalance\rLoads")
                .SetToolTip("Switch phases until rebalance the loads on the panel schedules.")
                .SetLargeImage("/UIFrameworkRes;component/ribbon/images/panel_schedule_circuit_switch_phase.ico")
                .SetLargeImage("/Resources/Icons/RebalanceLoads.ico")
                .SetContextualHelp("https://wireinconduit.example");

            // Only Brazilian Portuguese replaces the English panel title and button strings; every
            // other language keeps them.
            if (callLanguageExtension.GetLanguageType() == LanguageType.Brazilian_Portuguese)
            {
                ribbonPanel.Title = "Circuitos";
                button.SetText("Rebalancear\rcargas")
                .SetToolTip("Alterna as fases até reequilibra cargas na tabela do painel.");
            }

            ribbonPanel?.Remove();

            // Add Contextual
            var awRibbonPanel = ribbonPanel.GetRibbonPanel();
            ribbonControlTabChangedService = new callRibbonControlTabChangedService.RibbonControlTabChangedService();
            ribbonControlTabChangedService.ActiveTabChanged += (s, e) =>
            {
                var panelScheduleStartWithId = "Dialog_BuildingSystems_PanelScheduleLoad";
                var ribbonTab = e.GetRibbonTab();
                // For example, a tab whose panels include an Id beginning with
                // Dialog_BuildingSystems_PanelScheduleLoad matches. A tab with no such panel
                // leaves the Circuits panel untouched, since there is no else branch.
                var isOnPanelScheduleLoad = ribbonTab.Panels.Any(a => a.Source.Id.StartsWith(panelScheduleStartWithId));

                if (isOnPanelScheduleLoad)
                {
                    awRibbonPanel.IsVisible = true;
                    awRibbonPanel.IsEnabled = true;
                    // The Contains check stops the same panel from being added twice when the user
                    // returns to the tab.
                    if (!ribbonTab.Panels.Contains(awRibbonPanel))
                        ribbonTab.Panels.Add(awRibbonPanel);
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
