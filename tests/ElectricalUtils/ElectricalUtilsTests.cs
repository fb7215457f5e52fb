using System.Collections;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.ElectricalUtils
{
    public class ElectricalUtilsTests
    {
        const string Tests = "zalrator.ElectricalUtils.Revit.Commands.Tests.";
        const string Actions = "zalrator.ElectricalUtils.Revit.Commands.";

        // A power panel (10) at the origin, data panels 11 and 12; data devices 20, 21, 22 along X; lighting fixtures
        // 30, 31, 32 with power connectors; data circuits 40 (20) and 42 (21) on panel 11; power circuit 41 (30, 32) on panel 10;
        // switch system 43 (30).
        const string Model = @"{ ""title"": ""Electrical"", ""elements"": [
            {""id"":1,""class"":""Family"",""name"":""Panel"",""parameters"":{""FAMILY_CONTENT_PART_TYPE"":15}},
            {""id"":2,""class"":""FamilySymbol"",""name"":""400A"",""family"":1,""category"":""OST_ElectricalEquipment""},
            {""id"":3,""class"":""Family"",""name"":""Data Panel"",""parameters"":{""FAMILY_CONTENT_PART_TYPE"":18}},
            {""id"":4,""class"":""FamilySymbol"",""name"":""Rack"",""family"":3,""category"":""OST_ElectricalEquipment""},
            {""id"":10,""class"":""FamilyInstance"",""type"":2,""name"":""P1"",""category"":""OST_ElectricalEquipment"",""location"":{""point"":[0,0,0]}},
            {""id"":11,""class"":""FamilyInstance"",""type"":4,""name"":""D1"",""category"":""OST_ElectricalEquipment"",""location"":{""point"":[0,10,0]}},
            {""id"":12,""class"":""FamilyInstance"",""type"":4,""name"":""D2"",""category"":""OST_ElectricalEquipment"",""location"":{""point"":[0,20,0]}},
            {""id"":20,""class"":""FamilyInstance"",""category"":""OST_DataDevices"",""location"":{""point"":[5,0,0]},""connectors"":[{""domain"":""DomainElectrical"",""systemType"":""Data""}]},
            {""id"":21,""class"":""FamilyInstance"",""category"":""OST_DataDevices"",""location"":{""point"":[10,0,0]},""connectors"":[{""domain"":""DomainElectrical"",""systemType"":""Data""}]},
            {""id"":22,""class"":""FamilyInstance"",""category"":""OST_DataDevices"",""location"":{""point"":[15,0,0]},""connectors"":[{""domain"":""DomainElectrical"",""systemType"":""Data""}]},
            {""id"":30,""class"":""FamilyInstance"",""category"":""OST_LightingFixtures"",""location"":{""point"":[0,5,9]},""connectors"":[{""domain"":""DomainElectrical"",""systemType"":""PowerCircuit""}]},
            {""id"":31,""class"":""FamilyInstance"",""category"":""OST_LightingFixtures"",""location"":{""point"":[5,5,9]},""connectors"":[{""domain"":""DomainElectrical"",""systemType"":""PowerCircuit""}]},
            {""id"":32,""class"":""FamilyInstance"",""category"":""OST_LightingFixtures"",""location"":{""point"":[10,5,9]},""connectors"":[{""domain"":""DomainElectrical"",""systemType"":""PowerCircuit""}]},
            {""id"":40,""class"":""ElectricalSystem"",""category"":""OST_ElectricalCircuit"",""systemType"":""Data"",""baseEquipment"":11,""elements"":[20]},
            {""id"":41,""class"":""ElectricalSystem"",""category"":""OST_ElectricalCircuit"",""systemType"":""PowerCircuit"",""baseEquipment"":10,""elements"":[30,32]},
            {""id"":42,""class"":""ElectricalSystem"",""category"":""OST_ElectricalCircuit"",""systemType"":""Data"",""baseEquipment"":11,""elements"":[21]},
            {""id"":43,""class"":""MEPSystem"",""category"":""OST_SwitchSystem"",""elements"":[30]}]}";

        static HostRun Start(params long[] selection)
        {
            var run = new HostRun("zalrator.ElectricalUtils.addin");
            run.Model(Model);
            run.Host.Select(selection);
            return run;
        }

        static ElectricalSystem[] Circuits(HostRun run, ElectricalSystemType type) =>
            new FilteredElementCollector(run.Host.ActiveDocument).OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>().Where(e => e.SystemType == type).ToArray();

        static long[] Ids(IEnumerable ids) => ids.Cast<object>().Select(e => e is Element element ? element.Id.Value : ((ElementId)e).Value).OrderBy(i => i).ToArray();

        static long[] Selection(HostRun run) => Ids(new UIDocument(run.Host.ActiveDocument).Selection.GetElementIds());

        [Fact]
        public void CommandElectricalSystemCreatesACircuitPerSystemTypeOnTheFirstSuitablePanelOrMovesExistingOnesToAPickedPanel()
        {
            using (var run = Start(22, 31))
            {
                Assert.Equal(Result.Succeeded, run.Command(Tests + "CommandElectricalSystem"));
                var data = Circuits(run, ElectricalSystemType.Data).Single(c => c.Id.Value > 42);
                Assert.Equal(new long[] { 22 }, Ids(data.Elements));
                Assert.Equal(11, data.BaseEquipment.Id.Value);
                var power = Circuits(run, ElectricalSystemType.PowerCircuit).Single(c => c.Id.Value != 41);
                Assert.Equal(new long[] { 31 }, Ids(power.Elements));
                Assert.Equal(10, power.BaseEquipment.Id.Value);

                run.Host.Select(new long[] { 20 });
                run.Host.Pick(new long[] { 12 });
                Assert.Equal(Result.Succeeded, run.Command(Tests + "CommandElectricalSystem"));
                Assert.Equal(12, ((ElectricalSystem)run.Host.ActiveDocument.GetElement(new ElementId(40))).BaseEquipment.Id.Value);
            }
        }

        [Fact]
        public void CreateDataCircuitTakesOnlyTheDevicesWithoutOneAndMovesCircuitsToAPickedPanelWhenAllHaveOne()
        {
            using (var run = Start(20, 22))
            {
                Assert.Equal(Result.Succeeded, run.Command(Actions + "CommandCreateData"));
                var created = Circuits(run, ElectricalSystemType.Data).Single(c => c.Id.Value > 42);
                Assert.Equal(new long[] { 22 }, Ids(created.Elements));
                Assert.Equal(11, created.BaseEquipment.Id.Value);

                run.Host.Pick(new long[] { 10, 12 });
                Assert.Equal(Result.Succeeded, run.Command(Actions + "CommandCreateData"));
                Assert.Equal(new[] { 11L, 12, 12 }, Circuits(run, ElectricalSystemType.Data).Select(c => c.BaseEquipment.Id.Value).OrderBy(i => i));
            }
        }

        [Fact]
        public void CircuitSelectAddsTheCircuitsOfTheSelection()
        {
            using (var run = Start(20, 30))
            {
                Assert.Equal(Result.Succeeded, run.Command(Actions + "CommandCircuitSelect"));
                Assert.Equal(new long[] { 20, 30, 40, 41, 43 }, Selection(run));
            }
        }

        [Fact]
        public void CircuitRemoveTakesTheElementOutAndDeletesCircuitsLeftEmptyAndItsSwitchSystem()
        {
            using (var run = Start(20, 30))
            {
                Assert.Equal(Result.Succeeded, run.Command(Actions + "CommandCircuitRemove"));
                var power = (ElectricalSystem)run.Host.ActiveDocument.GetElement(new ElementId(41));
                Assert.Equal(new long[] { 32 }, Ids(power.Elements));
                Assert.Equal(10, power.BaseEquipment.Id.Value);
                Assert.Null(run.Host.ActiveDocument.GetElement(new ElementId(40)));
                Assert.Null(run.Host.ActiveDocument.GetElement(new ElementId(43)));
            }
        }

        [Fact]
        public void CircuitReorderNumbersTheCircuitsOfAPanelByDistanceFromThePickedPoint()
        {
            using (var run = Start(40, 42))
            {
                run.Host.PickPoint(20, 0, 0);
                new zalrator.ElectricalUtils.Services.CircuitController(run.Host.UIApplication).CircuitReorder();
                var document = run.Host.ActiveDocument;
                Assert.Equal(new[] { 1, 2 }, new[] { 42, 40 }.Select(id => ((ElectricalSystem)document.GetElement(new ElementId(id))).StartSlot));
                Assert.Equal("1", ((ElectricalSystem)document.GetElement(new ElementId(42))).CircuitNumber);
            }
        }

        [Fact]
        public void HasPowerSelectsTheInstancesWithCircuitsAndNotHasPowerTheOthers()
        {
            using (var run = Start(30, 31))
            {
                Assert.Equal(Result.Succeeded, run.Command(Tests + "CommandHasPower"));
                Assert.Equal(new long[] { 30 }, Selection(run));
                run.Host.Select(new long[] { 30, 31 });
                Assert.Equal(Result.Succeeded, run.Command(Tests + "CommandNotHasPower"));
                Assert.Equal(new long[] { 31 }, Selection(run));
                run.Host.Select(new long[] { 31 });
                Assert.Equal(Result.Cancelled, run.Command(Tests + "CommandHasPower"));
            }
        }

        [Fact]
        public void CommandThemeSwitchesTheTheme()
        {
            using (var run = Start())
            {
                var theme = UIThemeManager.CurrentTheme;
                Assert.Equal(Result.Succeeded, run.Command(Tests + "CommandTheme"));
                Assert.NotEqual(theme, UIThemeManager.CurrentTheme);
            }
        }

        [Fact]
        public void CommandSaveResourcesWritesTheIcons()
        {
            using (var run = Start())
            {
                var file = Path.Combine(Path.GetTempPath(), "zalrator.ElectricalUtils", "Resources", "dark", "circuit_edit_16.png");
                File.Delete(file);
                Assert.Equal(Result.Succeeded, run.Command(Tests + "CommandSaveResources"));
                Assert.True(File.Exists(file));
            }
        }

        [Fact]
        public void CommandPostCommandPostsRevitsPowerCircuitCommand()
        {
            using (var run = Start())
            {
                Assert.Equal(Result.Succeeded, run.Command(Tests + "CommandPostCommand"));
                Assert.Contains("Posted command ID_RBS_CREATE_POWER_CIRCUIT", run.Output.ToString());
            }
        }
    }
}
