// Part of the stand-in for Autodesk Revit: the ribbon's active tab is a dependency property of the ribbon control
// (its changes reach DependencyPropertyDescriptor listeners where WPF runs; Mono's WindowsBase lacks the descriptor).
// ComponentManager.Ribbon is Revit's ribbon control (UIFramework's RevitRibbonControl) when UIFramework is there.
// Items executed on the ribbon are announced by ComponentManager.ItemExecuted; a combo (e.g. Revit's circuit
// selector) tells of a change of its current item.
using System;
using System.Windows;

namespace Autodesk.Windows
{
    public partial class RibbonControl : DependencyObject
    {
        static readonly object activeTabProperty = DependencyProperty.Register(nameof(ActiveTab), typeof(RibbonTab), typeof(RibbonControl));
        public static DependencyProperty ActiveTabProperty => (DependencyProperty)activeTabProperty;

        internal static RibbonControl Create()
        {
            var revit = Type.GetType("UIFramework.RevitRibbonControl, UIFramework", false)?.GetProperty("RibbonControl")?.GetValue(null) as RibbonControl;
            return revit ?? new RibbonControl();
        }
    }

    public static partial class ComponentManager
    {
        public static event EventHandler<Internal.Windows.RibbonItemExecutedEventArgs> ItemExecuted;

        /// <summary>The stand-in's application frame is always enabled.</summary>
        public static bool IsApplicationFrameEnabled => true;

        internal static void RaiseItemExecuted(RibbonItem item) => ItemExecuted?.Invoke(Ribbon, new Internal.Windows.RibbonItemExecutedEventArgs(item));
    }

    public partial class RibbonPropertyChangedEventArgs : EventArgs
    {
        public RibbonPropertyChangedEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public partial class RibbonCombo : RibbonListButton
    {
        object current;

        public object Current
        {
            get => current;
            set
            {
                var old = current;
                if (Equals(old, value)) return;
                current = value;
                CurrentChanged?.Invoke(this, new RibbonPropertyChangedEventArgs(old, value));
            }
        }

        public event EventHandler<RibbonPropertyChangedEventArgs> CurrentChanged;
    }
}

namespace Autodesk.Internal.Windows
{
    public partial class RibbonItemExecutedEventArgs : EventArgs
    {
        public RibbonItemExecutedEventArgs(Autodesk.Windows.RibbonItem item) { Item = item; }
        public Autodesk.Windows.RibbonItem Item { get; }
    }
}

namespace Autodesk.Windows
{
    public partial class RibbonPanel : System.ComponentModel.INotifyPropertyChanged
    {
        public const string IsVisiblePropertyName = nameof(IsVisible);
        public const string IsEnabledPropertyName = nameof(IsEnabled);

        /// <summary>Raised by Revit's ribbon window as it changes the panel; the stand-in has no window.</summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>The item of the id in the panel, also inside its rows and lists when searchWithinPanels.</summary>
        public RibbonItem FindItem(string id, bool searchWithinPanels) =>
            searchWithinPanels ? FindItem(id) : System.Linq.Enumerable.FirstOrDefault(Source?.Items ?? new RibbonItemCollection(), i => i.Id == id);
    }
}
