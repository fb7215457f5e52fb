using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class FamilyMaintenanceTests
    {
        [Fact]
        public void UnusedTypesOfTheWireTagFamilyAreDeleted()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""tags"", ""elements"": [
  { ""id"": 50, ""class"": ""Family"", ""name"": ""WireInConduit"" },
  { ""id"": 51, ""class"": ""FamilySymbol"", ""name"": ""WireInConduit"", ""family"": 50 },
  { ""id"": 52, ""class"": ""FamilySymbol"", ""name"": ""F3N1T1"", ""family"": 50 },
  { ""id"": 53, ""class"": ""IndependentTag"", ""type"": 51 },
  { ""id"": 60, ""class"": ""Family"", ""name"": ""TagInConduit"" },
  { ""id"": 61, ""class"": ""FamilySymbol"", ""name"": ""Unused"", ""family"": 60 } ] }");
                var document = run.Host.ActiveDocument;

                // CommandWireFamily refuses behind LicenseChecker (no user signed in; under Mono its ApiController cannot load): no type is deleted
                run.Command("zalrator.WireInConduit.Revit.Command.CommandWireFamily");
                Assert.NotNull(document.GetElement(new ElementId(52)));

                new FamilyMaintenance(run.Host.UIApplication).DeleteUnusedFamilySymbols();

                Assert.NotNull(document.GetElement(new ElementId(51)));
                Assert.Null(document.GetElement(new ElementId(52)));
                Assert.NotNull(document.GetElement(new ElementId(61)));
            }
        }

        [Fact]
        public void UsedTypesOfTheWireTagFamilyAreKept()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""tags"", ""elements"": [
  { ""id"": 50, ""class"": ""Family"", ""name"": ""WireInConduit"" },
  { ""id"": 52, ""class"": ""FamilySymbol"", ""name"": ""F3N1T1"", ""family"": 50 },
  { ""id"": 54, ""class"": ""IndependentTag"", ""type"": 52 } ] }");
                var document = run.Host.ActiveDocument;

                new FamilyMaintenance(run.Host.UIApplication).DeleteUnusedFamilySymbols();

                Assert.NotNull(document.GetElement(new ElementId(52)));
                Assert.NotNull(document.GetElement(new ElementId(54)));
            }
        }
    }
}
