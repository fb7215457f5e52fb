/*
 * Reorders panels on the ribbon tab whose Id is "zalrator". The command moves the first panel
 * whose source Id ends with that text to the front of the tab and leaves a property-change handler
 * on the tab. From the second change it sees, the handler moves the front panel to position 3 and
 * unsubscribes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.ComponentModel;
using System.Linq;
using System;

namespace zalrator.CircuitName.Revit.Commands.Test
{
    [Transaction(TransactionMode.Manual)]
    public class RibbonPanelsCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uiapp = commandData.Application;

            var tabId = "zalrator";
            var end = "zalrator";

            var tab = Autodesk.Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == tabId);
            if (tab is not null)
            {
                tab.PropertyChanged += Tab_PropertyChanged;
                // index is never changed inside the loop, so a matching panel is always moved to
                // position 0.
                var index = 0;
                foreach (var item in tab.Panels)
                {
                    if (index >= tab.Panels.Count)
                        index = tab.Panels.Count;

                    if (item.Source.Id.EndsWith(end))
                    {
                        var currentIndex = tab.Panels.IndexOf(item);
                        tab.Panels.Move(currentIndex, index);
                        // Stopping right after Move keeps the foreach from going on over a
                        // collection it has just reordered.
                        break;
                    }
                }
            }

            return Result.Succeeded;
        }
        /// <summary>
        /// Static, so one count is shared by every instance and every subscribed handler.
        /// </summary>
        public static int Count { get; set; }

        private void Tab_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            Console.WriteLine(e.PropertyName);
            Count++;

            // The first notification is only counted. From the second one on, the move runs and
            // the handler detaches itself.
            if(Count > 1)
            {
                if (sender is Autodesk.Windows.RibbonTab tab)
                {
                    tab.Panels.Move(0, 3);
                    Console.WriteLine("Unload");
                    ((Autodesk.Windows.RibbonTab)sender).PropertyChanged -= Tab_PropertyChanged;
                }
            }
        }
    }
}
