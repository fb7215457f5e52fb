using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using zalrator.Tests.Support;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Revit.Services;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class RouteTests
    {
        /// <summary>Panel 5 feeds outlet 6 (circuit 7). Conduit 10 runs from the panel to elbow 11, conduit 12 from the
        /// elbow to the outlet; a longer way (conduits 20, 21 through elbow 22) also joins panel and outlet.</summary>
        internal const string Routes = @"
  { ""id"": 5, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""location"": { ""point"": [0, 0, 0] }, ""box"": { ""min"": [-1, -0.5, 0], ""max"": [1, 0.5, 4] },
    ""connectors"": [ { ""origin"": [0, 0, 0], ""refs"": [[10, 0]] }, { ""origin"": [0, 0, 0], ""refs"": [[20, 0]] } ] },
  { ""id"": 6, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalFixtures"", ""name"": ""Outlet"", ""location"": { ""point"": [10, 10, 0] }, ""box"": { ""min"": [-0.2, -0.1, 0], ""max"": [0.2, 0.1, 0.3] },
    ""parameters"": { ""RBS_ELEC_APPARENT_LOAD"": 180.0 },
    ""connectors"": [ { ""origin"": [10, 10, 0], ""refs"": [[12, 1]] }, { ""origin"": [10, 10, 0], ""refs"": [[21, 1]] } ] },
  { ""id"": 7, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""1"", ""wireType"": 4, ""baseEquipment"": 5, ""elements"": [6],
    ""parameters"": { ""RBS_ELEC_CIRCUIT_RATING_PARAM"": 20.0, ""RBS_ELEC_NUMBER_OF_POLES"": 1 } },
  { ""id"": 10, ""class"": ""Conduit"", ""category"": ""OST_Conduit"", ""location"": { ""curve"": [[0, 0, 0], [10, 0, 0]] } },
  { ""id"": 11, ""class"": ""FamilyInstance"", ""category"": ""OST_ConduitFitting"", ""name"": ""Elbow"", ""location"": { ""point"": [10, 0, 0] },
    ""connectors"": [ { ""origin"": [10, 0, 0], ""refs"": [[10, 1]] }, { ""origin"": [10, 0, 0], ""refs"": [[12, 0]] } ] },
  { ""id"": 12, ""class"": ""Conduit"", ""category"": ""OST_Conduit"", ""location"": { ""curve"": [[10, 0, 0], [10, 10, 0]] } },
  { ""id"": 20, ""class"": ""Conduit"", ""category"": ""OST_Conduit"", ""location"": { ""curve"": [[0, 0, 0], [0, 30, 0]] } },
  { ""id"": 22, ""class"": ""FamilyInstance"", ""category"": ""OST_ConduitFitting"", ""name"": ""Elbow"", ""location"": { ""point"": [0, 30, 0] },
    ""connectors"": [ { ""origin"": [0, 30, 0], ""refs"": [[20, 1]] }, { ""origin"": [0, 30, 0], ""refs"": [[21, 0]] } ] },
  { ""id"": 21, ""class"": ""Conduit"", ""category"": ""OST_Conduit"", ""location"": { ""curve"": [[0, 30, 0], [10, 10, 0]] } },
  { ""id"": 30, ""class"": ""Conduit"", ""category"": ""OST_Conduit"", ""location"": { ""curve"": [[50, 0, 0], [60, 0, 0]] } }";

        [Fact]
        public void GridFindsTheShortestRouteOfACircuitThroughConnectedConduits()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""routes"", ""elements"": [" + Routes + "] }");
                var document = run.Host.ActiveDocument;
                var circuit = document.GetElement(new ElementId(7));

                var grid = new SuperGrid(document);
                grid.AddElements(new List<Element> { circuit });
                Assert.DoesNotContain(grid.Nodes, n => n.Id.Value == 30);

                var path = grid.PathElements(grid.Select(circuit.Id).GetNeighbourElements()).Select(e => e.Id.Value);
                Assert.Equal(new long[] { 5, 10, 11, 12, 6 }, path.Distinct());
            }
        }

        static List<SuperWire> Wires(Document document)
        {
            var circuit = document.GetElement(new ElementId(7));
            var grid = new SuperGrid(document);
            grid.AddElements(new List<Element> { circuit });
            var wires = new SuperWires(grid);
            wires.CalculateWires(new List<Element> { circuit });
            return wires.SuperWireCollection.ToList();
        }

        [Fact]
        public void SuperWiresRouteEachConductorOfTheCircuitAndKeepOffRedRoutes()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""routes"", ""elements"": [" + WireSizeTests.Catalogue + Routes + "] }");
                var document = run.Host.ActiveDocument;

                var wires = Wires(document);
                Assert.Equal(new[] { "Hot", "Neutral", "Ground" }, wires.Select(w => w.Type.ToString()));
                Assert.All(wires, w => Assert.Equal(new long[] { 5, 10, 11, 12, 6 }, w.ElementIds.Select(i => i.Value)));
                Assert.Equal(20, wires[0].Length(), 6);

                run.Host.Select(new long[] { 10 });
                new RoutesController().SetRed(document.GetElement(new ElementId(7)));
                Assert.Equal(new long[] { 5, 20, 22, 21, 6 }, Wires(document)[0].ElementIds.Select(i => i.Value));
            }
        }

        [Fact]
        public void ADataCircuitGetsItsWireWhenAPowerCircuitOfThePanelHasTheLowerSlot()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""routes"", ""elements"": [" + WireSizeTests.Catalogue + Routes + @",
  { ""id"": 8, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""2"", ""systemType"": ""Data"", ""wireType"": 4, ""baseEquipment"": 5, ""elements"": [6],
    ""parameters"": { ""RBS_ELEC_CIRCUIT_START_SLOT"": 2 } } ] }");
                var document = run.Host.ActiveDocument;
                var circuits = new List<Element> { document.GetElement(new ElementId(7)), document.GetElement(new ElementId(8)) };
                var grid = new SuperGrid(document);
                grid.AddElements(circuits);
                var wires = new SuperWires(grid);
                wires.CalculateWires(circuits);

                var data = Assert.Single(wires.SuperWireCollection, w => w.Type == SuperWireType.Data);
                Assert.Equal(8, data.ElectricalSystem.Id.Value);
            }
        }
    }
}
