using Autodesk.Windows;
using zalrator.Revit.UI;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.RibbonControl;

/// <summary>
/// Service responsible for adding the <see cref="RibbonPanel"/> to the <see cref="RibbonTab"/> when a specific tab is activated.
/// </summary>
public class RibbonControlTabCreatePanelService : RibbonControlTabChangedService
{
    private readonly RibbonPanel awRibbonPanel;

    /// <summary>
    /// Retrieves the RibbonPanel associated with the current view or context.
    /// </summary>
    protected RibbonPanel GetRibbonPanel() => awRibbonPanel;

    /// <summary>
    /// Initializes a new <see cref="RibbonControlTabCreatePanelService"/>, hiding and disabling the specified RibbonPanel.
    /// </summary>
    /// <param name="ribbonPanel"></param>
    public RibbonControlTabCreatePanelService(Autodesk.Revit.UI.RibbonPanel ribbonPanel) : base()
    {
        // The Revit API panel is hidden, disabled, docked and taken off its original tab. Its
        // Autodesk.Windows panel is kept and added to matching tabs when they become active.
        ribbonPanel.Visible = false;
        ribbonPanel.Enabled = false;

        ribbonPanel.GetRibbonPanel().IsFloating = false;
        ribbonPanel.GetRibbonTab().Remove(ribbonPanel.GetRibbonPanel());

        awRibbonPanel = ribbonPanel.GetRibbonPanel();
        // Initialize is virtual and runs inside this constructor, so overrides run before any
        // derived constructor body.
        Initialize();
    }

    /// <summary>
    /// Initializes a new <see cref="RibbonControlTabCreatePanelService"/> instance using the specified <see cref="RibbonPanel"/>.
    /// </summary>
    /// <param name="ribbonPanel"></param>
    public RibbonControlTabCreatePanelService(RibbonPanel ribbonPanel) : base()
    {
        awRibbonPanel = ribbonPanel;
        Initialize();
    }

    /// <summary>
    /// Sets the condition to identify ribbon tabs containing the specified ribbon item id.
    /// </summary>
    /// <param name="id"></param>
    public void SetIsRibbonTabHasRibbonItemId(string id)
    {
        // Each Set method replaces IsRibbonTab, so only the last call applies.
        this.IsRibbonTab = ribbonTab =>
        {
            var ribbon = ribbonTab.FindItem(id);
            return ribbon != null;
        };
    }

    /// <summary>
    /// Sets the condition to identify ribbon tabs containing the specified item id and optional additional condition.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="id"></param>
    /// <param name="func"></param>
    public void SetIsRibbonTabHasRibbonItemId<T>(string id, Func<T, bool> func = null) where T : RibbonItem
    {
        this.IsRibbonTab = ribbonTab =>
        {
            // An item with this id but of another type counts as no match.
            var ribbon = ribbonTab.FindItem(id) as T;
            if (ribbon != null)
            {
                if (func is null) return true;
                return func(ribbon);
            }
            return false;
        };
    }

    /// <summary>
    /// Sets the condition to identify ribbon tabs containing the specified RibbonPanel ID.
    /// </summary>
    /// <param name="id"></param>
    public void SetIsRibbonTabHasRibbonPanelId(string id)
    {
        this.IsRibbonTab = ribbonTab =>
        {
            var ribbon = ribbonTab.FindPanel(id);
            return ribbon != null;
        };
    }

    /// <summary>
    /// Sets the condition to identify ribbon tabs that include a RibbonPanel whose source ID starts with the specified ID.
    /// </summary>
    /// <param name="id"></param>
    public void SetIsRibbonTabStartWithRibbonPanelId(string id)
    {
        this.IsRibbonTab = ribbonTab =>
        {
            // Prefix match; for example, id "Circuit" matches panels whose source ids are
            // "Circuit" and "CircuitTools".
            return ribbonTab.Panels.Any(e => e.Source.Id.StartsWith(id));
        };
    }

    /// <summary>
    /// Determines if the <see cref="RibbonTab"/> should receive the <see cref="RibbonPanel"/>.
    /// </summary>
    public Func<RibbonTab, bool> IsRibbonTab { get; set; }

    /// <summary>
    /// Represents the action to be executed after adding a ribbon panel, used by the AddRibbonTab of the Ribbon Panel.
    /// </summary>
    public Action<RibbonTab> AddedRibbonPanel { get; set; }

    /// <summary>
    /// Initializes the service and sets up event handling for active ribbon tab changes.
    /// </summary>
    protected virtual void Initialize()
    {
        this.ActiveTabChanged += OnActiveTabChanged;
    }

    /// <summary>
    /// Event handler triggered when the active ribbon tab changes, coordinating the visibility and addition of ribbon panels.
    /// </summary>
    /// <param name="e"></param>
    private void OnActiveTabChanged(object sender, RibbonTabChangedEventArgs e)
    {
        // Without a predicate, no tab ever receives the panel.
        if (this.IsRibbonTab == null)
            return;

        var ribbonTab = e.GetRibbonTab();

        var isRibbonTab = this.IsRibbonTab(ribbonTab);

        if (isRibbonTab)
        {
            // Visible and enabled are set on every matching activation, even when the panel is
            // already in the tab.
            awRibbonPanel.IsVisible = true;
            awRibbonPanel.IsEnabled = true;
            // The panel is added to a tab once. AddedRibbonPanel runs only on that add, and
            // nothing here removes the panel when another tab activates.
            if (!ribbonTab.Panels.Contains(awRibbonPanel))
            {
                ribbonTab.Panels.Add(awRibbonPanel);
                AddedRibbonPanel?.Invoke(ribbonTab);
            }
        }
    }
}
