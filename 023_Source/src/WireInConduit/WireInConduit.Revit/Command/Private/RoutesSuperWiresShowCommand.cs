/*
 * Lists the active document's cached super wires in a grid window and turns grid events into Revit
 * work. Each grid row is a Model wrapping one SuperWire, and the handlers read the SuperWire back
 * from the selected rows. Each handler runs its Revit work through RevitTask.Run and awaits it.
 * Key presses change the selected wires' electrical systems and refresh the cache. Double-click
 * colours the selected wires' elements, and closing the window calls ShowRedAndGreen with no
 * systems.
 */
using zalrator.Revit.Async;
using zalrator.Revit.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using System.Windows.Input;
using System.Windows.Interop;
using zalrator.WireInConduit.Revit.Services;
using System.Windows;
using zalrator.WireInConduit.Revit.Views.Utils;
using CircuitParameterHelpers;
using Application = Autodesk.Revit.UI.UIApplication;
using StringTable = global::Resources.StringTable;
using PropertyNames = global::App.ConnectorTools.PropertyNames;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class RoutesSuperWiresShowCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uiDoc = uiapp.ActiveUIDocument;
            var document = uiDoc.Document;
            var activeView = uiDoc.ActiveView;
            var selection = uiDoc.Selection;

            // Without a cache for this document there is nothing to list, so the command ends as
            // succeeded without opening any window.
            if (!WireCache.Contains(document))
            {
                return Result.Succeeded;
            }

            var superWires = WireCache.GetOrCreate(document);
            // Each super wire becomes one grid row, and the handlers below read the SuperWire back
            // from the selected Model rows.
            var models = superWires.SuperWireCollection
                .Select((superWire) => new Model(superWire));

            var dataGridView = new DataGridView(models, StringTable.FD());
            dataGridView.KeyPressItems += OnKeyPressItems;
            dataGridView.MouseDoubleClickItems += OnMouseDoubleClickItems;
            // The handlers are local functions, so they keep using document and the cache instance
            // superWires after Execute has returned.
            dataGridView.Closed += OnClosed;
            // Execute returns straight after Show, and all later work happens in the three
            // handlers.
            dataGridView.Show();

            return Result.Succeeded;

            async void OnMouseDoubleClickItems(IList arg)
            {
                // Inside this handler superWires is a new local holding only the selected rows'
                // wires, and it hides the outer cache variable.
                var superWires = arg.OfType<Model>().Select((model)=>model.GetSuperWire());
                await RevitTask.Run((uiApplication) =>
                {
                    // The colour set is cleared, then filled with each selected wire's elements
                    // and colour, and only then applied by Raise.
                    var elementColor = new ExternalElementColorStatic(false, true);
                    elementColor.Clear();
                    foreach (var superWire in superWires)
                    {
                        var color = superWire.GetColor();
                        var elements = superWire.ElementIds;
                        elementColor.Add(elements, color);
                    }
                    elementColor.Raise();
                });
            }

            async void OnKeyPressItems(Key key, IList arg3)
            {
                var list = arg3.OfType<Model>().Select((model)=>model.GetSuperWire());
                // Built once as an array, so every branch below passes the same electrical
                // systems.
                var electricalSystems = list.Select(e => e.ElectricalSystem).ToArray();

                // For the Add key, AddGreenSelection runs on the selected systems inside a
                // transaction. After that transaction is committed, each wire is refreshed in the
                // cache and logged when UpdateSuperWire returns true.
                if (key == Key.Add)
                {
                    await RevitTask.Run((uiApplication) =>
                    {
                        using (Transaction transaction = new Transaction(document))
                        {
                            transaction.Start(StringTable.Fc());
                            var service = new RoutesService();
                            service.AddGreenSelection(electricalSystems);
                            transaction.Commit();
                        }
                        foreach (var superWire in list)
                        {
                            if (superWires.UpdateSuperWire(superWire))
                            {
                                Console.WriteLine($"{StringTable.StringAt885()}{superWire}");
                            }
                        }
                    });
                }

                // The Subtract key follows the same steps as Add, but it calls AddRedSelection and
                // uses its own transaction name.
                if (key == Key.Subtract)
                {
                    await RevitTask.Run((uiApplication) =>
                    {
                        using (Transaction transaction = new Transaction(document))
                        {
                            transaction.Start(StringTable.FC());
                            var service = new RoutesService();
                            service.AddRedSelection(electricalSystems);
                            transaction.Commit();
                        }
                        foreach (var superWire in list)
                        {
                            if (superWires.UpdateSuperWire(superWire))
                            {
                                Console.WriteLine($"{StringTable.StringAt885()}{superWire}");
                            }
                        }
                    });
                }

                // For the Multiply key, no transaction is opened here before SetClear runs, and
                // the cache is then refreshed as for the other keys.
                if (key == Key.Multiply)
                {
                    await RevitTask.Run((uiApplication) =>
                    {
                        var routesController = new RoutesController();
                        routesController.SetClear(electricalSystems);
                        foreach (var superWire in list)
                        {
                            if (superWires.UpdateSuperWire(superWire))
                            {
                                Console.WriteLine($"{StringTable.StringAt885()}{superWire}");
                            }
                        }
                    });
                }

                // Only Space takes this branch, and every other key falls to the else. For
                // example, pressing Add runs AddGreenSelection, refreshes the cache, and then also
                // runs ShowRedAndGreen for the same systems.
                if (key == Key.Space)
                {
                    await RevitTask.Run((uiApplication) =>
                    {
                        var elementColor = new ExternalElementColorStatic(false, true);
                        elementColor.Clear();
                        foreach (var superWire in list)
                        {
                            var color = superWire.GetColor();
                            var elements = superWire.ElementIds;
                            elementColor.Add(elements, color);
                        }
                        elementColor.Raise();
                    });
                }
                else
                {
                    await RevitTask.Run((_) =>
                    {
                        new RoutesController().ShowRedAndGreen(electricalSystems);
                    });
                }
            }

            async void OnClosed(object? s, EventArgs e)
            {
                // When the window closes, ShowRedAndGreen is passed an empty array, so no
                // electrical systems are given to it.
                await RevitTask.Run((_) =>
                {
                    new RoutesController().ShowRedAndGreen(Array.Empty<Element>());
                });
            }
        }

        /// <summary>
        /// Grid row for one SuperWire. Name, and ToString through it, come from the wire's own
        /// ToString and are null when no wire is held.
        /// </summary>
        public class Model : INotifyPropertyChanged
        {
            private SuperWire superWire;

            public Model(SuperWire superWire)
            {
                SetSuperWire(superWire);
            }

            public string Name => GetSuperWire()?.ToString();

            internal SuperWire GetSuperWire()
            {
                return superWire;
            }

            internal void SetSuperWire(SuperWire value)
            {
                // Setting the wire it already holds raises nothing. Otherwise the field is updated
                // first and two property-change notifications follow.
                if (Equals(superWire, value))
                {
                    return;
                }
                superWire = value;
                OnPropertyChanged(PropertyNames.e);
                OnPropertyChanged(PropertyNames.f);
            }

            public override string ToString()
            {
                return Name;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
            {
                PropertyChanged?.Invoke(this, eventArgs);
            }
        }
    }
}
