// Part of the stand-in for Autodesk Revit: finding ribbon items by id (an add-in's on AdWindows' ribbon, or one of
// Revit's own commands, which the stand-in's ribbon shows as one button each) and executing them: executing an item
// posts its command to the session's UIApplication.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using RibbonItem = Autodesk.Windows.RibbonItem;

namespace UIFramework
{
    public partial class RevitRibbonControl
    {
        static readonly Dictionary<string, RibbonItem> revitItems = new Dictionary<string, RibbonItem>();

        /// <summary>The item on the ribbon with the id, or the button of Revit's own command of that name; else null.</summary>
        public RibbonItem findRibbonItemById(string id)
        {
            var item = ComponentManager.Ribbon.Tabs.Select(t => t.FindItem(id)).FirstOrDefault(i => i != null);
            if (item != null) return item;
            if (RevitCommandId.LookupCommandId(id)?.Name != id || id.StartsWith("CustomCtrl_")) return null;
            if (!revitItems.TryGetValue(id, out item))
                revitItems[id] = item = new Autodesk.Windows.RibbonButton { Id = id, Name = id, Text = id };
            return item;
        }
    }

    public static partial class ControlHelper
    {
        public static bool IsEnabled(RibbonItem item) => item != null && item.IsEnabled && item.IsVisible;
    }

    /// <summary>Executes Revit's own ribbon items.</summary>
    public partial class DocumentItemHandler
    {
        public void Execute(object parameter) => Post(parameter as RibbonItem);

        internal static void Post(RibbonItem item)
        {
            var commandId = RevitCommandId.LookupCommandId(item?.Id);
            if (commandId != null) new Autodesk.Revit.UI.Events.RibbonItemEventArgs().Application.PostCommand(commandId);
        }
    }

    /// <summary>Executes the ribbon items of add-ins ("CustomCtrl_..." ids).</summary>
    public partial class CustomRibbonItemHandler
    {
        public bool CanExecute(object parameter) => ControlHelper.IsEnabled(parameter as RibbonItem);

        public void Execute(object parameter) => DocumentItemHandler.Post(parameter as RibbonItem);
    }
}
