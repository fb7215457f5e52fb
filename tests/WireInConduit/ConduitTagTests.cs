using System.Linq;
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit.Services;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class ConduitTagTests
    {
        /// <summary>RoutesSuperWiresShowCommand's list is a WPF window (followed through the code); behind its "-" key
        /// the selection becomes the red route of the listed wires' circuits and each wire is routed again.</summary>
        [Fact]
        public void WireListMinusKeyMakesTheSelectionARedRouteAndReroutesTheWire()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""routes"", ""elements"": [" + WireSizeTests.Catalogue + RouteTests.Routes + "] }");
                var document = run.Host.ActiveDocument;
                var superWires = WireCache.CreateWiresFor(document, new[] { document.GetElement(new ElementId(7)) });
                var wire = superWires.SuperWireCollection.First();
                run.Host.Select(new long[] { 10 });

                using (var transaction = new Transaction(document))
                {
                    transaction.Start("Red");
                    new RoutesService().AddRedSelection(new[] { wire.ElectricalSystem });
                    transaction.Commit();
                }

                Assert.True(superWires.UpdateSuperWire(wire));
                Assert.Equal(new long[] { 5, 20, 22, 21, 6 }, wire.ElementIds.Select(i => i.Value));
            }
        }
    }
}
