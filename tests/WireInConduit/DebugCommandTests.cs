using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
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
    }
}
