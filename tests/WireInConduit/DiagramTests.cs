using System.Linq;
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit.Command;
using zalrator.WireInConduit.Revit.Core.ViewFinder;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class DiagramTests
    {
        /// <summary>Panel 5 feeds circuits 10, 11 and 12; the diagram families Dash, Point and Out (annotations); a drafting view type.</summary>
        const string Panel = @"{ ""title"": ""panel"", ""elements"": [
  { ""id"": 1, ""class"": ""Family"", ""name"": ""Panel"" },
  { ""id"": 2, ""class"": ""FamilySymbol"", ""name"": ""100A"", ""family"": 1, ""category"": ""OST_ElectricalEquipment"" },
  { ""id"": 4, ""class"": ""WireType"", ""name"": ""THHN"" },
  { ""id"": 5, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""type"": 2 },
  { ""id"": 6, ""class"": ""ViewFamilyType"", ""name"": ""Drafting View"", ""viewFamily"": ""Drafting"" },
  { ""id"": 10, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""wireType"": 4, ""baseEquipment"": 5,
    ""parameters"": { ""RBS_ELEC_CIRCUIT_START_SLOT"": 1, ""RBS_ELEC_APPARENT_LOAD"": 1000.0 } },
  { ""id"": 11, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""wireType"": 4, ""baseEquipment"": 5,
    ""parameters"": { ""RBS_ELEC_CIRCUIT_START_SLOT"": 2, ""RBS_ELEC_APPARENT_LOAD"": 2000.0 } },
  { ""id"": 12, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""wireType"": 4, ""baseEquipment"": 5,
    ""parameters"": { ""RBS_ELEC_CIRCUIT_START_SLOT"": 3, ""RBS_ELEC_APPARENT_LOAD"": 3000.0 } },
  { ""id"": 30, ""class"": ""Family"", ""name"": ""WireInConduit Diagram Dash"" },
  { ""id"": 31, ""class"": ""FamilySymbol"", ""name"": ""Dash"", ""family"": 30, ""category"": ""OST_GenericAnnotation"", ""box"": { ""min"": [0, 0, 0], ""max"": [0.06, 0.01, 0.01] } },
  { ""id"": 32, ""class"": ""Family"", ""name"": ""WireInConduit Diagram Point"" },
  { ""id"": 33, ""class"": ""FamilySymbol"", ""name"": ""Point"", ""family"": 32, ""category"": ""OST_GenericAnnotation"", ""box"": { ""min"": [0, 0, 0], ""max"": [0.01, 0.01, 0.01] } },
  { ""id"": 34, ""class"": ""Family"", ""name"": ""WireInConduit Diagram Out"" },
  { ""id"": 35, ""class"": ""FamilySymbol"", ""name"": ""Out"", ""family"": 34, ""category"": ""OST_GenericAnnotation"", ""box"": { ""min"": [0, 0, 0], ""max"": [0.06, 0.01, 0.01] } },
  { ""id"": 36, ""class"": ""Family"", ""name"": ""WireInConduit Diagram Spare"" },
  { ""id"": 37, ""class"": ""FamilySymbol"", ""name"": ""Spare"", ""family"": 36, ""category"": ""OST_GenericAnnotation"", ""box"": { ""min"": [0, 0, 0], ""max"": [0.06, 0.01, 0.01] } },
  { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"" } ] }";

        static int Outs(Document document, View view, string code = "Out") => new FilteredElementCollector(document, view.Id).OfClass(typeof(FamilyInstance))
            .Cast<FamilyInstance>().Count(i => i.Symbol.FamilyName == "WireInConduit Diagram " + code);

        [Fact]
        public void TheDiagramOfAPanelHasOneBranchPerCircuitInADraftingView()
        {
            using (var run = new HostRun())
            {
                run.Model(Panel);
                var document = run.Host.ActiveDocument;
                var updater = new CircuitParameterUpdater(run.Host.UIApplication);

                updater.UpdateElectricalSystems(document, true);
                updater.UpdateEquipmentCircuits(document, new[] { new ElementId(5) }.ToList());

                var view = run.Host.UIApplication.ActiveUIDocument.ActiveView;
                Assert.IsType<ViewDrafting>(view);
                Assert.Equal("QD1", view.Name);
                Assert.Equal(3, Outs(document, view));
                Assert.NotEmpty(new FilteredElementCollector(document, view.Id).OfClass(typeof(CurveElement)).ToElements());
                Assert.Single(new FilteredElementCollector(document).OfClass(typeof(ViewSchedule)).ToElements());
            }
        }

        [Fact]
        public void UpdatingTheActiveDiagramViewRedrawsItsPanelInTheSameView()
        {
            using (var run = new HostRun())
            {
                run.Model(Panel);
                var document = run.Host.ActiveDocument;
                var updater = new CircuitParameterUpdater(run.Host.UIApplication);
                updater.UpdateEquipmentCircuits(document, new[] { new ElementId(5) }.ToList());
                var view = run.Host.UIApplication.ActiveUIDocument.ActiveView;
                Assert.True(new CommandDiagramPanelUpdateView().IsCommandAvailable(run.Host.UIApplication, new CategorySet()));
                using (var transaction = new Transaction(document, "delete"))
                {
                    transaction.Start();
                    document.Delete(new ElementId(12));
                    transaction.Commit();
                }

                updater.UpdateEquipmentCircuits(document, new[] { new ViewFinderService().GetBaseEquipamentId(view) }.ToList());

                Assert.Equal(view.Id, run.Host.UIApplication.ActiveUIDocument.ActiveView.Id);
                Assert.Equal(2, Outs(document, view));
                Assert.Single(new FilteredElementCollector(document).OfClass(typeof(ViewDrafting)).ToElements());
            }
        }

        [Fact]
        public void TheRaisedDiagramEventDrawsItsPanelsAtIdling()
        {
            using (var run = new HostRun())
            {
                run.Model(Panel);
                var diagram = new zalrator.WireInConduit.Revit.Core.ExternalEvents.ExternalDiagramCreate();
                diagram.AddElementId(new ElementId(5));

                diagram.Raise();
                run.Host.Idle();

                Assert.Equal(3, Outs(run.Host.ActiveDocument, run.Host.UIApplication.ActiveUIDocument.ActiveView));
            }
        }

        [Fact]
        public void ASpareOfThePanelIsDrawnAsASpareBranch()
        {
            using (var run = new HostRun())
            {
                run.Model(Panel.Replace("{ \"id\": 20,", @"{ ""id"": 13, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalInternalCircuits"", ""circuitType"": ""Spare"",
                    ""baseEquipment"": 5, ""parameters"": { ""RBS_ELEC_CIRCUIT_START_SLOT"": 4 } }, { ""id"": 20,"));
                var document = run.Host.ActiveDocument;

                new CircuitParameterUpdater(run.Host.UIApplication).UpdateEquipmentCircuits(document, new[] { new ElementId(5) }.ToList());

                var view = run.Host.UIApplication.ActiveUIDocument.ActiveView;
                Assert.Equal(1, Outs(document, view, "Spare"));
                Assert.Equal(4, Outs(document, view));
            }
        }
    }
}
