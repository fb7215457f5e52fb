/*
 * Creates a panel holding a panel schedule button, detaches it from its own tab, and then attaches
 * the same panel to whichever active tab already shows a panel whose Source.Id starts with one of
 * two strings. The tab-change handler holds the detached panel object and adds it to each
 * qualifying tab once.
 */
using Autodesk.Revit.UI;
using Resources;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Command.REVIT2021;
using zalrator.WireInConduit.Revit.RibbonControl;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuPanelSchedule : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            //Left
            _RibbonPanelParameters = application.CreatePanel(StringTable.Text241());
            _RibbonPanelParameters.Title = _RibbonPanelParameters.Name.Split('.')[0];
            var pushbuttonPanelSchedule = _RibbonPanelParameters.CreatePushButton<PanelScheduleViewCommand, PanelScheduleViewCommand>()
                .SetText(StringTable.Text242())
                .SetToolTip(StringTable.Text243())
                .SetLargeImage(StringTable.Text244())
                .SetContextualHelp(StringTable.Text226());

            if (LanguageExtension.GetLanguageType() == Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
            {
                pushbuttonPanelSchedule.SetText(StringTable.Text245()).SetToolTip(StringTable.Text246());
            }
            _RibbonPanelParameters.SetAllowInToolBar(false);

            // The panel is taken off its tab and its underlying ribbon object is kept, so it
            // appears only where the tab-change handler adds it.
            _RibbonPanelParameters.Remove();
            var ribbonPanel = _RibbonPanelParameters.GetRibbonPanel();

            _RibbonControlTabChangedService = new RibbonControlTabChangedService();
            _RibbonControlTabChangedService.ActiveTabChanged += (s, e) =>
            {
                string[] names = new string[]
                {
                    StringTable.StringAt786(),
                    StringTable.StringAt787()
                };
                var ribbonTab = e.GetRibbonTab();
                // Matching is by prefix: a panel qualifies when its Source.Id starts with either
                // string.
                if (ribbonTab.Panels.Any(d => names.Any(d.Source.Id.StartsWith)))
                {
                    ribbonPanel.IsVisible = true;
                    ribbonPanel.IsEnabled = true;

                    // The Contains check stops a second copy from being added when the user
                    // returns to a tab that already holds the panel.
                    if (!ribbonTab.Panels.Contains(ribbonPanel))
                        ribbonTab.Panels.Add(ribbonPanel);
                }
            };
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            _RibbonPanelParameters?.Remove();
            _RibbonControlTabChangedService?.Dispose();
            return Result.Succeeded;
        }

        private static RibbonPanel _RibbonPanelParameters;
        private static RibbonControlTabChangedService _RibbonControlTabChangedService;
    }
}
