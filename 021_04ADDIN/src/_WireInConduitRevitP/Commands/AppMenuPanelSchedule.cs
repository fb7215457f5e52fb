/*
 * Creates a Rebalance Loads button for PanelScheduleViewCommand and calls Remove on its panel as
 * soon as it is built. The underlying Autodesk.Windows panel is then attached to tabs by a handler
 * on a tab-change service. Each time the active tab changes, the panel is made visible and
 * enabled, and it is added if that tab holds a matching panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zalrator.WireInConduit.Revit.RibbonControl;
using System.Windows;
using System.Windows.Controls;

using zalrator.WireInConduit.Revit.Services;

using System.Windows.Forms;
using System.Diagnostics;


using System.Xml.Linq;
using zalrator.WireInConduit.Revit.Command.REVIT2021;

using System.Windows.Threading;
using zalrator.Revit.UI;
using zalrator.Revit.Async;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB;


namespace zalrator.WireInConduit.Revit
{
    public class AppMenuPanelSchedule : IExternalApplication
    {
        /// <summary>
        /// These fields are static so that OnShutdown can reach the panel and the service.
        /// </summary>
        private static RibbonPanel ribbonPanel;
        private static RibbonControlTabChangedService ribbonControlTabChangedService;

        public Result OnStartup(UIControlledApplication application)
        {
            ribbonPanel = application.CreatePanel("WireInConduit.PanelSchedule");
            // Use the first part of the name as the panel title
            ribbonPanel.Title = ribbonPanel.Name.Split('.')[0];

            var ribbonPanelCommand = ribbonPanel
                .CreatePushButton<PanelScheduleViewCommand, PanelScheduleViewCommand>()
                .SetText("Rebalance\rLoads")
                .SetToolTip("Switch phases until rebalance the loads on the panel schedules.")
                .SetLargeImage("/Resources/Icons/RebalanceLoads.tiff")
                .SetContextualHelp("https://plugins.example/wireinconduit");

            // Rebalancear cargas
            if (LanguageExtension.GetLanguageType() == Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
            {
                ribbonPanelCommand
                    .SetText("Rebalancear\rcargas")
                    .SetToolTip("Alterna as fases até reequilibra cargas na tabela do painel.");
            }

            ribbonPanel.SetAllowInToolBar(false);
            ribbonPanel.Remove();

            // The Autodesk.Windows panel is fetched once and captured by the handler, so every tab
            // receives this same object.
            var awRibbonPanel = ribbonPanel.GetRibbonPanel();

            ribbonControlTabChangedService = new RibbonControlTabChangedService();
            ribbonControlTabChangedService.ActiveTabChanged += (s, e) =>
            {
                // A tab qualifies when any of its panels has an Id starting with this prefix. Tabs
                // without such a panel are left untouched, so the panel is never hidden here.
                string panelScheduleStartWithId = "Dialog_BuildingSystems_PanelScheduleLoad";
                var ribbonTab = e.GetRibbonTab();
                if (ribbonTab.Panels.Any(a => a.Source.Id.StartsWith(panelScheduleStartWithId)))
                {
                    awRibbonPanel.IsVisible = true;
                    awRibbonPanel.IsEnabled = true;

                    // The Contains check stops repeated visits to the same tab from adding the
                    // panel twice.
                    if (!ribbonTab.Panels.Contains(awRibbonPanel))
                        ribbonTab.Panels.Add(awRibbonPanel);
                }
            };

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            ribbonPanel?.Remove();
            // Disposing the service ends the tab-change handling set up in OnStartup.
            ribbonControlTabChangedService?.Dispose();
            return Result.Succeeded;
        }
    }
}
