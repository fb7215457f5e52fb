/*
 * Shows the document's cached wire collection in a list box and recolors the chosen routes in
 * Revit as the selection changes. Selection changes are batched: the first change starts a delayed
 * pass on the Revit thread, and that pass colors every route selected at that moment. Closing the
 * window starts a last pass that clears the colors.
 */
using zalrator.Revit.Async;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views.Utils;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    /// <summary>
    /// Command to show the routes in a list box and color the selected ones
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class RoutesCommandListBox : IExternalCommand
    {
        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elementSet"></param>
        /// <returns></returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var document = commandData.Application.ActiveUIDocument.Document;
            // With no cached wire data for this document there is nothing to list, so the command
            // ends with success and opens no window.
            if (!global::CircuitParameterHelpers.WireCache.Contains(document))
                return Result.Succeeded;
            var superWireCollection = global::CircuitParameterHelpers.WireCache.GetOrCreate(document).SuperWireCollection;

            var listSelections = new ListBoxView(superWireCollection, global::Resources.StringTable.Text89());
            Task? task = null;
            // Only one recolor pass is pending at a time; changes that arrive while task is set
            // start nothing new, because the pending pass will still pick them up.
            listSelections.Selections.CollectionChanged += delegate (object? s, NotifyCollectionChangedEventArgs e)
            {
                try
                {
                    if (task == null)
                        task = Task.Run(async () =>
                        {
                            await Task.Delay(50);
                            await RevitTask.Run((uiapp) =>
                            {
                                // Selections are read here, after the 50 ms wait, so every change
                                // made during the wait is included in this single pass.
                                var superWires = listSelections.Selections.OfType<SuperWire>();
                                var externalEventColor = new ExternalElementColorStatic(false, true);
                                externalEventColor.Clear();
                                foreach (var superWire in superWires)
                                {
                                    var color = superWire.GetColor();
                                    var elementIds = superWire.ElementIds;
                                    externalEventColor.Add(elementIds, color);
                                }
                                externalEventColor.Raise();
                            });
                            // Clearing the field lets the next selection change start a new pass.
                            task = null;
                        });
                }
                catch { }
            };
            listSelections.Show();
            listSelections.Closed += async delegate (object? s, EventArgs e)
            {
                // The call to ShowClearColor is queued through RevitTask after a 100 ms wait, not
                // run in the Closed handler itself.
                await Task.Delay(100);
                await RevitTask.Run((uiapp) =>
                {
                    new RoutesService().ShowClearColor();
                });
            };

            return Result.Succeeded;
        }
    }
}
