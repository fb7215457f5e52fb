using Autodesk.Windows;
using System;
using System.ComponentModel;
using UIFramework;

namespace zalrator.WireInConduit.Revit.RibbonControl;

/// <summary>
/// Provides a service to monitor when tabs are changed
/// </summary>
public class RibbonControlTabChangedService : IDisposable
{
    private DependencyPropertyDescriptor ActiveTabDescriptor
    {
        get
        {
            // Add and remove are matched by control and handler, so looking up the descriptor on
            // each access still lets Dispose detach the handler added in the constructor.
            return DependencyPropertyDescriptor.FromProperty(Autodesk.Windows.RibbonControl.ActiveTabProperty, typeof(RevitRibbonControl));
        }
    }

    /// <summary>
    /// Represents an event that is triggered when the active ribbon tab changes within the application's interface.
    /// </summary>
    public event EventHandler<RibbonTabChangedEventArgs> ActiveTabChanged;

    /// <summary>
    /// Creates a new <see cref="RibbonControlTabChangedService"/> instance and establishes event handling for active ribbon tab changes.
    /// </summary>
    public RibbonControlTabChangedService()
    {
        // AddValueChanged keeps a strong reference to the handler, so this instance stays alive
        // until Dispose.
        ActiveTabDescriptor.AddValueChanged(RevitRibbonControl.RibbonControl, OnActiveTabChanged);
    }

    /// <summary>
    /// Triggers the event that notifies when the active tab changes within the ribbon control.
    /// </summary>
    /// <param name="ribbonControl"></param>
    internal void InvokeActiveTab(Autodesk.Windows.RibbonControl ribbonControl = null)
    {
        // Subscriber exceptions are swallowed; handlers after the one that throws are not called
        // for this change.
        try
        {
            // With no control given, the Revit ribbon is used, so calling InvokeActiveTab()
            // replays the current active tab.
            if (ribbonControl == null)
                ribbonControl = RevitRibbonControl.RibbonControl;

            // ActiveTab may be null, and the args then carry a null tab.
            ActiveTabChanged?.Invoke(ribbonControl, new RibbonTabChangedEventArgs(ribbonControl?.ActiveTab));

        }
        catch (Exception) { }
    }

    private void OnActiveTabChanged(object sender, EventArgs e)
    {
        InvokeActiveTab(sender as Autodesk.Windows.RibbonControl);
    }

    /// <summary>
    /// Releases resources used by the instance, specifically removing value-changed listeners for ribbon tab changes.
    /// </summary>
    public virtual void Dispose()
    {
        ActiveTabDescriptor.RemoveValueChanged(RevitRibbonControl.RibbonControl, OnActiveTabChanged);
    }

    /// <summary>
    /// Provides data about when a ribbon tab is changed within the application's user interface.
    /// </summary>
    public class RibbonTabChangedEventArgs : EventArgs
    {
        private readonly RibbonTab ribbon;

        /// <summary>
        /// Creates a new <see cref="RibbonTabChangedEventArgs"/> instance.
        /// </summary>
        /// <param name="ribbon"></param>
        public RibbonTabChangedEventArgs(RibbonTab ribbon)
        {
            this.ribbon = ribbon;
        }

        /// <summary>
        /// Retrieves the <see cref="RibbonTab"/> associated with this event instance.
        /// </summary>
        /// <returns>The <see cref="RibbonTab"/> instance associated with this event.</returns>
        public RibbonTab GetRibbonTab() => ribbon;
    }
}
