using System.Linq;
using Autodesk.Revit.DB;
using zalrator.WireInConduit;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class WireTagTests
    {
        /// <summary>The routes of RouteTests in plan view 40, with the tag families: WireInConduit (power wires, a tag
        /// type per wire text) and DataInConduit (data wires).</summary>
        internal const string Tags = @",
  { ""id"": 40, ""class"": ""ViewPlan"", ""name"": ""Level 1"", ""viewType"": ""FloorPlan"" },
  { ""id"": 50, ""class"": ""Family"", ""name"": ""WireInConduit"" },
  { ""id"": 51, ""class"": ""FamilySymbol"", ""name"": ""Standard"", ""family"": 50, ""category"": ""OST_ElectricalCircuitTags"",
    ""box"": { ""min"": [0, 0, 0], ""max"": [1, 0.2, 0.1] }, ""parameters"": { ""Circuit"": """", ""Size"": """" } },
  { ""id"": 52, ""class"": ""Family"", ""name"": ""DataInConduit"" },
  { ""id"": 53, ""class"": ""FamilySymbol"", ""name"": ""Standard"", ""family"": 52, ""category"": ""OST_MultiCategoryTags"",
    ""box"": { ""min"": [0, 0, 0], ""max"": [1, 0.2, 0.1] }, ""parameters"": { ""Circuit"": """", ""Size"": """", ""N"": 1 } }";

        /// <summary>The wires of every circuit, as WireCache computes them (the cache itself drops them on the next change
        /// through TransactionHelpers' marker, which needs the LicenseChecker: under Mono it cannot load).</summary>
        static SuperWires Wires(Document document)
        {
            var circuits = new FilteredElementCollector(document).OfClass(typeof(Autodesk.Revit.DB.Electrical.ElectricalSystem)).ToList();
            var grid = new SuperGrid(document);
            grid.AddElements(circuits);
            var wires = new SuperWires(grid);
            wires.CalculateWires(circuits);
            return wires;
        }

        static IndependentTag[] TagsOn(Document document, long id) => new FilteredElementCollector(document, new ElementId(40))
            .OfClass(typeof(IndependentTag)).Cast<IndependentTag>().Where(t => t.GetTaggedReferences()[0].ElementId.Value == id).ToArray();

        /// <summary>CommandWireAutomagic (WireCommand.Run behind the check; under Mono WireCommand cannot load) with a
        /// selection: the selected conduit is tagged with the wires of the document's graph in the active view.</summary>
        [Fact]
        public void SelectedConduitGetsATagOfItsWiresInTheActiveView()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""tags"", ""activeView"": 40, ""elements"": [" + WireSizeTests.Catalogue + RouteTests.Routes + Tags + "] }");
                var document = run.Host.ActiveDocument;
                run.Host.Select(new long[] { 10 });

                new Commands.WireTagCommand(run.Host.UIApplication).AddTagsToWires(Wires(document));

                // one tag on the selected conduit, its type named after the circuit's wires: circuit, conductors, size, panel
                var tag = Assert.Single(TagsOn(document, 10));
                Assert.Equal("1 FNT #12 (QD1)", tag.Name);
                Assert.Equal("WireInConduit", ((FamilySymbol)document.GetElement(tag.GetTypeId())).FamilyName);
                Assert.Empty(TagsOn(document, 12));
            }
        }

        /// <summary>Data circuits take the DataInConduit tag. Tagging again keeps the tag of unchanged wires (replacing a
        /// changed one deletes the old tag through TransactionHelpers' marker: under Mono that path is followed through
        /// the code).</summary>
        [Fact]
        public void TaggingAgainKeepsTheTagOfUnchangedDataWires()
        {
            using (var run = new HostRun())
            {
                var routes = RouteTests.Routes.Replace(@"""name"": ""1"", ""wireType""", @"""name"": ""1"", ""systemType"": ""Data"", ""wireType""");
                run.Model(@"{ ""title"": ""tags"", ""activeView"": 40, ""elements"": [" + WireSizeTests.Catalogue + routes + Tags + "] }");
                var document = run.Host.ActiveDocument;
                run.Host.Select(new long[] { 12 });

                new Commands.WireTagCommand(run.Host.UIApplication).AddTagsToWires(Wires(document));
                var tag = Assert.Single(TagsOn(document, 12));
                Assert.Equal("1-6", tag.Name);
                Assert.Equal("DataInConduit", ((FamilySymbol)document.GetElement(tag.GetTypeId())).FamilyName);

                new Commands.WireTagCommand(run.Host.UIApplication).AddTagsToWires(Wires(document));
                Assert.Equal(tag.Id, Assert.Single(TagsOn(document, 12)).Id);
            }
        }

        /// <summary>WireUpdateCommand's RetagWires walks the views that hold wire tags and gives each tagged conduit the
        /// tag types of its wires now (RetagWiresInViews names the WPF SelectElementView: under Mono it cannot run, so
        /// this walks what it walks).</summary>
        [Fact]
        public void RetagFindsTheViewsOfTheWireTagsAndTheNewTypesOfChangedWires()
        {
            using (var run = new HostRun())
            {
                var routes = RouteTests.Routes.Replace(@"""name"": ""1"", ""wireType""", @"""name"": ""1"", ""systemType"": ""Data"", ""wireType""");
                run.Model(@"{ ""title"": ""tags"", ""activeView"": 40, ""elements"": [" + WireSizeTests.Catalogue + routes + Tags + "] }");
                var document = run.Host.ActiveDocument;
                run.Host.Select(new long[] { 12 });
                var command = new Commands.WireTagCommand(run.Host.UIApplication);
                command.AddTagsToWires(Wires(document));
                using (var transaction = new Transaction(document, "rename"))
                {
                    transaction.Start();
                    document.GetElement(new ElementId(7)).Name = "2";
                    transaction.Commit();
                }

                var group = new System.Collections.Generic.List<string> { "DataInConduit", "WireInConduit", "TagInConduit" };
                var tagsByView = App.ConnectorTools.TagCollector.TagRegistry.GroupFilteredTags(document, BuiltInCategory.OST_MultiCategoryTags, group);
                var tag = Assert.Single(Assert.Single(tagsByView, v => v.Key.Value == 40).Value);
                Assert.Equal("1-6", tag.Name);
                var types = command.GetFamilySymbolsForElement(document, document.GetElement(new ElementId(12)), Wires(document).Dictionary());
                Assert.Equal("2-6", Assert.Single(types).Name);
            }
        }
    }
}
