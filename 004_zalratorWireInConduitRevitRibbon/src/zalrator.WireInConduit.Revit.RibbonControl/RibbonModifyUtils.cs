using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using UIFramework;

namespace zalrator.WireInConduit.Revit.RibbonControl;

/// <summary>
/// Provides utility functions for modifying the ribbon's visibility and enable.
/// </summary>
public static class RibbonModifyUtils
{
    /// <summary>
    /// These two notifications trigger re-evaluation in addition to IsVisible and IsEnabled.
    /// </summary>
    private const string RepositionSlideoutPropertyName = "RepositionSlideout";
    private const string SlideOutMustCloseNowPropertyName = "SlideOutMustCloseNow";

    /// <summary>
    /// Shared by all registrations; add and remove are matched by window and handler.
    /// </summary>
    private static DependencyPropertyDescriptor TitleDependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(Window.TitleProperty, typeof(Window));

    /// <summary>
    /// Registers a visibility updater function to dynamically update the visibility state of a RibbonPanel based on given conditions.
    /// </summary>
    /// <param name="awRibbonPanel"></param>
    /// <param name="updateRibbonVisibility"></param>
    public static RibbonPanel RegisterVisibilityUpdater(this RibbonPanel awRibbonPanel, Func<RibbonPanel, bool> updateRibbonVisibility)
    {
        if (updateRibbonVisibility is null)
            throw new ArgumentNullException(nameof(updateRibbonVisibility));

        // This handler is never removed and lives as long as the panel.
        awRibbonPanel.PropertyChanged += (s, e) =>
        {
            var ribbon = s as RibbonPanel;

            if (IsRibbonPanelProperty(e.PropertyName))
            {
                ribbon.IsVisible = updateRibbonVisibility.Invoke(ribbon);
                if (!ribbon.IsVisible)
                {
                    // Hidden panels never stay floating.
                    ribbon.IsFloating = false;
                }
            }
        };

        try
        {
            MainWindow mainWindow = MainWindow.getMainWnd();
            // Declared before assignment so the lambda can pass itself to RemoveValueChanged.
            EventHandler titleChanged = null;
            titleChanged = (sender, e) =>
            {
                var window = sender as MainWindow;
                if (window is null)
                    return;

                try
                {
                    awRibbonPanel.IsVisible = updateRibbonVisibility.Invoke(awRibbonPanel);
                    if (!awRibbonPanel.IsVisible)
                    {
                        awRibbonPanel.IsFloating = false;
                    }

                    // Once the panel is no longer the one found in its tab under its source id,
                    // the throw sends control to the catch, which detaches the title handler. Any
                    // exception from the updater detaches it too.
                    if (awRibbonPanel.Tab?.FindPanel(awRibbonPanel.Source.Id) != awRibbonPanel)
                        throw new Exception($"RibbonPanel {awRibbonPanel.Source.Id} not found, remove the TitleChanged event.");
                }
                catch (Exception)
                {
                    TitleDependencyPropertyDescriptor.RemoveValueChanged(window, titleChanged);
                }
            };
            // A title change of the main window triggers re-evaluation. If the window can't be
            // obtained, only the PropertyChanged path remains.
            TitleDependencyPropertyDescriptor.AddValueChanged(mainWindow, titleChanged);
        }
        catch { }

        return awRibbonPanel;
    }

    /// <summary>
    /// Automatically toggles the visibility of the ribbon panel based on whether any of its ribbon buttons are enabled.
    /// </summary>
    /// <param name="awRibbonPanel"></param>
    public static RibbonPanel AutoVisibleWhenAnyRibbonAvailable(this RibbonPanel awRibbonPanel)
    {
        return awRibbonPanel.RegisterVisibilityUpdater(ribbon => ribbon.GetVisibleWhenRibbonButtonsEnable());
    }

    /// <summary>
    /// Determines whether the ribbon panel is visible and enabled based on the availability of its ribbon buttons.
    /// </summary>
    /// <param name="ribbonPanel"></param>
    private static bool GetVisibleWhenRibbonButtonsEnable(this RibbonPanel ribbonPanel)
    {
        // A disabled panel is hidden whatever its buttons report.
        return ribbonPanel.IsEnabled && IsRibbonButtonsEnable(ribbonPanel);
    }

    /// <summary>
    /// Determines if any ribbon buttons in the panel are visible and enabled.
    /// </summary>
    /// <param name="ribbonPanel"></param>
    private static bool IsRibbonButtonsEnable(RibbonPanel ribbonPanel)
    {
        bool result = false;
        // Only RibbonButton items count. With no visible, enabled button, including an empty
        // panel, the result is false and the panel is hidden.
        foreach (var ribbon in GetRibbonItems(ribbonPanel).OfType<RibbonButton>())
        {
            if (ribbon.IsVisible)
            {
                var enable = IsApplicationEnable(ribbon);
                result |= enable;
            }
        }
        return result;
    }

    /// <summary>
    /// Retrieves a list of all ribbon items within a given ribbon panel, including items within rows and lists.
    /// </summary>
    /// <param name="ribbonPanel"></param>
    private static IList<RibbonItem> GetRibbonItems(RibbonPanel ribbonPanel)
    {
        // Flattens one level: the panel's direct items, plus the children of row panels and list
        // buttons. Deeper nesting is not visited.
        List<RibbonItem> ribbonItems = new List<RibbonItem>();

        foreach (var ribbon in ribbonPanel.Source.Items)
        {
            ribbonItems.Add(ribbon);

            if (ribbon as RibbonRowPanel is RibbonRowPanel rowPanel)
                ribbonItems.AddRange(rowPanel.Items);

            if (ribbon as RibbonListButton is RibbonListButton listButton)
                ribbonItems.AddRange(listButton.Items);
        }

        return ribbonItems;
    }

    /// <summary>
    /// Determines if the application is enabled for a given ribbon item
    /// </summary>
    /// <param name="ribbonItem"></param>
    private static bool IsApplicationEnable(RibbonItem ribbonItem)
    {
        // While the application frame is disabled, no button counts as enabled.
        return ComponentManager.IsApplicationFrameEnabled && ControlHelper.IsEnabled(ribbonItem);
    }

    /// <summary>
    /// Checks if the given property name is related to a ribbon panel property
    /// </summary>
    /// <param name="propertyName"></param>
    internal static bool IsRibbonPanelProperty(string propertyName)
    {
        // Other property changes do not re-run the visibility updater.
        return propertyName == RibbonPanel.IsVisiblePropertyName
            || propertyName == RibbonPanel.IsEnabledPropertyName
            || propertyName == RepositionSlideoutPropertyName
            || propertyName == SlideOutMustCloseNowPropertyName;
    }
}
