using System.Linq;
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit.Core.SharedSetting;
using zalrator.WireInConduit.Revit.Models.Model;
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

        /// <summary>CircuitSettingCommand (SpeedCircuitCommand) behind its licence check (under Mono the LicenseChecker
        /// cannot load): it creates the circuit parameters with their defaults (the breaker for the rating), then a row
        /// of its grid (ElectricalSystemModelSpeed; the view is WPF) writes the breaker current to the circuit's
        /// DI_Current and rating, and the wire follows.</summary>
        [Fact]
        public void CircuitSettingCreatesTheParametersAndAGridRowWritesTheBreakerAndTheWireFollows()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""circuits"", ""elements"": [" + WireSizeTests.Catalogue + @"
  { ""id"": 7, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""1"", ""wireType"": 4,
    ""parameters"": { ""RBS_ELEC_CIRCUIT_RATING_PARAM"": 25.0, ""RBS_ELEC_NUMBER_OF_POLES"": 1, ""FCA"": 1.0, ""FCT"": 1.0 } } ] }");
                var document = run.Host.ActiveDocument;
                var circuit = (Autodesk.Revit.DB.Electrical.ElectricalSystem)document.GetElement(new ElementId(7));
                new CircuitParameterUpdater(run.Host.UIApplication).UpdateElectricalSystems(document, false);
                Assert.Equal("DI_Current", circuit.get_Parameter(new System.Guid("9D0E2093-F5B6-4624-8674-CC8936F9FE39")).Definition.Name);
                Assert.Equal(25, circuit.LookupParameter("DI_Current").AsDouble());
                Assert.Equal("1000VI", circuit.get_Parameter(new System.Guid("BCC53FD8-354D-41C3-9C7D-79DC14E83E7D")).AsString());
                Assert.NotNull(circuit.get_Parameter(new System.Guid("8301D533-4398-44E7-B600-E8623D90390C")));

                var model = new ElectricalSystemModelSpeed(circuit);
                var changed = new System.Collections.Generic.List<string>();
                model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                using (var transaction = new Transaction(document, "circuit"))
                {
                    transaction.Start();
                    model.SetTransaction(transaction);
                    model.DIcurrent = 40;
                    transaction.Commit();
                }
                Assert.Equal(40, circuit.LookupParameter("DI_Current").AsDouble());
                Assert.Equal(40, circuit.Rating);
                Assert.Equal("8", model.Wire.Name);
                Assert.Contains("DIcurrent", changed);
            }
        }

        [Fact]
        public void AGridRowListsThePanels()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""panels"", ""elements"": [
  { ""id"": 1, ""class"": ""Family"", ""name"": ""Distribution Board"", ""parameters"": { ""FAMILY_CONTENT_PART_TYPE"": 21 } },
  { ""id"": 2, ""class"": ""FamilySymbol"", ""name"": ""42"", ""family"": 1, ""category"": ""OST_ElectricalEquipment"" },
  { ""id"": 5, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""type"": 2,
    ""parameters"": { ""RBS_ELEC_PANEL_NUMCIRCUITS_PARAM"": 42 } },
  { ""id"": 7, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""1"" } ] }");
                var circuit = (Autodesk.Revit.DB.Electrical.ElectricalSystem)run.Host.ActiveDocument.GetElement(new ElementId(7));

                var model = new ElectricalSystemModelSpeed(circuit);

                Assert.Equal(new[] { 5L }, model.Panels.Select(p => p.Id.Value));
            }
        }
    }
}
