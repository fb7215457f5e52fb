using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit.Core.Controller;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class DebugCommandTests
    {
        /// <summary>CommandElectricalEquipmentUpdate touches only panels that copy/monitor a linked one: a plain panel keeps no distribution system.</summary>
        [Fact]
        public void EquipmentUpdateLeavesPanelsThatMonitorNoLink()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""equipment"", ""elements"": [
  { ""id"": 5, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""location"": { ""point"": [0, 0, 0] } } ] }");
                var panel = (FamilyInstance)run.Host.ActiveDocument.GetElement(new ElementId(5));
                Assert.Equal(Result.Succeeded, run.Command("zalrator.WireInConduit.Revit.Command.Private.CommandElectricalEquipmentUpdate"));
                Assert.Null((panel.MEPModel as ElectricalEquipment)?.DistributionSystem);
                Assert.False(run.Host.ActiveDocument.IsModified);
            }
        }

        /// <summary>A panel that copy/monitors a panel of a linked model and has no distribution system gets the first one.</summary>
        [Fact]
        public void EquipmentUpdateGivesAMonitoringPanelADistributionSystem()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                var link = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"link-{System.Guid.NewGuid():N}.json");
                System.IO.File.WriteAllText(link, @"{ ""title"": ""link"", ""elements"": [
  { ""id"": 5, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""location"": { ""point"": [0, 0, 0] } } ] }");
                run.Model(@"{ ""title"": ""equipment"", ""elements"": [
  { ""id"": 2, ""class"": ""DistributionSysType"", ""name"": ""220/380 Wye"" },
  { ""id"": 3, ""class"": ""RevitLinkInstance"", ""name"": ""link"", ""linkModel"": " + Newtonsoft.Json.JsonConvert.ToString(link) + @" },
  { ""id"": 6, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""location"": { ""point"": [0, 0, 0] },
    ""monitors"": [ { ""link"": 3, ""element"": 5 } ], ""parameters"": { ""RBS_FAMILY_CONTENT_DISTRIBUTION_SYSTEM"": { ""id"": -1 } } } ] }");
                var panel = (FamilyInstance)run.Host.ActiveDocument.GetElement(new ElementId(6));
                Assert.Equal(Result.Succeeded, run.Command("zalrator.WireInConduit.Revit.Command.Private.CommandElectricalEquipmentUpdate"));
                Assert.Equal("220/380 Wye", ((ElectricalEquipment)panel.MEPModel).DistributionSystem.Name);
            }
        }

        /// <summary>CommandElectricalVisible's grid (ElectricalHideController; its DataGridView is WPF, so the toggle the
        /// Space key and double click call is run): a circuit is hidden in the active view, then shown again.</summary>
        [Fact]
        public void HideControllerTogglesTheCircuitInTheActiveView()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""hide"", ""elements"": [
  { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"" },
  { ""id"": 7, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""1"" } ] }");
                var document = run.Host.ActiveDocument;
                var circuit = (ElectricalSystem)document.GetElement(new ElementId(7));
                var items = new[] { new ElectricalHideController.Model(circuit) };
                using (var transaction = new Transaction(document, "hide"))
                {
                    transaction.Start();
                    ElectricalHideController.ToggleHiddenItems(items);
                    Assert.True(circuit.IsHidden(document.ActiveView));
                    Assert.True(new ElectricalHideController.Model(circuit).Hidden);
                    ElectricalHideController.ToggleHiddenItems(items);
                    transaction.Commit();
                }
                Assert.False(items[0].Hidden);
                Assert.False(circuit.IsHidden(document.ActiveView));
            }
        }
    }
}