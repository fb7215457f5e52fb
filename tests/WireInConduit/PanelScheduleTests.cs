using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit;
using zalrator.WireInConduit.Revit.Services;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class PanelScheduleTests
    {
        /// <summary>Switchboard 5 (three phases, one column) feeds circuits 10, 11 and 12 in slots 1 to 3, all on phase A.</summary>
        internal const string Switchboard = @"{ ""title"": ""switchboard"", ""elements"": [
  { ""id"": 1, ""class"": ""Family"", ""name"": ""Switchboard"", ""parameters"": { ""FAMILY_CONTENT_PART_TYPE"": 17, ""RBS_ELEC_PANEL_CONFIGURATION_PARAM"": 0 } },
  { ""id"": 2, ""class"": ""FamilySymbol"", ""name"": ""400A"", ""family"": 1, ""category"": ""OST_ElectricalEquipment"" },
  { ""id"": 3, ""class"": ""DistributionSysType"", ""name"": ""220/380 Wye"", ""numWires"": 4 },
  { ""id"": 4, ""class"": ""WireType"", ""name"": ""THHN"" },
  { ""id"": 5, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QGBT"", ""type"": 2,
    ""parameters"": { ""RBS_FAMILY_CONTENT_DISTRIBUTION_SYSTEM"": { ""id"": 3 } } },
  { ""id"": 10, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""wireType"": 4, ""baseEquipment"": 5,
    ""parameters"": { ""RBS_ELEC_CIRCUIT_START_SLOT"": 1, ""RBS_ELEC_PHASE_LABEL"": ""A"", ""RBS_ELEC_APPARENT_LOAD"": 3000.0 } },
  { ""id"": 11, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""wireType"": 4, ""baseEquipment"": 5,
    ""parameters"": { ""RBS_ELEC_CIRCUIT_START_SLOT"": 2, ""RBS_ELEC_PHASE_LABEL"": ""A"", ""RBS_ELEC_APPARENT_LOAD"": 2000.0 } },
  { ""id"": 12, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""wireType"": 4, ""baseEquipment"": 5,
    ""parameters"": { ""RBS_ELEC_CIRCUIT_START_SLOT"": 3, ""RBS_ELEC_PHASE_LABEL"": ""A"", ""RBS_ELEC_APPARENT_LOAD"": 1000.0 } } ] }";

        static ElectricalSystem Circuit(Document document, long id) => (ElectricalSystem)document.GetElement(new ElementId(id));

        static double Spread(Document document)
        {
            var circuits = new long[] { 10, 11, 12 }.Select(id => Circuit(document, id)).ToList();
            var phases = new[] { circuits.Sum(c => c.ApparentLoadPhaseA), circuits.Sum(c => c.ApparentLoadPhaseB), circuits.Sum(c => c.ApparentLoadPhaseC) };
            return phases.Max() - phases.Min();
        }

        [Fact]
        public void MovingACircuitUpSwapsItsSlotWithTheOneAbove()
        {
            using (var run = new HostRun())
            {
                run.Model(Switchboard);
                var document = run.Host.ActiveDocument;

                new PanelScheduleMoveCircuitController().MoveCircuitUp(document, new ElementId(11));

                Assert.Equal(1, Circuit(document, 11).StartSlot);
                Assert.Equal(2, Circuit(document, 10).StartSlot);
                Assert.Empty(new FilteredElementCollector(document).OfClass(typeof(PanelScheduleView)).ToElements());
            }
        }

        [Fact]
        public void RebalanceLeavesThePhaseLoadsCloserThanBefore()
        {
            using (var run = new HostRun())
            {
                run.Model(Switchboard);
                var document = run.Host.ActiveDocument;
                var before = Spread(document);

                using (var transaction = new Transaction(document, "Rebalance Loads"))
                {
                    transaction.Start();
                    new PanelScheduleTemplateService().RebalanceLoads((FamilyInstance)document.GetElement(new ElementId(5)));
                    transaction.Commit();
                }

                Assert.True(Spread(document) < before);
            }
        }

        [Fact]
        public void TheFirstCircuitOfAPanelCannotMoveUpAndACircuitWithoutPanelCannotMove()
        {
            using (var run = new HostRun())
            {
                run.Model(Switchboard);
                var document = run.Host.ActiveDocument;
                bool Available(IExternalCommandAvailability command, long id)
                {
                    run.Host.Select(new[] { id });
                    var categories = new CategorySet();
                    categories.Insert(document.GetElement(new ElementId(id)).Category);
                    return command.IsCommandAvailable(run.Host.UIApplication, categories);
                }

                Assert.False(Available(new AppMenuMoveCircuit.CommandModifyMoveCircuitUp(), 10));
                Assert.True(Available(new AppMenuMoveCircuit.CommandModifyMoveCircuitUp(), 11));
                Assert.True(Available(new AppMenuMoveCircuit.CommandModifyMoveCircuitDown(), 10));

                using (var transaction = new Transaction(document, "Disconnect"))
                {
                    transaction.Start();
                    Circuit(document, 11).DisconnectPanel();
                    transaction.Commit();
                }
                Assert.False(Available(new AppMenuMoveCircuit.CommandModifyMoveCircuitDown(), 11));
            }
        }
    }
}
