using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Revit.Command;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class StartTests
    {
        const string Manifest = "zalrator.WireInConduit.addin";
        const string Commands = "zalrator.WireInConduit.Revit.Command.Private.";
        const string Model = @"{ ""title"": ""start"", ""activeView"": 2, ""elements"": [
            {""id"":2,""class"":""ViewPlan"",""name"":""Level 1""},
            {""id"":10,""class"":""FamilyInstance"",""name"":""P1"",""category"":""OST_ElectricalEquipment"",""location"":{""point"":[0,0,0]}},
            {""id"":30,""class"":""FamilyInstance"",""category"":""OST_LightingFixtures"",""location"":{""point"":[0,5,9]},""connectors"":[{""domain"":""DomainElectrical"",""systemType"":""PowerCircuit""}]},
            {""id"":41,""class"":""ElectricalSystem"",""category"":""OST_ElectricalCircuit"",""systemType"":""PowerCircuit"",""baseEquipment"":10,""elements"":[30]},
            {""id"":42,""class"":""ElectricalSystem"",""category"":""OST_ElectricalCircuit"",""systemType"":""PowerCircuit"",""elements"":[30]},
            {""id"":43,""class"":""MEPSystem"",""category"":""OST_SwitchSystem"",""elements"":[30]}]}";

        [Fact]
        public void TheHostReportsTheLoaderAndReachesEveryManifestCommand()
        {
            using (var run = new HostRun(Manifest))
            {
                run.Host.Startup();
                // under Mono the loader's GetTypes() meets the WPF types of the assembly: reported as a failed start
                Assert.Contains("Add-in zalrator.WireInConduit.App failed to start", run.Output.ToString());
                run.Model(Model);
                foreach (var command in run.Host.AddIns.Where(a => a.Type == "Command").Select(a => a.FullClassName))
                {
                    run.Command(command);
                    Assert.Contains($"Command {command}:", run.Output.ToString());
                }
            }
        }

        static string Printed(System.Action action)
        {
            var console = new System.IO.StringWriter();
            var previous = System.Console.Out;
            System.Console.SetOut(console);
            try { action(); }
            finally { System.Console.SetOut(previous); }
            return console.ToString();
        }

        [Fact]
        public void CommandErrorMessageIsReportedAndFails()
        {
            using (var run = new HostRun(Manifest))
            {
                var printed = Printed(() => Assert.Equal(Result.Failed, run.Command(Commands + "CommandErrorMessage")));
                Assert.Contains("[TaskDialog] WireInConduit: Test error message", printed);
            }
        }

        [Fact]
        public void CommandWireInConduitStopsAtTheLicenceCheck()
        {
            using (var run = new HostRun(Manifest))
            {
                // under Mono the Api's ApiController cannot load: the About balloon behind Api.Check() is never shown
                var printed = Printed(() => Assert.Equal(Result.Failed, run.Command("zalrator.WireInConduit.Revit.Command.CommandWireInConduit")));
                Assert.Contains("zalrator.WireInConduit.Api", printed);
                Assert.DoesNotContain("[Balloon]", printed);
            }
        }

        [Fact]
        public void CommandViewIsDependentPrintsTheActiveView()
        {
            using (var run = new HostRun(Manifest))
            {
                run.Model(Model);
                var printed = Printed(() => Assert.Equal(Result.Succeeded, run.Command(Commands + "CommandViewIsDependent")));
                Assert.StartsWith("2 Level 1", printed);
            }
        }

        [Fact]
        public void CommandElectricalEnabledTogglesTheElectricalDiscipline()
        {
            using (var run = new HostRun(Manifest))
            {
                run.Model(Model);
                var enabled = run.Host.Application.IsElectricalEnabled;
                Assert.Equal(Result.Succeeded, run.Command(Commands + "CommandElectricalEnabled"));
                Assert.Equal(!enabled, run.Host.Application.IsElectricalEnabled);
            }
        }

        static bool Available(HostRun run, IExternalCommandAvailability availability, params long[] ids)
        {
            run.Host.Select(ids);
            var categories = new CategorySet();
            foreach (var id in ids) categories.Insert(run.Host.ActiveDocument.GetElement(new ElementId(id)).Category);
            return availability.IsCommandAvailable(run.Host.UIApplication, categories);
        }

        [Fact]
        public void AvailabilityFollowsTheDocumentAndTheSingleSelectedSystem()
        {
            using (var run = new HostRun(Manifest))
            {
                Assert.False(new ButtonAvailableOnProjectEnv().IsCommandAvailable(run.Host.UIApplication, new CategorySet()));
                Assert.True(new ButtonAvailableAlways().IsCommandAvailable(run.Host.UIApplication, new CategorySet()));
                run.Model(Model);
                Assert.True(new ButtonAvailableOnProjectEnv().IsCommandAvailable(run.Host.UIApplication, new CategorySet()));

                Assert.True(Available(run, new SingleElectricalSystemWithPanelAvailability(), 41));
                Assert.False(Available(run, new SingleElectricalSystemWithPanelAvailability(), 42));
                Assert.False(Available(run, new SingleElectricalSystemCategoryAvailability(), 41, 10));
                Assert.True(Available(run, new SingleSwitchSystemCategoryAvailability(), 43));
                Assert.False(Available(run, new SingleSwitchSystemWithPanelAvailability(), 43));
                Assert.False(Available(run, new SingleSwitchSystemCategoryAvailability(), 41));
            }
        }
    }
}
