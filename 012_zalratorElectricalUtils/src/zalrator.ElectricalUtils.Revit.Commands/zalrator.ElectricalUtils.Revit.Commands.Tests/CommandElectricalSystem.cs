/*
 * Test commands for circuits. CommandElectricalSystem goes through eight electrical system types
 * inside one transaction and asks FamilyElectricalSystemService for selected family instances of
 * each type under two flag settings. When the first query finds none but the second finds some,
 * the user picks a panel, which is assigned to each instance's existing system. Otherwise
 * CircuitService creates circuits and connects them to a panel: one circuit per instance while
 * Shift or Ctrl is held, or one circuit for the whole group. CommandNotHasPower reads the static
 * id list that CommandHasPower fills in its availability check and selects those elements.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using zalrator.ElectricalUtils.Revit.Extensions;
using zalrator.ElectricalUtils.Services;
using zalrator.ElectricalUtils.Selections;
using System;
using System.Linq;

namespace zalrator.ElectricalUtils.Revit.Commands.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandElectricalSystem : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            Autodesk.Revit.DB.View view = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            // This lazy sequence is only used to return early when nothing is selected, before any
            // transaction is opened.
            var ids = selection.GetElementIds().Select(id => doc.GetElement(id));
            if (!ids.Any())
                return Result.Succeeded;

            var familyElectricalSystemService = new FamilyElectricalSystemService();
            var circuitService = new CircuitService();

            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start($"Create ElectricalSystem");

                // Each system type is handled on its own, but all of them share the single
                // transaction opened above.
                foreach (var systemType in new ElectricalSystemType[]
                {
                    ElectricalSystemType.Data,
                    ElectricalSystemType.PowerCircuit,
                    ElectricalSystemType.Telephone,
                    ElectricalSystemType.Security,
                    ElectricalSystemType.FireAlarm,
                    ElectricalSystemType.NurseCall,
                    ElectricalSystemType.Controls,
                    ElectricalSystemType.Communication,
                })
                {
                    // The first query has both flags false. An empty result sends this type to the
                    // panel-assignment branch below.
                    var familyInstances = familyElectricalSystemService.GetFamilyInstances(doc, selection.GetElementIds(), systemType, false, false);
                    if (familyInstances.Any() == false)
                    {
                        familyInstances = familyElectricalSystemService.GetFamilyInstances(doc, selection.GetElementIds(), systemType, false, true);
                        if (familyInstances.Any())
                        {
                            try
                            {
                                var panels = circuitService.GetPanels(doc);
                                // The pick is limited to panel ids from GetPanels. Pressing Esc
                                // makes PickObject throw, and the outer catch swallows that, so
                                // the loop moves on to the next type.
                                var reference = selection.PickObject(ObjectType.Element, new SelectionElementFilter(panels.Select(e => e.Id).ToList()), $"Select a panel ({systemType})");
                                var panelSelected = doc.GetElement(reference.ElementId) as FamilyInstance;
                                foreach (var familyInstance in familyInstances)
                                {
                                    if (familyElectricalSystemService.TryGetElectricalSystem(familyInstance, out var electricalSystem, systemType))
                                    {
                                        Console.WriteLine($"{familyInstance.Name} - [{electricalSystem.Id}]{electricalSystem.Name}");
                                        try
                                        {
                                            // A failing SelectPanel for one instance is ignored,
                                            // so the remaining instances still receive the panel.
                                            electricalSystem.SelectPanel(panelSelected);
                                        }
                                        catch { }
                                    }
                                }
                            }
                            catch { }
                        }
                        // Circuit creation is skipped for this type whether or not the second
                        // query found instances.
                        continue;
                    }

                    // With a modifier key held, each instance gets its own circuit, connected
                    // separately. Otherwise all instances share one circuit.
                    if (KeyboardUtils.IsShiftOrCtrlDown())
                    {
                        foreach (var familyInstance in familyInstances)
                        {
                            var circuit = circuitService.CreateCircuit(doc, new[] { familyInstance }, systemType);
                            circuitService.ConnectPanel(circuit);
                        }
                    }
                    else
                    {
                        var circuit = circuitService.CreateCircuit(doc, familyInstances, systemType);
                        circuitService.ConnectPanel(circuit);
                    }
                }

                // One commit covers the changes for every type. If an exception escapes before
                // this line, the transaction is disposed uncommitted and rolled back.
                transaction.Commit();
            }
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandNotHasPower : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// This result depends on CommandHasPower.IsCommandAvailable having run first and stored
        /// hasUnusedElectricalSystems. Until then the field is null and this returns false.
        /// </summary>
        public bool IsCommandAvailable(UIApplication uiapp, CategorySet selectedCategories)
        {
            if (uiapp.ActiveUIDocument == null)
                return false;

            if (uiapp.ActiveUIDocument.Document == null)
                return false;

            if (uiapp.ActiveUIDocument.Document.IsFamilyDocument)
                return false;

            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            Selection selection = uidoc.Selection;

            if (CommandHasPower.hasUnusedElectricalSystems is null)
                return false;

            // The stored value is a deferred LINQ query over the instances captured at that time,
            // so Any re-runs the unused-system test now.
            return CommandHasPower.hasUnusedElectricalSystems.Any();
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            Autodesk.Revit.DB.View view = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            // ToList enumerates that same deferred query again, so the selected ids reflect the
            // elements' current state.
            selection.SetElementIds(CommandHasPower.hasUnusedElectricalSystems.ToList());

            return Result.Succeeded;
        }
    }
}
