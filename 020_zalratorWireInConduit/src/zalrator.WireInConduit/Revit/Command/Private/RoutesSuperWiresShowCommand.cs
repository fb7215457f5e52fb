/*
 * Revit command that lists the document's super wires in a non-modal grid and turns grid events
 * into Revit actions run through RevitTask.Run. Key presses add green or red routes, clear them,
 * or color the wires, and then refresh the wire data. Double-clicking colors the selected wires,
 * and closing the grid calls ShowRedAndGreen with no arguments. If CheckSuperWires is false, the
 * command returns without showing anything.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PropertyChanged;
using zalrator.Revit.Async;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    /// <summary>
    /// Manual mode: the handlers open their own transactions where they write.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class RoutesSuperWiresShowCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            View view = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            if (!SuperStatic.CheckSuperWires(doc)) return Result.Succeeded;

            SuperWires superWires = SuperStatic.GetSuperWires(doc);

            // Each super wire is wrapped in a Model so the grid can show its Name.
            var dataGridView = new DataGridView(superWires.SuperWireCollection.Select(e => new Model(e)), "SuperWires");
            dataGridView.KeyPressItems += async (key, models) =>
            {
                // wires is a deferred query over the selected models and is enumerated again
                // inside each lambda. electricalSystems, by contrast, is fixed with ToArray when
                // the handler runs.
                var wires = models.OfType<Model>().Select(e => e.SuperWire);

                var electricalSystems = wires.Select(e => e.ElectricalSystem).ToArray();

                // These three checks are separate ifs, not else-ifs. After Add, Subtract or
                // Multiply finishes, the Space check below still runs, and its else branch calls
                // ShowRedAndGreen. For example, pressing Add marks the routes green, updates each
                // wire, then redraws red and green for the same systems.
                if (key == Key.Add)
                    await RevitTask.Run((uiapp) =>
                    {
                        using (var transaction = new Transaction(doc))
                        {
                            // The green change is committed before UpdateSuperWire runs, so the
                            // updates see the new routes.
                            transaction.Start("Green");
                            var routesService = new RoutesService();
                            routesService.AddGreenSelection(electricalSystems);
                            transaction.Commit();
                        }
                        foreach (var wire in wires)
                        {
                            // UpdateSuperWire reports whether anything changed, and only changed
                            // wires are logged.
                            var updated = superWires.UpdateSuperWire(wire);
                            if (updated)
                                Console.WriteLine($"Update: {wire}");
                        }
                    });
                if (key == Key.Subtract)
                    await RevitTask.Run((uiapp) =>
                    {
                        using (var transaction = new Transaction(doc))
                        {
                            transaction.Start("Red");
                            var routesService = new RoutesService();
                            routesService.AddRedSelection(electricalSystems);
                            transaction.Commit();
                        }
                        foreach (var wire in wires)
                        {
                            var updated = superWires.UpdateSuperWire(wire);
                            if (updated)
                                Console.WriteLine($"Update: {wire}");
                        }
                    });
                if (key == Key.Multiply)
                    await RevitTask.Run((uiapp) =>
                    {
                        // Unlike Add and Subtract, no transaction is opened here around SetClear.
                        var routesService = new RoutesController();
                        routesService.SetClear(electricalSystems);

                        foreach (var wire in wires)
                        {
                            var updated = superWires.UpdateSuperWire(wire);
                            if (updated)
                                Console.WriteLine($"Update: {wire}");
                        }
                    });

                if (key == Key.Space)
                {
                    await RevitTask.Run((uiapp) =>
                    {
                        // Clears earlier colors, queues each wire's element ids with that wire's
                        // color, then raises a single event for all of them.
                        var externalEvent = new ExternalElementColorStatic(electricalSystems: true);
                        externalEvent.Clear();

                        foreach (var wire in wires)
                        {
                            var color = wire.GetColor();
                            var elementIds = wire.ElementIds;
                            externalEvent.Add(elementIds, color);
                        }
                        externalEvent.Raise();
                    });
                }
                else
                {
                    await RevitTask.Run((uiapp) =>
                    {
                        var routesService = new RoutesController();
                        routesService.ShowRedAndGreen(electricalSystems);
                    });
                }
            };
            // Runs the same coloring as the Space key, without redrawing routes.
            dataGridView.MouseDoubleClickItems += async (models) =>
            {
                var wires = models.OfType<Model>().Select(e => e.SuperWire);

                await RevitTask.Run((uiapp) =>
                {
                    var externalEvent = new ExternalElementColorStatic(electricalSystems: true);
                    externalEvent.Clear();

                    foreach (var wire in wires)
                    {
                        var color = wire.GetColor();
                        var elementIds = wire.ElementIds;
                        externalEvent.Add(elementIds, color);
                    }
                    externalEvent.Raise();
                });
            };
            dataGridView.Closed += async (s, e) =>
            {
                await RevitTask.Run((uiapp) =>
                {
                    var routesService = new RoutesController();
                    routesService.ShowRedAndGreen();
                });
            };
            // Show does not block, so Execute returns Succeeded right away while the handlers keep
            // working until the grid closes.
            dataGridView.Show();

            return Result.Succeeded;
        }

        public class Model : INotifyPropertyChanged
        {
            public Model(SuperWire superWire)
            {
                this.SuperWire = superWire;
            }

            public string Name => SuperWire?.ToString();

            /// <summary>
            /// Internal, so the grid shows only Name while the handlers still reach the wire.
            /// </summary>
            internal SuperWire SuperWire { get; set; }

            public override string ToString()
            {
                return Name;
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
