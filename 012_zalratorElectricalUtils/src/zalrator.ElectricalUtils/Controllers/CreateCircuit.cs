/*
 * Entry points for creating electrical circuits and switch systems in the active document. Power
 * is the involved path. It captures the selection, selects the power elements found by
 * SelectFamilyElectricalSystemController and seeds voltage and poles from those devices. It then
 * runs the ribbon power command once for all of them or once per element, while a
 * RevitAutomationElectricalInterceptor fills the circuit dialog; with no power elements it changes
 * the power panel instead. Data, Telephone and the other system types call CreateCircuitController
 * directly through RevitTask. Switch runs the switch ribbon command on found switch elements or,
 * failing that, selects switch systems attached to selected fixtures and devices.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using zalrator.ElectricalUtils.Automation;
using zalrator.Revit.Async;
using zalrator.Revit.Async.Timeout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace zalrator.ElectricalUtils.Controllers
{
    public class CreateCircuit
    {
        public static Task Power()
        {
            // Holding Shift or Ctrl when the command starts switches to one circuit per element;
            // the key state is read on the ribbon dispatcher.
            var isShiftForEachCircuit = RevitDispatcher.Run(() => Revit.Extensions.KeyboardUtils.IsShiftOrCtrlDown());
            return Power(isShiftForEachCircuit);
        }

        /// <summary>
        /// With pressOk false the first dialog is filled but not confirmed; once a circuit is
        /// created pressOk becomes true, so later dialogs are confirmed automatically.
        /// </summary>
        public static Task Power(bool isShiftForEachCircuit, string Voltage = null, string Poles = null, bool pressOk = false)
        {
            return RevitDispatcher.RunAsync(async () =>
            {
                try
                {
                    // These ids are reapplied as the selection at the end of the successful path.
                    ICollection<ElementId> elementIdsSelected = await RevitTaskUtils.GetElementIdsByRectangle();

                    var powerElementIds = await RevitTask.Run(Services.SelectFamilyElectricalSystemController.GetPowerElementIds);
                    if (powerElementIds.Any())
                    {
                        // Selecting the power elements first lets SelectVoltagePolesFromDevice
                        // read them from the current selection.
                        await RevitTaskUtils.SetElementIds(powerElementIds);

                        // First, Try to select from the Device
                        await SelectVoltagePolesFromDevice();

                        // Voltage, Poles and pressOk are captured variables, so what one call
                        // writes is what the next call's interceptor receives.
                        async Task RunPowerCommand()
                        {
                            using (new RevitAutomationElectricalInterceptor(Voltage, Poles, pressOk))
                            {
                                var result = await RevitTaskTimeout.RunAsync(_ =>
                                {
                                    RevitAutomation.PowerCommand();
                                });

                                // A run that adds no circuit throws; the catch below then skips
                                // any remaining elements and also the selection restore.
                                if (result.GetAddedElementIds(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalCircuit)).Count == 0)
                                    throw new Exception("ElectricalCircuit is not created.");

                                await RevitTask.Run(uiapp =>
                                {
                                    var document = uiapp.ActiveUIDocument.Document;
                                    var electricalSystems = result
                                    .GetAddedElementIds()
                                    .Select(e => document.GetElement(e))
                                    .OfType<ElectricalSystem>();

                                    foreach (var electricalSystem in electricalSystems)
                                    {
                                        // With several added systems the last one wins; pressOk
                                        // turns true only when at least one system was added.
                                        Voltage = electricalSystem.get_Parameter(BuiltInParameter.RBS_ELEC_VOLTAGE)?.AsValueString();
                                        Poles = electricalSystem.get_Parameter(BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES)?.AsValueString();
                                        pressOk = true;
                                    }
                                });
                            }
                        }
                        // Fills only values that are still empty, so explicit arguments win:
                        // Voltage passed as "230" stays "230" whatever the device reports, while a
                        // null Voltage takes the device's value.
                        async Task SelectVoltagePolesFromDevice()
                        {
                            await RevitTask.Run(uiapp =>
                            {
                                var document = uiapp.ActiveUIDocument.Document;
                                var uidocument = uiapp.ActiveUIDocument;
                                var selection = uidocument.Selection.GetElementIds();

                                var FamilyElectricalSystemService = new Services.FamilyElectricalSystemService();

                                var exists = FamilyElectricalSystemService
                                .TryGetVoltageAndNumberOfPoles(document, selection, out var voltage, out var poles);

                                if (exists)
                                {
                                    if (!string.IsNullOrEmpty(voltage))
                                    {
                                        if (string.IsNullOrEmpty(Voltage))
                                            Voltage = voltage;
                                    }
                                    if (!string.IsNullOrEmpty(poles))
                                    {
                                        if (string.IsNullOrEmpty(Poles))
                                            Poles = poles;
                                    }
                                }
                            });
                        }

                        if (isShiftForEachCircuit)
                        {
                            while (powerElementIds.Any())
                            {
                                var powerElementId = powerElementIds.FirstOrDefault();
                                powerElementIds.Remove(powerElementId);

                                // Only the current element is selected, so each run of the power
                                // command covers just that element.
                                await RevitTaskUtils.SetElementIds(powerElementId);
                                await RunPowerCommand();
                            }
                        }
                        else
                        {
                            // A single command run with every power element still selected.
                            await RunPowerCommand();
                        }
                    }
                    else
                    {
                        await RevitTask.Run(uiapp =>
                        {
                            // With no power elements found, the panel change runs instead of
                            // circuit creation.
                            new Services.ChangePanelController(uiapp).ChangePowerPanel();
                        });
                    }

                    await RevitTaskUtils.SetElementIds(elementIdsSelected);
                }
                catch (Exception ex)
                {
                    // Exceptions are shown, not rethrown, so the returned Task completes normally.
                    Revit.Debug.DebugUtilities.ShowDevelopment(ex);
                }
            });
        }

        /// <summary>
        /// These system types skip UI automation and run the matching CreateCircuitController
        /// method through RevitTask.
        /// </summary>
        public static Task Data()
            => RevitTask.Run(Services.CreateCircuitController.Data);
        public static Task Telephone()
            => RevitTask.Run(Services.CreateCircuitController.Telephone);
        public static Task Security()
            => RevitTask.Run(Services.CreateCircuitController.Security);
        public static Task FireAlarm()
            => RevitTask.Run(Services.CreateCircuitController.FireAlarm);
        public static Task NurseCall()
            => RevitTask.Run(Services.CreateCircuitController.NurseCall);
        public static Task Controls()
            => RevitTask.Run(Services.CreateCircuitController.Controls);
        public static Task Communication()
            => RevitTask.Run(Services.CreateCircuitController.Communication);

        public static Task Switch()
        {
            return RevitDispatcher.RunAsync(async () =>
            {
                // Store the selection
                await RevitTaskUtils.GetElementIdsByRectangle();

                // When switch elements are found they are selected and the switch ribbon command
                // runs; otherwise existing switch systems are looked up from the selected family
                // instances.
                var switchSystemIds = await RevitTask.Run(Services.SelectFamilyElectricalSystemController.SwitchOnlyGet);
                if (switchSystemIds.Any())
                {
                    await RevitTaskUtils.SetElementIds(switchSystemIds);
                    await RevitTask.Run(Automation.RevitAutomation.SwitchCommand);
                }
                else
                {
                    await RevitTask.Run(SelectSwithSystemInFamilys);
                }
            });
        }

        /// <summary>
        /// Checks each selected family instance both as a lighting fixture and as a lighting
        /// device, and collects every switch system found. A system shared by several instances is
        /// added once per instance. The selection changes only when at least one system was found.
        /// </summary>
        private static void SelectSwithSystemInFamilys(UIApplication uiapp)
        {
            var FamilyElectricalSystemService = new Services.FamilyElectricalSystemService();

            var uidocument = uiapp.ActiveUIDocument;
            var document = uidocument.Document;
            var selection = uidocument.Selection;

            var familyInstances = selection
                .GetElementIds()
                .Select(eid => document.GetElement(eid))
                .OfType<FamilyInstance>();

            var syatemIds = new List<ElementId>();
            foreach (var familyInstance in familyInstances)
            {
                var isSwitchSystem = FamilyElectricalSystemService
                .TryGetSwitchSystemInLightingFixtures(familyInstance, out var mEPSystem);
                if (isSwitchSystem && mEPSystem != null)
                    syatemIds.Add(mEPSystem.Id);

                isSwitchSystem = FamilyElectricalSystemService
                .TryGetSwitchSystemInLightingDevices(familyInstance, out var mEPSystem2);
                if (isSwitchSystem && mEPSystem2 != null)
                    syatemIds.Add(mEPSystem2.Id);
            }

            if (syatemIds.Any())
            {
                selection.SetElementIds(syatemIds);
                return;
            }
        }
    }
}
