using Autodesk.Revit.DB;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit.Core.SharedSetting;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class CircuitSettingTests
    {
        const string Circuits = @"
  { ""id"": 7, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""1"" },
  { ""id"": 8, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""2"" }";

        [Fact]
        public void ProtectionFactorsAreCreatedOnCircuitsAndEmptyOnesSetToOne()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""circuits"", ""elements"": [" + Circuits + "] }");
                var document = run.Host.ActiveDocument;
                using (var transaction = new Transaction(document, "factors"))
                {
                    transaction.Start();
                    new ProtectionFactorsController().Update(document);
                    document.GetElement(new ElementId(7)).LookupParameter("FCA").Set(0.8);
                    new ProtectionFactorsController().Update(document);
                    transaction.Commit();
                }
                var circuit = document.GetElement(new ElementId(8));
                Assert.Equal(1.0, circuit.LookupParameter("FCA").AsDouble());
                Assert.Equal(1.0, circuit.LookupParameter("FCT").AsDouble());
                Assert.Equal(0.8, document.GetElement(new ElementId(7)).LookupParameter("FCA").AsDouble());
            }
        }
    }
}
