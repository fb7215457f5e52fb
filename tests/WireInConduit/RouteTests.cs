using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using zalrator.Tests.Support;
using zalrator.WireInConduit;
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
    ""connectors"": [ { ""origin"": [10, 10, 0], ""refs"": [[12, 1]] }, { ""origin"": [10, 10, 0], ""refs"": [[21, 1]] } ] },
  { ""id"": 7, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""1"", ""baseEquipment"": 5, ""elements"": [6] },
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
    }
}
