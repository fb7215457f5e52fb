using System.Linq;
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class WireCacheTests
    {
        /// <summary>A change drops the cache through TransactionHelpers' marker, whose LicenseChecker cannot load under
        /// Mono: that path is followed through the code.</summary>
        [Fact]
        public void WiresOfTheDocumentAreComputedOnceThroughItsConduits()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""routes"", ""elements"": [" + WireSizeTests.Catalogue + RouteTests.Routes + "] }");
                var document = run.Host.ActiveDocument;

                var wires = WireCache.GetOrCreate(document);
                Assert.Contains(wires.SuperWireCollection, w => w.Circuit.Id.Value == 7 && w.ElementIds.Contains(new ElementId(12)));
                Assert.DoesNotContain(wires.SuperWireCollection.SelectMany(w => w.ElementIds), id => id.Value == 30);
                Assert.Same(wires, WireCache.GetOrCreate(document));

                WireCache.Release(document);
            }
        }
    }
}
