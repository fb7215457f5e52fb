/*
 * Inspects and rearranges the Revit ribbon through the Autodesk.Windows ComponentManager, and
 * toggles one ribbon control through UI Automation. AW_Update, PlaceButtonOnModifyRibbon and
 * GetRibbonItem each walk ComponentManager.Ribbon.Tabs and match panels and items by ids built
 * from StringTable prefixes joined with '%' separators. The nested snapshot classes copy tab,
 * panel and item ids, titles or texts and visibility into plain arrays, and each level's
 * constructor builds the level below it. workplane locates a control by chaining automation-id
 * lookups down from the main window and hands the result to Toggle.
 */
using Autodesk.Windows;
using Resources;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Automation;

namespace zalrator.WireInConduit
{
    public class AppAW
    {
        /// <summary>
        /// Only tabs whose IsActive is true are logged: the tab's Name and Title, then one line per
        /// panel giving its source title, visibility, enabled state and source id, colon-separated.
        /// Log.WriteLine appends the caller's file, member and line to each line.
        /// </summary>
        public static void AW_Update()
        {
            foreach (RibbonTab tab in ComponentManager.Ribbon.Tabs)
            {
                if (tab.IsActive)
                {
                    Log.WriteLine($"{tab.Name}:{tab.Title}");
                    foreach (RibbonPanel panel in tab.Panels)
                    {
                        Log.WriteLine($"{(panel.Source.Title)}:{panel.IsVisible}:{panel.IsEnabled}:{panel.Source.Id}");
                    }
                }
            }
        }

        /// <summary>
        /// Moves a panel from the tab whose Id equals TabName onto the tab whose Id is "Modify",
        /// and adds a found item into that panel. Any exception is swallowed by the empty catch, so
        /// the caller gets no sign of failure and the ribbon may be left as it was.
        /// </summary>
        public void PlaceButtonOnModifyRibbon(string TabName, string PanelName)
        {
            try
            {
                string NewTabName = "Modify";
                string NewPanelName = "Tools";
                string OldPanelName = StringTable.Text9();
                string OldItemName = StringTable.Text9();

                var RC = ComponentManager.Ribbon;
                RibbonTab NewTab = null;
                RibbonPanel NewPanel = null;
                RibbonTab OldTab = null;
                RibbonPanel OldPanel = null;
                RibbonItem OldButton = null;

                // A tab with Id "Modify" always goes to the target branch, even if TabName is also
                // "Modify", because of the else-if. When several panels or items match, the last
                // match in iteration order is kept.
                foreach (RibbonTab ribbonTab in RC.Tabs)
                {
                    if (ribbonTab.Id == NewTabName)
                    {
                        NewTab = ribbonTab;
                        foreach (RibbonPanel ribbonRanel in ribbonTab.Panels)
                        {
                            if (ribbonRanel.Source.Id == NewPanelName)
                            {
                                NewPanel = ribbonRanel;
                            }
                        }
                    }
                    else if (ribbonTab.Id == TabName)
                    {
                        OldTab = ribbonTab;
                        foreach (RibbonPanel ribbonRanel in ribbonTab.Panels)
                        {
                            // Panel source ids are matched as prefix + TabName + "%" + PanelName.
                            // For example, TabName "A" and PanelName "B" give prefix + "A%B". Item
                            // ids extend the panel key with "%" + OldItemName under a second
                            // prefix.
                            if (ribbonRanel.Source.Id == StringTable.Text38() + TabName + "%" + PanelName)
                            {
                                foreach (RibbonItem ribbonButton in ribbonRanel.Source.Items)
                                {
                                    if (ribbonButton.Id == StringTable.Text40() + TabName + "%" + PanelName + "%" + OldItemName)
                                    {
                                        OldButton = ribbonButton;
                                    }
                                }
                            }
                            if (ribbonRanel.Source.Id == StringTable.Text38() + TabName + "%" + OldPanelName)
                            {
                                OldPanel = ribbonRanel;
                            }
                        }
                    }
                }
                // All five references must be non-null, so a missing tab, panel or item leaves the
                // ribbon untouched. Otherwise the panel is attached to the target tab, receives
                // the item, and only then is removed from the source tab.
                if (NewTab != null && NewPanel != null && OldTab != null && OldPanel != null && OldButton != null)
                {
                    NewTab.Panels.Add(OldPanel);
                    OldPanel.Source.Items.Add(OldButton);
                    OldTab.Panels.Remove(OldPanel);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Matches tabs by Name and panels by Source.Name, where PlaceButtonOnModifyRibbon uses Id.
        /// It returns FindItem's result, searched with the recursive flag true, from the first
        /// visible matching panel, even when that result is null, and tries no later panel or tab.
        /// The final null is reached only when no tab and panel pair matches at all.
        /// </summary>
        [SuppressMessage("Usage", "CA1806:Do not ignore method results", Justification = "<Pending>")]
        public static RibbonItem GetRibbonItem(string tabName, string panelName, string itemName)
        {
            foreach (RibbonTab ribbonTab in ComponentManager.Ribbon.Tabs)
            {
                if (ribbonTab.Name == tabName)
                {
                    foreach (RibbonPanel ribbonPanel in ribbonTab.Panels)
                    {
                        if (ribbonPanel.IsVisible && ribbonPanel.Source.Name == panelName)
                        {
                            return ribbonPanel.FindItem(StringTable.Text40() + tabName + "%" + panelName + "%" + itemName, true);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Captures the ribbon as an array with one RibbonTabSnapshot per tab, in the ribbon's own
        /// order. All values are read once in the constructor.
        /// </summary>
        private class RibbonSnapshot
        {
            private RibbonTabSnapshot[] tabs;
            public RibbonTabSnapshot[] GetTabs() => tabs;
            public void SetTabs(RibbonTabSnapshot[] value) => tabs = value;
            public RibbonSnapshot(RibbonControl Value)
            {
                this.SetTabs(new RibbonTabSnapshot[Value.Tabs.Count]);
                for (int i = 0; i < Value.Tabs.Count; i++)
                {
                    this.GetTabs()[i] = new RibbonTabSnapshot(Value.Tabs[i]);
                }
            }
        }

        /// <summary>
        /// Holds a tab's Id, Title and IsVisible, plus one panel snapshot per panel in order.
        /// </summary>
        private class RibbonTabSnapshot
        {
            private string title;
            private string id;
            private bool isVisible;
            private RibbonPanelSnapshot[] panels;

            public string GetTitle() => title;
            public void SetTitle(string value) => title = value;
            public string GetId() => id;
            public void SetId(string value) => id = value;
            public bool GetIsVisible() => isVisible;
            public void SetIsVisible(bool value) => isVisible = value;
            public RibbonPanelSnapshot[] GetPanels() => panels;
            public void SetPanels(RibbonPanelSnapshot[] value) => panels = value;

            public RibbonTabSnapshot(RibbonTab Value)
            {
                this.SetId(Value.Id);
                this.SetTitle(Value.Title);
                this.SetIsVisible(Value.IsVisible);
                this.SetPanels(new RibbonPanelSnapshot[Value.Panels.Count]);
                for (int i = 0; i < Value.Panels.Count; i++)
                {
                    this.GetPanels()[i] = new RibbonPanelSnapshot(Value.Panels[i]);
                }
            }
        }

        /// <summary>
        /// The id, title and items are read from the panel's Source, but visibility is read from
        /// the panel itself.
        /// </summary>
        private class RibbonPanelSnapshot
        {
            private string title;
            private string id;
            private bool isVisible;
            private RibbonItemSnapshot[] items;

            public string GetTitle() => title;
            public void SetTitle(string value) => title = value;
            public string GetId() => id;
            public void SetId(string value) => id = value;
            public bool GetIsVisible() => isVisible;
            public void SetIsVisible(bool value) => isVisible = value;
            public RibbonItemSnapshot[] GetItems() => items;
            public void SetItems(RibbonItemSnapshot[] value) => items = value;

            public RibbonPanelSnapshot(RibbonPanel Value)
            {
                this.SetId(Value.Source.Id);
                this.SetTitle(Value.Source.Title);
                this.SetIsVisible(Value.IsVisible);
                this.SetItems(new RibbonItemSnapshot[Value.Source.Items.Count]);
                for (int i = 0; i < Value.Source.Items.Count; i++)
                {
                    this.GetItems()[i] = new RibbonItemSnapshot(Value.Source.Items[i]);
                }
            }
        }

        private class RibbonItemSnapshot
        {
            private string text;
            private string id;
            private bool isVisible;

            public string GetText() => text;
            public void SetText(string value) => text = value;
            public string GetId() => id;
            public void SetId(string value) => id = value;
            public bool GetIsVisible() => isVisible;
            public void SetIsVisible(bool value) => isVisible = value;

            public RibbonItemSnapshot(RibbonItem Value)
            {
                this.SetId(Value.Id);
                // An item whose Id equals StringTable.Text9() stores its Description as text;
                // every other item stores its Text.
                if (this.GetId() == StringTable.Text9())
                {
                    this.SetText(Value.Description);
                }
                else
                {
                    this.SetText(Value.Text);
                }
                this.SetIsVisible(Value.IsVisible);
            }
        }

        /// <summary>
        /// Calls Toggle on every supported pattern that casts to TogglePattern. When
        /// TryGetCurrentPattern fails, result is null and the cast skips it. A null element, which
        /// workplane produces when any lookup fails, does nothing.
        /// </summary>
        private static void Toggle(AutomationElement element)
        {
            if (element == null) return;
            foreach (var pattern in element.GetSupportedPatterns())
            {
                element.TryGetCurrentPattern(pattern, out object result);
                TogglePattern toggle = result as TogglePattern;
                if (toggle != null)
                    toggle.Toggle();
            }
        }

        /// <summary>
        /// Searches only direct children, so each id in a chain must sit exactly one level below
        /// the previous element. A null input returns null through ?., which lets lookup chains
        /// fail quietly.
        /// </summary>
        private static AutomationElement FindById(AutomationElement element, string automationId) => element?.FindFirst(TreeScope.Children, new PropertyCondition(AutomationElement.AutomationIdProperty, automationId));


        /// <summary>
        /// Starts at the current process's main window handle and descends five child levels: the
        /// ribbon, then four nested automation ids. If any level is missing, null flows through
        /// FindById and Toggle returns without acting.
        /// </summary>
        public static void workplane()
        {
            var window = AutomationElement.FromHandle(Process.GetCurrentProcess().MainWindowHandle);
            var ribbon = FindById(window, StringTable.Text41());
            var button = FindById(FindById(FindById(FindById(ribbon, StringTable.Text42()), StringTable.Text43()), StringTable.Text44()), StringTable.Text45());
            Toggle(button);
        }

        /// <summary>
        /// Works through ComponentManager's application menu rather than the Revit API.
        /// </summary>
        private void HideOptionsButton()
        {
            // Hide Options Button in the RevitMenu
            ComponentManager.ApplicationMenu.OptionsButton.IsVisible = false;
        }
    }
}
