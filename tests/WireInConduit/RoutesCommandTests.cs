using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit.Services;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class RoutesCommandTests
    {
        /// <summary>The routes model with a plan view and the solid fill pattern.</summary>
        internal const string Model = @"{ ""title"": ""routes"", ""activeView"": 40, ""elements"": [" + RouteTests.Routes + @",
  { ""id"": 40, ""class"": ""ViewPlan"", ""name"": ""Level 1"" },
  { ""id"": 41, ""class"": ""FillPatternElement"", ""name"": ""<Solid fill>"", ""solidFill"": true } ] }";

        internal const string Commands = "zalrator.WireInConduit.Private.Commands.";

        [Fact]
        public void RedRouteIsStoredOnTheCircuitAndColouredInTheViewThenCleared()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(Model);
                var document = run.Host.ActiveDocument;
                var circuit = document.GetElement(new ElementId(7));
                run.Host.Select(new long[] { 10 });

                Assert.Equal(Result.Succeeded, run.Command("zalrator.WireInConduit.Revit.Command.Private.RoutesRedCommand"));
                var storage = new StorageElectricalSystemRoutesService();
                Assert.Equal(new long[] { 10 }, storage.RedLoad(circuit).Select(id => id.Value));
                Assert.Equal(255, document.ActiveView.GetElementOverrides(new ElementId(10)).SurfaceForegroundPatternColor.Red);

                run.Host.Select(new long[] { 10, 20 });
                Assert.Equal(Result.Succeeded, run.Command("zalrator.WireInConduit.Revit.Command.Private.RoutesGreenCommand"));
                Assert.Empty(storage.RedLoad(circuit));
                Assert.Equal(new long[] { 10, 20 }, storage.GreenLoad(circuit).Select(id => id.Value));

                Assert.Equal(Result.Succeeded, run.Command("zalrator.WireInConduit.Revit.Command.Private.RoutesClearCommand"));
                Assert.Empty(storage.GreenLoad(circuit));
            }
        }
    }
}
