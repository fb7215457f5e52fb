/*
 * Creates circuits of one fixed system type from the selected elements and connects each new
 * circuit to a panel. Each static entry point passes its type to Create, which asks
 * FamilyElectricalSystemService for matching instances among the selected ids. If there are none,
 * it hands control to ChangePanelController. Otherwise one transaction creates either a single
 * circuit for all instances or, with Shift or Ctrl held, one circuit per instance shown with a
 * progress view, and CircuitService.ConnectPanel attaches each circuit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Revit.Extensions;
using zalrator.ElectricalUtils.Views;
using System.Linq;

namespace zalrator.ElectricalUtils.Services
{
    public class CreateCircuitController
    {

        public static void Data(UIApplication uiapp)
        {
            new CreateCircuitController()
                 .Create(uiapp, ElectricalSystemType.Data);
        }
        public static void Telephone(UIApplication uiapp)
        {
            new CreateCircuitController()
                .Create(uiapp, ElectricalSystemType.Telephone);
        }

        public static void Security(UIApplication uiapp)
        {
            new CreateCircuitController()
                .Create(uiapp, ElectricalSystemType.Security);
        }

        public static void FireAlarm(UIApplication uiapp)
        {
            new CreateCircuitController()
                .Create(uiapp, ElectricalSystemType.FireAlarm);
        }

        public static void NurseCall(UIApplication uiapp)
        {
            new CreateCircuitController()
                .Create(uiapp, ElectricalSystemType.NurseCall);
        }

        public static void Controls(UIApplication uiapp)
        {
            new CreateCircuitController()
                .Create(uiapp, ElectricalSystemType.Controls);
        }
        public static void Communication(UIApplication uiapp)
        {
            new CreateCircuitController()
                .Create(uiapp, ElectricalSystemType.Communication);
        }

        private void Create(UIApplication uiapp, ElectricalSystemType systemType)
        {
            var uidoc = uiapp.ActiveUIDocument;
            var doc = uidoc.Document;
            var av = uidoc.ActiveView;
            var familyElectricalSystemService = new FamilyElectricalSystemService();
            var circuitService = new CircuitService();
            var selectionService = new SelectionService();

            var ids = selectionService.GetElementIds(uidoc, false);
            var instances = familyElectricalSystemService.GetFamilyInstances(doc, ids, systemType, false, false);

            // When no instance qualifies, nothing is created here; ChangePanelController receives
            // the system type instead.
            if (instances.Any() == false)
            {
                new ChangePanelController(uiapp).ChangePanel(systemType);
                return;
            }

            using (var ts = new Transaction(doc))
            {
                var transactionName = $"Create Circuit - {systemType}";
                ts.Start(transactionName);

                if (KeyboardUtils.IsShiftOrCtrlDown())
                {
                    using (var view = new ProgressBarView(transactionName))
                    {
                        // Per-instance circuits are created in order of OriginUtils.GetLength,
                        // which sets the order in which they are made and connected.
                        var instances2 = instances.OrderBy(Extensions.OriginUtils.GetLength);
                        view.Run(instances2, instance =>
                        {
                            var electricalSystem = circuitService.CreateCircuit(doc, new[] { instance }, systemType);
                            circuitService.ConnectPanel(electricalSystem);
                        });
                    }
                }
                else
                {
                    // All instances go into one circuit, which is then connected to the first
                    // panel that ConnectPanel finds.
                    var electricalSystem = circuitService.CreateCircuit(doc, instances!, systemType);
                    circuitService.ConnectPanel(electricalSystem);
                }

                // A single commit covers every created circuit, so the whole command undoes as one
                // step.
                ts.Commit();
            }
        }
    }
}
