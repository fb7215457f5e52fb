using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using zalrator.ElectricalUtils.Selections;
using System.Linq;

namespace zalrator.ElectricalUtils.Services
{
    /// <summary>
    /// Moves the circuits of the selected instances to a panel the user picks.
    /// </summary>
    public class ChangePanelController
    {
        private readonly UIApplication uiapp;

        public ChangePanelController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
        }

        public void ChangePowerPanel()
        {
            ChangePanel(ElectricalSystemType.PowerCircuit);
        }

        public void ChangePanel(ElectricalSystemType systemType)
        {
            var uidoc = uiapp.ActiveUIDocument;
            var doc = uidoc.Document;
            var selection = uidoc.Selection;
            var familyElectricalSystemService = new FamilyElectricalSystemService();
            var circuitService = new CircuitService();

            var ids = selection.GetElementIds();
            var electricalSystems = familyElectricalSystemService.GetFamilyInstances(doc, ids, systemType, false, true)
                .Select(instance => familyElectricalSystemService.TryGetElectricalSystem(instance, out var electricalSystem, systemType) ? electricalSystem : null)
                .OfType<ElectricalSystem>()
                .DistinctBy(e => e.Id)
                .ToList();
            if (electricalSystems.Any() == false)
                return;

            var panels = circuitService.GetPanels(doc, systemType);
            Reference reference;
            try
            {
                reference = selection.PickObject(ObjectType.Element, new SelectionElementFilter(panels.Select(e => e.Id).ToList()), $"Select a panel ({systemType})");
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return;
            }
            var panel = doc.GetElement(reference.ElementId) as FamilyInstance;

            using (var ts = new Transaction(doc))
            {
                ts.Start($"Change Panel - {systemType}");
                foreach (var electricalSystem in electricalSystems)
                {
                    try
                    {
                        electricalSystem.SelectPanel(panel);
                    }
                    catch { }
                }
                ts.Commit();
            }
        }
    }
}
