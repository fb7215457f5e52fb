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
        /// <summary>The routes model in a plan view with the three tag families of the add-in (one type each).</summary>
        const string Model = @"{ ""title"": ""tags"", ""activeView"": 40, ""elements"": [" + WireSizeTests.Catalogue + RouteTests.Routes + @",
  { ""id"": 40, ""class"": ""ViewPlan"", ""name"": ""Level 1"" },
  { ""id"": 50, ""class"": ""Family"", ""name"": ""TagInConduit"" },
  { ""id"": 51, ""class"": ""FamilySymbol"", ""category"": ""OST_MultiCategoryTags"", ""name"": ""Tag"", ""family"": 50, ""box"": { ""min"": [0, -0.01, 0], ""max"": [0.02, 0.01, 0.01] } },
  { ""id"": 52, ""class"": ""Family"", ""name"": ""WireInConduit"" },
  { ""id"": 53, ""class"": ""FamilySymbol"", ""category"": ""OST_ElectricalCircuitTags"", ""name"": ""Wire"", ""family"": 52, ""box"": { ""min"": [0, -0.01, 0], ""max"": [0.01, 0.01, 0.01] } },
  { ""id"": 54, ""class"": ""Family"", ""name"": ""DataInConduit"" },
  { ""id"": 55, ""class"": ""FamilySymbol"", ""category"": ""OST_MultiCategoryTags"", ""name"": ""Data"", ""family"": 54, ""box"": { ""min"": [0, -0.01, 0], ""max"": [0.01, 0.01, 0.01] } } ] }";

        /// <summary>TagInConduitCommand's worker behind the licence check: the selected conduits that carry wires get one
        /// conduit tag each (again after a second run), named after their group of wires, and the legend of that group.</summary>
        [Fact]
        public void SelectedConduitsCarryingWiresAreTaggedOnceWithTheirLegend()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(Model);
                var document = run.Host.ActiveDocument;
                var superWires = WireCache.CreateWiresFor(document, new[] { document.GetElement(new ElementId(7)) });
                run.Host.Select(new long[] { 10, 12, 30 });

                var tagger = new ConduitTagger(run.Host.UIApplication);
                tagger.TagDocumentWires(document, document.ActiveView, superWires);
                tagger.TagDocumentWires(document, document.ActiveView, superWires);

                var storage = new StorageTagFinderService();
                var tags = new FilteredElementCollector(document).OfClass(typeof(IndependentTag)).Cast<IndependentTag>().ToList();
                var onConduits = tags.Where(storage.NotContain).ToList();
                Assert.Equal(new long[] { 10, 12 }, onConduits.Select(t => t.GetTaggedReferences()[0].ElementId.Value).OrderBy(i => i));
                Assert.All(onConduits, t => Assert.Equal("A", t.Name));
                Assert.Equal(new[] { "A", "1 FNT #12 (QD1)" }, tags.Where(storage.Contain).Select(t => t.Name));
            }
        }

        /// <summary>RoutesSuperWiresShowCommand's list is a WPF window (followed through the code); it is sorted by
        /// SuperWireComparer, and behind its "-" key the selection becomes the red route of the listed wires' circuits
        /// and each wire is routed again.</summary>
        [Fact]
        public void WireListMinusKeyMakesTheSelectionARedRouteAndReroutesTheWire()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""routes"", ""elements"": [" + WireSizeTests.Catalogue + RouteTests.Routes + "] }");
                var document = run.Host.ActiveDocument;
                var superWires = WireCache.CreateWiresFor(document, new[] { document.GetElement(new ElementId(7)) });
                var wire = superWires.SuperWireCollection.First();
                var comparer = new zalrator.WireInConduit.SuperWireComparer();
                var other = superWires.SuperWireCollection.Last();
                Assert.Equal(-System.Math.Sign(comparer.Compare(wire, other)), System.Math.Sign(comparer.Compare(other, wire)));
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
