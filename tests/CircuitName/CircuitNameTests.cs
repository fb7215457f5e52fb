using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.CircuitName.Controllers;
using zalrator.CircuitName.Models;
using zalrator.CircuitName.Revit.Commands;
using zalrator.CircuitName.Storages;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.CircuitName
{
    public class CircuitNameTests
    {
        const string Commands = "zalrator.CircuitName.Revit.Commands.";
        static readonly Guid CircuitName = new Guid("ACD44EFF-36F3-4F10-B273-0D4DE25E6B16");

        // Panel MDP (1) feeds panel LP1 (2, prefix "LP1", separator "-") through circuit 3; LP1 feeds two lighting
        // circuits (8 in slot 1, 9 in slot 3) and a power circuit (10 in slot 2); load classifications Lighting "L", Power "P".
        const string Model = @"{ ""title"": ""CircuitName"", ""elements"": [
            {""id"":1,""class"":""FamilyInstance"",""category"":""OST_ElectricalEquipment"",""name"":""MDP"",""parameters"":{""RBS_ELEC_PANEL_NAME"":""MDP"",""RBS_ELEC_CIRCUIT_PREFIX"":""Q"",""RBS_ELEC_CIRCUIT_PREFIX_SEPARATOR"":""-""}},
            {""id"":2,""class"":""FamilyInstance"",""category"":""OST_ElectricalEquipment"",""name"":""LP1"",""parameters"":{""RBS_ELEC_PANEL_NAME"":""LP1"",""RBS_ELEC_CIRCUIT_PREFIX"":""LP1"",""RBS_ELEC_CIRCUIT_PREFIX_SEPARATOR"":""-""}},
            {""id"":3,""class"":""ElectricalSystem"",""category"":""OST_ElectricalCircuit"",""baseEquipment"":1,""elements"":[2],""parameters"":{""RBS_ELEC_CIRCUIT_START_SLOT"":1}},
            {""id"":4,""class"":""FamilyInstance"",""category"":""OST_LightingFixtures""},
            {""id"":5,""class"":""FamilyInstance"",""category"":""OST_LightingFixtures""},
            {""id"":7,""class"":""FamilyInstance"",""category"":""OST_ElectricalFixtures""},
            {""id"":8,""class"":""ElectricalSystem"",""category"":""OST_ElectricalCircuit"",""baseEquipment"":2,""elements"":[4],""parameters"":{""RBS_ELEC_CIRCUIT_START_SLOT"":1,""RBS_ELEC_LOAD_CLASSIFICATION"":""Lighting""}},
            {""id"":9,""class"":""ElectricalSystem"",""category"":""OST_ElectricalCircuit"",""baseEquipment"":2,""elements"":[5],""parameters"":{""RBS_ELEC_CIRCUIT_START_SLOT"":3,""RBS_ELEC_LOAD_CLASSIFICATION"":""Lighting""}},
            {""id"":10,""class"":""ElectricalSystem"",""category"":""OST_ElectricalCircuit"",""baseEquipment"":2,""elements"":[7],""parameters"":{""RBS_ELEC_CIRCUIT_START_SLOT"":2,""RBS_ELEC_LOAD_CLASSIFICATION"":""Power""}},
            {""id"":11,""class"":""ElectricalLoadClassification"",""name"":""Lighting"",""abbreviation"":""L""},
            {""id"":12,""class"":""ElectricalLoadClassification"",""name"":""Power"",""abbreviation"":""P""}]}";

        static HostRun Start()
        {
            var run = new HostRun("zalrator.CircuitName.addin");
            run.Model(Model);
            return run;
        }

        static string Name(Document document, long id) => document.GetElement(new ElementId(id)).get_Parameter(CircuitName)?.AsString();

        [Fact]
        public void NamingRunNamesBranchCircuitsByPrefixAbbreviationAndNumberAndTheFeederByItsPanel()
        {
            using (var run = Start())
            {
                Assert.Equal(Result.Succeeded, run.Command(Commands + "CommandCircuitName"));
                var document = run.Host.ActiveDocument;
                Assert.Equal(new[] { "LP1", "LP1-L1", "LP1-L2", "LP1-P1" }, new long[] { 3, 8, 9, 10 }.Select(id => Name(document, id)));
                var scheme = CircuitNamingSchemeSettings.GetCircuitNamingSchemeSettings(document).CircuitNamingSchemeId;
                Assert.Equal("Circuit Name", document.GetElement(scheme).Name);
                Assert.Equal(CircuitNaming.ByProject, ((ElectricalEquipment)((FamilyInstance)document.GetElement(new ElementId(2))).MEPModel).GetCircuitNamingSchemeType());
            }
        }

        [Fact]
        public void ClearEmptiesEveryCircuitName()
        {
            using (var run = Start())
            {
                run.Command(Commands + "CommandCircuitName");
                Assert.Equal(Result.Succeeded, run.Command(Commands + "CommandCircuitNameClear"));
                Assert.All(new long[] { 3, 8, 9, 10 }, id => Assert.Equal("", Name(run.Host.ActiveDocument, id)));
            }
        }

        [Fact]
        public void SharedParameterIsCreatedOnCircuitsFoundAndDeleted()
        {
            using (var run = Start())
            {
                var controller = new SharedParameterController(run.Host.UIApplication);
                Assert.False(controller.Exists());
                controller.Create();
                Assert.True(controller.Exists());
                Assert.NotNull(run.Host.ActiveDocument.GetElement(new ElementId(8)).get_Parameter(CircuitName));
                controller.Delete();
                Assert.False(controller.Exists());
            }
        }

        [Fact]
        public void NamingSchemeNeedsTheParameterIsTheProjectDefaultAndIsDeleted()
        {
            using (var run = Start())
            {
                var document = run.Host.ActiveDocument;
                var controller = new CircuitNamingController(run.Host.UIApplication);
                controller.Create();
                Assert.Empty(new FilteredElementCollector(document).OfClass(typeof(CircuitNamingScheme)));
                new SharedParameterController(run.Host.UIApplication).Create();
                controller.Create();
                var scheme = new FilteredElementCollector(document).OfClass(typeof(CircuitNamingScheme)).Cast<CircuitNamingScheme>().Single();
                Assert.Equal(scheme.Id, CircuitNamingSchemeSettings.GetCircuitNamingSchemeSettings(document).CircuitNamingSchemeId);
                controller.Delete();
                Assert.Empty(new FilteredElementCollector(document).OfClass(typeof(CircuitNamingScheme)));
                Assert.Equal(ElementId.InvalidElementId, CircuitNamingSchemeSettings.GetCircuitNamingSchemeSettings(document).CircuitNamingSchemeId);
            }
        }

        [Fact]
        public void CategoryStorageSavesLoadsAndResets()
        {
            using (var run = Start())
            {
                var document = run.Host.ActiveDocument;
                var service = new CategoryStorageService();
                using (var transaction = new Transaction(document, "Storage"))
                {
                    transaction.Start();
                    var data = new CategoryStorageData();
                    data.SystemTypes[ElectricalSystemType.PowerCircuit] = "F";
                    service.Save(document, data);
                    Assert.Equal("F", service.Load(document).SystemTypes[ElectricalSystemType.PowerCircuit]);
                    service.Reset(document);
                    transaction.Commit();
                }
                Assert.Empty(service.Load(document).SystemTypes);
            }
        }

        [Fact]
        public void WindowEditsOfAbbreviationsAndNamingReachTheModelAndTheNames()
        {
            using (var run = Start())
            {
                var document = run.Host.ActiveDocument;
                var model = CommandCircuitNameView.CreateModel(document);
                var power = model.Classification.OfType<LoadClassificationModel>().Single(c => c.Name == "Power");
                var panel = model.Panel.Single(p => p.Name == "LP1");
                using (var transaction = new Transaction(document, "Edit"))
                {
                    transaction.Start();
                    model.Classification.OfType<SystemTypeClassificationModel>().Single(c => c.Name == "Power circuit").Abbreviation = "F";
                    power.Abbreviation = "";
                    panel.Naming = panel.Namings.Single(n => n.Name == "By project");
                    panel.Name = "LP2";
                    transaction.Commit();
                }
                Assert.Equal(".", ((ElectricalLoadClassification)document.GetElement(new ElementId(12))).Abbreviation);
                Assert.Equal("", power.Abbreviation);
                Assert.Equal("LP2", panel.Name);
                Assert.Equal(CircuitNaming.ByProject, ((ElectricalEquipment)((FamilyInstance)document.GetElement(new ElementId(2))).MEPModel).GetCircuitNamingSchemeType());
                run.Command(Commands + "CommandCircuitName");
                Assert.Equal("LP1-F1", Name(document, 10));
            }
        }

        [Fact]
        public void RibbonPanelsCommandMovesTheAuthorsPanelFirst()
        {
            using (var run = new HostRun("zalrator.CircuitName.addin"))
            {
                var ribbon = Autodesk.Windows.ComponentManager.Ribbon;
                var tab = ribbon.FindTab("zalrator");
                if (tab == null) ribbon.Tabs.Add(tab = new Autodesk.Windows.RibbonTab { Id = "zalrator", Title = "zalrator" });
                foreach (var name in new[] { "Other", "zalrator" })
                    tab.Panels.Add(new Autodesk.Windows.RibbonPanel { Source = new Autodesk.Windows.RibbonPanelSource { Id = "CustomCtrl_%zalrator%" + name } });
                Assert.Equal(Result.Succeeded, run.Command(Commands + "Test.RibbonPanelsCommand"));
                Assert.Equal("CustomCtrl_%zalrator%zalrator", tab.Panels[0].Source.Id);
            }
        }
    }
}
