/*
 * Inspects and rearranges Revit's ribbon through the Autodesk.Windows ComponentManager. The static
 * methods log the active tab and look items up by composite ids of the form
 * CustomCtrl_%tab%panel%item. They also press a toggle button by walking the main window's UI
 * Automation tree. PlaceButtonOnModifyRibbon moves one add-in panel and one button into the Modify
 * tab. The nested classes copy the live ribbon tree into plain objects so it can be serialized to
 * JSON.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;
using RibbonPanel = Autodesk.Windows.RibbonPanel;
using RibbonItem = Autodesk.Windows.RibbonItem;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Automation;

namespace zalrator.WireInConduit
{
    public class AppAW
    {
        /// <summary>
        /// For each active tab, writes one line with the tab name and title, then one line per
        /// panel with its title, visibility, enabled state and id; inactive tabs are skipped.
        /// </summary>
        public static void AW_Update()
        {
            foreach (RibbonTab tab in ComponentManager.Ribbon.Tabs)
            {
                if (tab.IsActive == true)
                {
                    Log.WriteLine($"{tab.Name} {tab.Title}");
                    foreach (RibbonPanel panel in tab.Panels)
                    {
                        Log.WriteLine($"{panel.Source.Title} {panel.IsVisible} {panel.IsEnabled} {panel.Source.Id}");
                    }
                }
            }
        }

        /// <summary>
        /// Moves the panel whose id ends in myPanel from the TabName tab into the Modify tab, then
        /// adds the SMButton item from the TabName/PanelName panel to it. Nothing changes unless
        /// all five lookups succeed. Any exception is swallowed without notice.
        /// </summary>
        public void PlaceButtonOnModifyRibbon(string TabName, string PanelName)
        {
            try
            {
                string modifyTab = "Modify";
                string modifyPanel = "modify_shr";
                string button = "SMButton";
                string myPanel = "myPanel";

                var ribbon = ComponentManager.Ribbon;
                RibbonTab TabModify = null;
                RibbonPanel PanelModify = null;
                RibbonTab TabMy = null;
                RibbonPanel PanelMy = null;
                RibbonItem ItemMy = null;

                // Single pass over the tabs: Modify is matched by Id first, so a TabName of
                // "Modify" never reaches the second branch. When several panels or items match,
                // the last one wins.
                foreach (RibbonTab tabmodify in ribbon.Tabs)
                    if (tabmodify.Id == modifyTab)
                    {
                        TabModify = tabmodify;
                        foreach (RibbonPanel panelmodify in tabmodify.Panels)
                        {
                            if (panelmodify.Source.Id == modifyPanel)
                            {
                                PanelModify = panelmodify;
                            }
                        }
                    }
                    else if (tabmodify.Id == TabName)
                    {
                        TabMy = tabmodify;
                        foreach (RibbonPanel panelmodify in tabmodify.Panels)
                        {
                            // Example: TabName "WIC" and PanelName "Tools" give panel id
                            // CustomCtrl_%WIC%Tools and item id
                            // CustomCtrl_%CustomCtrl_%WIC%Tools%SMButton, so the item id nests the
                            // panel id.
                            if (panelmodify.Source.Id == "CustomCtrl_%" + TabName + "%" + PanelName)
                            {
                                foreach (RibbonItem item in panelmodify.Source.Items)
                                {
                                    if (item.Id == "CustomCtrl_%CustomCtrl_%" + TabName + "%" + PanelName + "%" + button)
                                    {
                                        ItemMy = item;
                                    }
                                }
                            }
                            if (panelmodify.Source.Id == "CustomCtrl_%" + TabName + "%" + myPanel)
                            {
                                PanelMy = panelmodify;
                            }
                        }
                    }
                // PanelModify is only checked here and is not used afterwards, so it works as a
                // guard that the Modify tab holds its expected panel.
                if (TabModify != null && PanelModify != null && TabMy != null && PanelMy != null && ItemMy != null)
                {
                    // The panel joins Modify before it leaves its own tab; ItemMy is not removed
                    // from the panel it was found in.
                    TabModify.Panels.Add(PanelMy);
                    PanelMy.Source.Items.Add(ItemMy);
                    TabMy.Panels.Remove(PanelMy);
                }
            }
            catch
            {
            }
        }        

        

        /// <summary>
        /// Selects tabs by Name rather than Id, and their visible panels whose Source.Name equals
        /// panelName. It asks each of those panels, searching recursively, for the nested id
        /// CustomCtrl_%CustomCtrl_%tab%panel%item. The result is FindItem's answer for the first
        /// such panel, or null when no tab or visible panel matches.
        /// </summary>
        public static RibbonItem GetRibbonItem(string tabName, string panelName, string itemName)
        {
            
            return ComponentManager.Ribbon.Tabs
                .Where(t => t.Name == tabName)
                .SelectMany(t => t.Panels
                    .Where(p => p.IsVisible && panelName == p.Source.Name)
                    .Select(p => p.FindItem("CustomCtrl_%CustomCtrl_%" + tabName + "%" + panelName + "%" + itemName, true)))
                .FirstOrDefault();
        }
        public static void workplane()
        {
            // Descends five levels of UI Automation children from the main window, each matched by
            // AutomationId, down to the PlaceByWorkplane control, then toggles it. A missing level
            // yields null, which flows through the ?. lookups and makes toggleButton return
            // without action.
            toggleButton(
                getChildElementByAutomationId(
                getChildElementByAutomationId(
                getChildElementByAutomationId(
                getChildElementByAutomationId(
                getChildElementByAutomationId(
                AutomationElement.FromHandle(
                Process.GetCurrentProcess().MainWindowHandle), "Modify_PanelBarScrollViewer"), "Dialog_Essentials_GenhostCreate"), "_RibbonItemControl"), "Dialog_Essentials_GenhostCreate:Control_Essentials_PlaceByWorkplane_RibbonItemControl"), "Dialog_Essentials_GenhostCreate:Control_Essentials_PlaceByWorkplane")
                );
        }
        /// <summary>
        /// Calls Toggle on every TogglePattern the element reports and ignores other patterns; when
        /// TryGetCurrentPattern fails, patternObj is null and the cast check skips it.
        /// </summary>
        static void toggleButton(AutomationElement button)
        {
            if (button == null) return;
            // Get the element's supported behavioral patterns
            foreach (var p in button.GetSupportedPatterns())
            {
                Object patternObj;
                button.TryGetCurrentPattern(p, out patternObj);

                // Is this a toggle pattern?
                if (patternObj as TogglePattern != null)
                {
                    // Invoke the Toggle method
                    TogglePattern tpattern = (TogglePattern)patternObj;
                    tpattern.Toggle();
                }
            }
        }


        // Return the child AutomationElement of rootElement that has AutomationId == automationId
        static AutomationElement getChildElementByAutomationId(AutomationElement rootElement, string automationId)
        {
            // Searches direct children only, not deeper descendants; a null root returns null
            // instead of throwing, which lets the calls be chained.
            return rootElement?.FindFirst(TreeScope.Children,
                new PropertyCondition(AutomationElement.AutomationIdProperty, automationId));
        }

        /// <summary>
        /// Hides the Options button of the application menu.
        /// </summary>
        void QualquerAW()
        {
            ComponentManager.ApplicationMenu.OptionsButton.IsVisible = false;
        }

        /// <summary>
        /// Snapshot of the whole ribbon, with one ClassRibbonTab per tab in order, each holding its
        /// panels and their items. GetJson serializes this tree through Json.NET's default
        /// settings.
        /// </summary>
        class ClassRibbonControl
        {
            public ClassRibbonTab[] RibbonTab { get; set; }
            public ClassRibbonControl(RibbonControl ribbon)
            {
                RibbonTab = new ClassRibbonTab[ribbon.Tabs.Count];
                for (int i = 0; i < ribbon.Tabs.Count; i++)
                {
                    RibbonTab[i] = new ClassRibbonTab(ribbon.Tabs[i]);
                }
            }
            public string GetJson()
            {
                return JsonConvert.SerializeObject(this);
            }
        }

        class ClassRibbonTab
        {
            /// <summary>
            /// Copies id, title, visibility and every panel at construction; later ribbon changes
            /// do not reach these properties.
            /// </summary>
            public ClassRibbonTab(RibbonTab tab)
            {
                Id = tab.Id;
                Title = tab.Title;
                IsVisible = tab.IsVisible;
                RibbonPanel = new ClassRibbonPanel[tab.Panels.Count];
                for (int i = 0; i < tab.Panels.Count; i++)
                {
                    RibbonPanel[i] = new ClassRibbonPanel(tab.Panels[i]);
                }
            }
            public string Title { get; set; }
            public string Id { get; set; }
            public bool IsVisible { get; set; }
            public ClassRibbonPanel[] RibbonPanel { get; set; }
        }

        class ClassRibbonPanel
        {
            /// <summary>
            /// Id and title come from panel.Source, visibility from the panel itself, and items
            /// from Source.Items.
            /// </summary>
            public ClassRibbonPanel(RibbonPanel panel)
            {
                Id = panel.Source.Id;
                Title = panel.Source.Title;
                IsVisible = panel.IsVisible;
                RibbonItems = new ClassRibbonItem[panel.Source.Items.Count];
                for (int i = 0; i < panel.Source.Items.Count; i++)
                {
                    RibbonItems[i] = new ClassRibbonItem(panel.Source.Items[i]);
                }
            }
            public string Title { get; set; }
            public string Id { get; set; }
            public bool IsVisible { get; set; }
            public ClassRibbonItem[] RibbonItems { get; set; }
            
        }

        class ClassRibbonItem
        {
            public ClassRibbonItem(RibbonItem item)
            {
                Id = item.Id;
                // Items with an empty Id take their Text from Description instead of Text.
                if (Id == "") 
                    Text = item.Description;
                else
                    Text = item.Text;

                IsVisible = item.IsVisible;
            }
            public string Text { get; set; }
            public string Id { get; set; }
            public bool IsVisible { get; set; }           
            
        }
    }
}
