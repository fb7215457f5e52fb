using System.Linq;
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit.Services;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class WireCommandTests
    {
        /// <summary>The wire-length tag family (a generic annotation), a drafting view type and the project parameter
        /// "Wires" on conduits.</summary>
        internal const string WireLength = @"
  { ""id"": 40, ""class"": ""Family"", ""name"": ""WireLength"",
    ""instanceParameters"": { ""Length"": 0.0, ""Circuit"": """", ""Panel"": """", ""Run"": 0, ""Comments"": """" } },
  { ""id"": 41, ""class"": ""FamilySymbol"", ""name"": ""WireLength"", ""family"": 40, ""category"": ""OST_GenericAnnotation"",
    ""parameters"": { ""Wire Size"": """", ""Wire Type"": """", ""Wire Color"": """", ""Manufacturer"": """", ""Cost"": 0.0 } },
  { ""id"": 42, ""class"": ""ViewFamilyType"", ""name"": ""Drafting View"", ""viewFamily"": ""Drafting"" },
  { ""id"": 43, ""class"": ""ParameterElement"", ""name"": ""Wires"", ""spec"": ""autodesk.spec:spec.string"", ""binding"": { ""type"": false, ""categories"": [""OST_Conduit""] } },";

        static Document Open(HostRun run)
        {
            var routes = RouteTests.Routes.Replace(@"""OST_Conduit"",", @"""OST_Conduit"", ""parameters"": { ""Wires"": ""old"" },");
            run.Model(@"{ ""title"": ""lengths"", ""elements"": [" + WireSizeTests.Catalogue + WireLength + routes + "] }");
            return run.Host.ActiveDocument;
        }

        /// <summary>CommandWireLength (WireCommand.RunParameterUpdate, behind LicenseChecker; under Mono WireCommand cannot
        /// load: its static fields are of WPF types) begins behind the check: the schedule builder tags each wire with its
        /// length, the sum of the conduits it runs through, and the wires are written to the conduits' parameter.</summary>
        [Fact]
        public void WireLengthsGoToTheScheduleAndTheConduitsParameter()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                var document = Open(run);
                // a change would drop the cache through TransactionHelpers, whose LicenseChecker cannot load under Mono
                var wires = WireCache.GetOrCreate(document);
                WireCache.Release(document);
                new WireScheduleBuilder(run.Host.UIApplication).GenerateFromWires(wires);
                new WireInParameter().WireCalculateParameters(wires);

                var tags = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_GenericAnnotation).WhereElementIsNotElementType().Cast<FamilyInstance>().ToList();
                Assert.Equal(new[] { "12 A Copper THWN", "12 N Copper THWN", "12 T Copper THWN" }, tags.Select(t => t.Symbol.Name).OrderBy(n => n));
                Assert.All(tags, t => Assert.Equal(20.0, t.LookupParameter("Length").AsDouble(), 6));
                Assert.All(tags, t => Assert.Equal("QD1", t.LookupParameter("Panel").AsString()));
                var schedule = Assert.IsType<ViewSchedule>(document.ActiveView);
                Assert.False(schedule.Definition.IsItemized);
                var fields = schedule.Definition.GetFieldOrder().Select(schedule.Definition.GetField);
                Assert.Contains(fields, f => f.GetName() == "Length" && !f.IsHidden);
                Assert.Equal(ScheduleFilterType.NotEqual, schedule.Definition.GetFilter(0).FilterType);

                Assert.Equal(3, document.GetElement(new ElementId(10)).LookupParameter("Wires").AsString().Split('\n').Length);
                Assert.Equal("", document.GetElement(new ElementId(30)).LookupParameter("Wires").AsString());
            }
        }

        /// <summary>WireScheduleBuilder.Run's schedule from the wire tags (behind LicenseChecker, which cannot load under
        /// Mono): the tag on conduit 10, named after its wires, gives one length tag per conductor with the conduit's length.</summary>
        [Fact]
        public void TheScheduleFromTheWireTagsTagsEachConductorWithTheTaggedConduitsLength()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""lengths"", ""elements"": [" + WireLength + @"
  { ""id"": 10, ""class"": ""Conduit"", ""category"": ""OST_Conduit"", ""location"": { ""curve"": [[0, 0, 0], [10, 0, 0]] },
    ""parameters"": { ""CURVE_ELEM_LENGTH"": 10.0 } },
  { ""id"": 50, ""class"": ""Family"", ""name"": ""WireInConduit"" },
  { ""id"": 51, ""class"": ""FamilySymbol"", ""category"": ""OST_MultiCategoryTags"", ""name"": ""1 FNT #12 (QD1)"", ""family"": 50 },
  { ""id"": 52, ""class"": ""IndependentTag"", ""category"": ""OST_MultiCategoryTags"", ""name"": ""1 FNT #12 (QD1)"", ""type"": 51, ""tagged"": 10 } ] }");
                var document = run.Host.ActiveDocument;
                typeof(WireScheduleBuilder).GetMethod("GenerateFromFamilyTags", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(new WireScheduleBuilder(run.Host.UIApplication), new object[] { document });

                var tags = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_GenericAnnotation).WhereElementIsNotElementType().Cast<FamilyInstance>().ToList();
                Assert.Equal(3, tags.Count);
                Assert.All(tags, t => Assert.Equal(10.0, t.LookupParameter("Length").AsDouble(), 6));
            }
        }

        /// <summary>CommandWireLength cancels on a Revit build at or below the warned one (the same major version).</summary>
        [Fact]
        public void WarningVersionCancelsOnlyOnTheSameMajorVersionUpToItsMinor()
        {
            using (var run = new HostRun())
            {
                var application = run.Host.UIApplication.Application;
                Assert.True(application.WarningVersionEquals("24.0", "update"));
                Assert.False(application.WarningVersionEquals("22.1"));
                Assert.False(application.WarningVersionEquals("no version"));
            }
        }
    }
}
