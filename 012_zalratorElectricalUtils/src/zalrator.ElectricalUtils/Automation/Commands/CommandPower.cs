/*
 * Creates a power circuit for each element returned by
 * SelectFamilyElectricalSystemController.Power, one element at a time, and then restores the
 * selection captured at the start. The work is queued on the ribbon dispatcher with RunAsync, so
 * Execute returns Succeeded before any circuit exists. Each pass selects one element and runs the
 * ribbon power command under RevitTaskTimeout inside a RevitAutomationElectricalInterceptor. It
 * then copies voltage and poles from the added ElectricalSystem into locals, and the next pass
 * hands those locals to a new interceptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Events;
using zalrator.Revit.Async.Timeout;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TextBox = System.Windows.Controls.TextBox;
using RadioButton = System.Windows.Controls.RadioButton;
using Button = System.Windows.Controls.Button;
using zalrator.Revit.Async;
using zalrator.Revit.Async.Timeout.Events;
using zalrator.ElectricalUtils.Services;

namespace zalrator.ElectricalUtils.Automation.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandPower : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uiapp = commandData.Application;
            var uidocument = uiapp.ActiveUIDocument;
            var document = uidocument.Document;
            var activeview = uidocument.ActiveView;
            var selection = uidocument.Selection.GetElementIds().Select(id => document.GetElement(id));

            RevitDispatcher.RunAsync(async () =>
            {
                // Both start null, so the interceptor for the first element leaves the dialog
                // alone; later elements get the values read from the previous circuit.
                string Voltage = null;
                string Poles = null;
               
                var elementIdsSelected = await RevitTaskUtils.GetElementIds();

                var elementIds = await RevitTask.Run(SelectFamilyElectricalSystemController.Power);
                while (elementIds.Any())
                {
                    // Takes the first remaining id and removes it, so the loop ends once every id
                    // has been handled or an exception breaks out.
                    var id = elementIds.FirstOrDefault();
                    elementIds.Remove(id);

                    await RevitTaskUtils.SetElementIds(id);
                    try
                    {
                        using (new RevitAutomationElectricalInterceptor(Voltage, Poles))
                        {
                            var changed = await RevitTaskTimeout.RunAsync(_ =>
                            {
                                RevitAutomation.PowerCommand();
                            });

                            await RevitTask.Run(uiapp =>
                            {
                                var document = uiapp.ActiveUIDocument.Document;
                                var electricalSystems = changed.GetAddedElementIds()
                                .Select(e => document.GetElement(e))
                                .OfType<ElectricalSystem>();
                                // If several systems were added, the values of the last one are
                                // kept.
                                foreach (var electricalSystem in electricalSystems)
                                {
                                    Voltage = electricalSystem.get_Parameter(BuiltInParameter.RBS_ELEC_VOLTAGE)?.AsValueString();
                                    Poles = electricalSystem.get_Parameter(BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES)?.AsValueString();
                                }
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // break abandons the remaining elements but still falls through to
                        // restoring the original selection.
                        Console.WriteLine(ex);
                        break;
                    }
                }

                await RevitTaskUtils.SetElementIds(elementIdsSelected);

            });

            return Result.Succeeded;
        }
    }
}
