/*
 * Opens a modeless list of the document's SuperWires and colors the elements of whichever entries
 * are selected. Each selection change starts an update that waits briefly and then runs on Revit's
 * API context through RevitTask, so a burst of changes shares one recolor. After the window
 * closes, the colors are cleared.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.Async;
using zalrator.Revit.UI.ExternalEvents;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views.Utils;
using System.Linq;
using System.Threading.Tasks;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class RoutesCommandListBox : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var document = commandData.Application.ActiveUIDocument.Document;

            // If the document has no SuperWires, no window is shown, but the command still reports
            // success.
            if (document.CheckSuperWires() is false)
                return Result.Succeeded;

            var superWires = document.GetSuperWires();
            var superWireCollection = superWires.SuperWireCollection;

            var view = new ListBoxView(superWireCollection, "WireInConduit");

            Task task = null;

            async Task UpdateAsync()
            {
                await Task.Delay(50);

                void update(UIApplication uiapp)
                {
                    // Selections are read when update runs, not when the change fired, so changes
                    // made during the 50 ms wait are included.
                    var datas = view.Selections.OfType<SuperWire>();
                    var service = new ExternalElementColorStatic(false, true);
                    // A new service is created and cleared on each update, so only the currently
                    // selected SuperWires end up colored.
                    service.Clear();

                    foreach (var data in datas)
                    {
                        var color = data.GetColor();
                        var ids = data.ElementIds;
                        service.Add(ids, color);
                    }

                    service.Raise();
                }

                await RevitTask.Run(update);

                task = null;
            }

            view.Selections.CollectionChanged += (s, e) =>
            {
                try
                {
                    // While an update is pending, task is non-null and further changes start
                    // nothing. For example, three clicks within 50 ms give one recolor covering
                    // all three; resetting task to null afterwards re-arms this.
                    task = task ?? Task.Run(UpdateAsync);
                }
                catch
                {

                }
            };
            view.Show();

            view.Closed += async (object s, System.EventArgs e) =>
            {
                // After a 100 ms wait, ShowClearColor runs on Revit's API context.
                await Task.Delay(100);
                await RevitTask.Run(uiapp =>
                {
                    var routesService = new RoutesService();
                    routesService.ShowClearColor();
                });
            };

            return Result.Succeeded;
        }
    }
}
