using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class WireUpdaterTests
    {
        /// <summary>AppWireUpdater started from its own manifest (the loader App stops at WPF types under Mono).</summary>
        [Fact]
        public void WireParameterUpdaterWritesTheSizeTheAmpacityServicePicksWhenTheLoadChanges()
        {
            using (var run = new HostRun("WireUpdater.addin"))
            {
                run.Host.Startup();
                run.Model(@"{ ""title"": ""updater"", ""elements"": [" + WireSizeTests.Catalogue + @"
  { ""id"": 5, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""location"": { ""point"": [0, 0, 0] } },
  { ""id"": 7, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""1"", ""wireType"": 4, ""baseEquipment"": 5,
    ""parameters"": { ""RBS_ELEC_CIRCUIT_RATING_PARAM"": 25.0, ""RBS_ELEC_NUMBER_OF_POLES"": 1,
      ""Wire (Size)"": { ""value"": """", ""storage"": ""String"" }, ""Wire (Number)"": { ""value"": 0.0, ""storage"": ""Double"" },
      ""Wire (Diameter)"": { ""value"": 0.0, ""storage"": ""Double"" }, ""Wire (Ampacity)"": { ""value"": 0.0, ""storage"": ""Double"" } } } ] }");
                var circuit = (ElectricalSystem)run.Host.ActiveDocument.GetElement(new ElementId(7));
                using (var transaction = new Transaction(circuit.Document, "load"))
                {
                    transaction.Start();
                    circuit.Rating = 40;
                    transaction.Commit();
                }
                Assert.Equal("8", circuit.LookupParameter("Wire (Size)").AsString());
                Assert.Equal(8, circuit.LookupParameter("Wire (Number)").AsDouble());
                Assert.Equal(0.012, circuit.LookupParameter("Wire (Diameter)").AsDouble());
                Assert.Equal(40, circuit.LookupParameter("Wire (Ampacity)").AsDouble());
            }
        }

        /// <summary>EquipmentParameterUpdater: a panel that copy/monitors a panel of a linked model is moved, and it
        /// gets the first distribution system.</summary>
        [Fact]
        public void EquipmentParameterUpdaterGivesAMovedMonitoringPanelADistributionSystem()
        {
            using (var run = new HostRun("WireUpdater.addin"))
            {
                run.Host.Startup();
                var link = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"link-{System.Guid.NewGuid():N}.json");
                System.IO.File.WriteAllText(link, @"{ ""title"": ""link"", ""elements"": [
  { ""id"": 5, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""location"": { ""point"": [0, 0, 0] } } ] }");
                run.Model(@"{ ""title"": ""equipment"", ""elements"": [
  { ""id"": 2, ""class"": ""DistributionSysType"", ""name"": ""220/380 Wye"" },
  { ""id"": 3, ""class"": ""RevitLinkInstance"", ""name"": ""link"", ""linkModel"": " + Newtonsoft.Json.JsonConvert.ToString(link) + @" },
  { ""id"": 6, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""location"": { ""point"": [0, 0, 0] },
    ""monitors"": [ { ""link"": 3, ""element"": 5 } ], ""parameters"": { ""RBS_FAMILY_CONTENT_DISTRIBUTION_SYSTEM"": { ""id"": -1 } } } ] }");
                var document = run.Host.ActiveDocument;
                var panel = (FamilyInstance)document.GetElement(new ElementId(6));
                using (var transaction = new Transaction(document, "move"))
                {
                    transaction.Start();
                    ElementTransformUtils.MoveElement(document, panel.Id, new XYZ(1, 0, 0));
                    Assert.Null(((ElectricalEquipment)panel.MEPModel).DistributionSystem);
                    transaction.Commit();
                }
                Assert.Equal("220/380 Wye", ((ElectricalEquipment)panel.MEPModel).DistributionSystem.Name);
            }
        }
    }
}
