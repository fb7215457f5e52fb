// Part of the stand-in for Autodesk Revit: ribbon tabs, panels and buttons; the host records them and --press runs a button.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{

    public abstract partial class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
    }

    public abstract partial class ButtonData : RibbonItemData
    {
        internal object image, largeImage;
        protected ButtonData(string name, string text) : base(name) { Text = text; }
        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
    }

    public partial class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public partial class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public partial class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }

    public abstract partial class RibbonItem
    {
        /// <summary>The item on AdWindows' ribbon; add-ins reach it by reflection through getRibbonItem.</summary>
        internal readonly Autodesk.Windows.RibbonItem m_RibbonItem;
        protected RibbonItem(RibbonItemData data, RibbonPanel panel)
        {
            m_RibbonItem = this is PulldownButton ? new Autodesk.Windows.RibbonSplitButton() : new Autodesk.Windows.RibbonButton();
            m_RibbonItem.Id = $"CustomCtrl_%CustomCtrl_%{panel.TabName}%{panel.Name}%{data.Name}";
            m_RibbonItem.Name = data.Name;
            Name = data.Name; ItemText = data.Text; ToolTip = data.ToolTip; LongDescription = data.LongDescription; Panel = panel;
        }
        public string Name { get; }
        public string ItemText { get => m_RibbonItem.Text; set => m_RibbonItem.Text = value; }
        public string ToolTip { get => m_RibbonItem.ToolTip as string; set => m_RibbonItem.ToolTip = value; }
        public string LongDescription { get; set; }
        public bool Enabled { get => m_RibbonItem.IsEnabled; set => m_RibbonItem.IsEnabled = value; }
        public bool Visible { get => m_RibbonItem.IsVisible; set => m_RibbonItem.IsVisible = value; }
        internal RibbonPanel Panel { get; }
        Autodesk.Windows.RibbonItem getRibbonItem() => m_RibbonItem;
    }

    public partial class RibbonButton : RibbonItem
    {
        object image, largeImage;
        protected RibbonButton(ButtonData data, RibbonPanel panel) : base(data, panel) { image = data.image; largeImage = data.largeImage; }
        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
    }

    public partial class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data, RibbonPanel panel) : base(data, panel) { AssemblyName = data.AssemblyName; ClassName = data.ClassName; AvailabilityClassName = data.AvailabilityClassName; }
        public string AssemblyName { get; set; }
        public string ClassName { get; }
        public string AvailabilityClassName { get; set; }
    }

    public partial class PulldownButton : RibbonButton
    {
        internal readonly List<PushButton> items = new List<PushButton>();
        internal PulldownButton(PulldownButtonData data, RibbonPanel panel) : base(data, panel) { }
        public PushButton AddPushButton(PushButtonData data)
        {
            var b = new PushButton(data, Panel);
            b.m_RibbonItem.Id = $"CustomCtrl_%CustomCtrl_%CustomCtrl_%{Panel.TabName}%{Panel.Name}%{Name}%{data.Name}";
            items.Add(b);
            ((Autodesk.Windows.RibbonListButton)m_RibbonItem).Items.Add(b.m_RibbonItem);
            return b;
        }
        public IList<PushButton> GetItems() => items.ToList();
        public void AddSeparator() { }
    }

    public partial class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data, RibbonPanel panel) : base(data, panel) { }
    }

    public partial class RibbonPanel
    {
        internal readonly List<RibbonItem> items = new List<RibbonItem>();
        /// <summary>The panel on AdWindows' ribbon; add-ins reach it by reflection through this field's name.</summary>
        internal readonly Autodesk.Windows.RibbonPanel m_RibbonPanel = new Autodesk.Windows.RibbonPanel { Source = new Autodesk.Windows.RibbonPanelSource() };
        internal RibbonPanel(string tab, string name)
        {
            TabName = tab; Name = name; Title = name;
            m_RibbonPanel.Source.Id = $"CustomCtrl_%{tab}%{name}";
            m_RibbonPanel.Source.Name = name;
        }
        public string Name { get; }
        public string Title { get => m_RibbonPanel.Source.Title; set => m_RibbonPanel.Source.Title = value; }
        public bool Enabled { get => m_RibbonPanel.IsEnabled; set => m_RibbonPanel.IsEnabled = value; }
        public bool Visible { get => m_RibbonPanel.IsVisible; set => m_RibbonPanel.IsVisible = value; }
        internal string TabName { get; }

        public RibbonItem AddItem(RibbonItemData data)
        {
            if (items.Any(i => i.Name == data.Name)) throw new Autodesk.Revit.Exceptions.ArgumentException($"An item named {data.Name} already exists in the panel {Name}.");
            RibbonItem item;
            switch (data)
            {
                case PushButtonData push: item = new PushButton(push, this); break;
                case SplitButtonData split: item = new SplitButton(split, this); break;
                case PulldownButtonData pulldown: item = new PulldownButton(pulldown, this); break;
                default: throw new NotSupportedException(data.GetType().Name);
            }
            items.Add(item);
            m_RibbonPanel.Source.Items.Add(item.m_RibbonItem);
            return item;
        }

        public void AddSeparator() { }
        public IList<RibbonItem> GetItems() => items.ToList();
    }

    /// <summary>The stand-in's own: the tabs and panels that add-ins created; each also stands on AdWindows' ribbon.</summary>
    internal static class Ribbon
    {
        internal const string AddInsTab = "Add-Ins";
        /// <summary>Revit's own tab that is always there (add-ins move panels into it).</summary>
        internal const string ModifyTab = "Modify";
        internal static readonly List<string> Tabs = new List<string>();
        internal static readonly List<RibbonPanel> Panels = new List<RibbonPanel>();

        internal static void Clear()
        {
            Tabs.Clear(); Panels.Clear();
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Clear();
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = ModifyTab, Name = ModifyTab, Title = ModifyTab });
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = AddInsTab, Name = AddInsTab, Title = AddInsTab });
        }

        internal static void CreateTab(string tab)
        {
            if (Tabs.Contains(tab)) throw new Autodesk.Revit.Exceptions.ArgumentException($"The tab {tab} already exists.");
            Tabs.Add(tab);
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tab, Name = tab, Title = tab });
        }

        internal static RibbonPanel CreatePanel(string tab, string panel)
        {
            if (tab != AddInsTab && !Tabs.Contains(tab)) throw new Autodesk.Revit.Exceptions.ArgumentException($"The tab {tab} does not exist.");
            if (Panels.Any(p => p.TabName == tab && p.Name == panel)) throw new Autodesk.Revit.Exceptions.ArgumentException($"The panel {panel} already exists in the tab {tab}.");
            var result = new RibbonPanel(tab, panel);
            Panels.Add(result);
            Autodesk.Windows.ComponentManager.Ribbon.FindTab(tab)?.Panels.Add(result.m_RibbonPanel);
            return result;
        }

        /// <summary>The push button at "Tab/Panel/Button" (by name or text, also inside pulldown and split buttons),
        /// where the panel stands now on AdWindows' ribbon (a removed panel has no buttons to press).</summary>
        internal static PushButton Find(string path)
        {
            var parts = path.Split('/');
            if (parts.Length != 3) return null;
            bool Is(RibbonItem i) => i.Name == parts[2] || i.ItemText == parts[2];
            bool OnTab(RibbonPanel p) => p.m_RibbonPanel.Tab is Autodesk.Windows.RibbonTab t && (t.Id == parts[0] || t.Title == parts[0])
                && Autodesk.Windows.ComponentManager.Ribbon.Tabs.Contains(t);
            var items = Panels.Where(p => OnTab(p) && (p.Name == parts[1] || p.Title == parts[1])).SelectMany(p => p.items).ToList();
            return items.OfType<PushButton>().FirstOrDefault(Is)
                ?? items.OfType<PulldownButton>().SelectMany(p => p.items).FirstOrDefault(Is)
                ?? items.OfType<PulldownButton>().Where(Is).Select(p => p.items.FirstOrDefault()).FirstOrDefault();
        }
    }

    public partial class UIControlledApplication
    {
        public void CreateRibbonTab(string tabName) => Ribbon.CreateTab(tabName);
        public RibbonPanel CreateRibbonPanel(string panelName) => Ribbon.CreatePanel(Ribbon.AddInsTab, panelName);
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => Ribbon.CreatePanel(tabName, panelName);
    }

    public partial class UIApplication
    {
        public void CreateRibbonTab(string tabName) => Ribbon.CreateTab(tabName);
        public RibbonPanel CreateRibbonPanel(string panelName) => Ribbon.CreatePanel(Ribbon.AddInsTab, panelName);
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => Ribbon.CreatePanel(tabName, panelName);
    }
}
