// Part of the stand-in for Autodesk Revit: AdWindows' ribbon (tabs, panels and items) and application menu; Revit's ribbon calls fill it.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public static partial class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = RibbonControl.Create();
        public static ApplicationMenu ApplicationMenu { get; } = new ApplicationMenu();
    }

    /// <summary>Revit's application menu (the "R" menu) with its Options button.</summary>
    public partial class ApplicationMenu
    {
        public RibbonButton OptionsButton { get; } = new RibbonButton();
    }

    public partial class RibbonControl
    {
        object contextMenuOpening;
        /// <summary>Raised by the ribbon's window when a context menu opens over it; the stand-in has no window.</summary>
        public event System.Windows.Controls.ContextMenuEventHandler ContextMenuOpening
        {
            add => contextMenuOpening = System.Delegate.Combine((System.Delegate)contextMenuOpening, value);
            remove => contextMenuOpening = System.Delegate.Remove((System.Delegate)contextMenuOpening, value);
        }
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
        public RibbonTab ActiveTab { get => (RibbonTab)GetValue(ActiveTabProperty); set => SetValue(ActiveTabProperty, value); }
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
    }

    public partial class RibbonTab
    {
        public RibbonTab()
        {
            Panels.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Move) return;
                foreach (RibbonPanel panel in e.OldItems ?? new RibbonPanel[0]) if (panel.Tab == this) panel.Tab = null;
                foreach (RibbonPanel panel in e.NewItems ?? new RibbonPanel[0]) panel.Tab = this;
            };
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;
        /// <summary>Whether the tab is the ribbon's active tab.</summary>
        public bool IsActive => ComponentManager.Ribbon.ActiveTab == this;
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
        public RibbonPanel FindPanel(string id) => Panels.FirstOrDefault(p => p.Source?.Id == id);
        public RibbonItem FindItem(string id) => Panels.Select(p => p.FindItem(id)).FirstOrDefault(i => i != null);
    }

    public partial class RibbonPanel
    {
        object customPanelTitleBarBackground;
        public RibbonPanelSource Source { get; set; }
        public RibbonTab Tab { get; internal set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsFloating { get; set; }
        public Brush CustomPanelTitleBarBackground { get => (Brush)customPanelTitleBarBackground; set => customPanelTitleBarBackground = value; }
        public RibbonItem FindItem(string id) => Source?.Items.Select(i => i.Find(id)).FirstOrDefault(i => i != null);
    }

    public partial class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public partial class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
    }

    public partial class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public object ToolTip { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool ShowText { get; set; } = true;
        public bool AllowInToolBar { get; set; } = true;

        internal virtual RibbonItem Find(string id) => Id == id ? this : null;
    }

    public partial class RibbonButton : RibbonItem
    {
    }

    public partial class RibbonListButton : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        internal override RibbonItem Find(string id) => base.Find(id) ?? Items.Select(i => i.Find(id)).FirstOrDefault(i => i != null);
    }

    public partial class RibbonSplitButton : RibbonListButton
    {
    }

    /// <summary>A row of items standing as one item of a panel.</summary>
    public partial class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        internal override RibbonItem Find(string id) => base.Find(id) ?? Items.Select(i => i.Find(id)).FirstOrDefault(i => i != null);
    }
}
