using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;
using ConduitMaterialApp = zalrator.ConduitMaterial.Revit.App;
using zalrator.ConduitMaterial.Services;
using zalrator.ConduitMaterial.Services.ExtensibleStorage;
using zalrator.ConduitMaterial.Services.Updaters;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.ConduitMaterial
{
    /// <summary>Sets up the four updaters as App.OnStartup does after its ribbon image, where WPF stops the App under Mono.</summary>
    public class UpdatersApp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            ConduitMaterialApp.RevitUpdaterBuilder
                .ConfigureUpdater<ConduitMaterialUpdater>()
                .ConfigureUpdater<ConduitTypeMaterialUpdater>()
                .ConfigureUpdater<CableTrayMaterialUpdater>()
                .ConfigureUpdater<CableTrayTypeMaterialUpdater>()
                .Initialize(application);
            return Result.Succeeded;
        }
        public Result OnShutdown(UIControlledApplication application) { ConduitMaterialApp.RevitUpdaterBuilder.Dispose(); return Result.Succeeded; }
    }

    public class ConduitMaterialTests
    {
        const string Command = "zalrator.ConduitMaterial.Revit.Commands.ConduitMaterialCommand";
        const string Addin = "zalrator.ConduitMaterial.addin";
        const string Guid = "2F6C1B7E-8D54-4A39-9E0B-3C7A5D1F9E20";

        // The material parameter bound to conduit and cable-tray types; materials Red (30) and Blue (31); conduit type
        // EMT (21, Red) and PVC (22, no material), cable-tray type Ladder (23, Blue); conduits 40 (EMT, along X), 41 (PVC)
        // and 42 (EMT, grouped); cable tray 43 (Ladder); a 3D view type (50).
        const string Model = @"{ ""elements"": [
            {""id"":10,""class"":""SharedParameterElement"",""name"":""Conduit Material"",""guid"":""" + Guid + @""",""spec"":""autodesk.spec.reference:material"",""group"":""autodesk.parameter.group:materials"",""binding"":{""type"":true,""categories"":[""OST_Conduit"",""OST_CableTray""]}},
            {""id"":30,""class"":""Material"",""category"":""OST_Materials"",""name"":""Red""},
            {""id"":31,""class"":""Material"",""category"":""OST_Materials"",""name"":""Blue""},
            {""id"":21,""class"":""ConduitType"",""category"":""OST_Conduit"",""name"":""EMT"",""parameters"":{""Conduit Material"":{""value"":{""id"":30},""storage"":""ElementId"",""guid"":""" + Guid + @"""}}},
            {""id"":22,""class"":""ConduitType"",""category"":""OST_Conduit"",""name"":""PVC"",""parameters"":{""Conduit Material"":{""value"":null,""storage"":""ElementId"",""guid"":""" + Guid + @"""}}},
            {""id"":23,""class"":""CableTrayType"",""category"":""OST_CableTray"",""name"":""Ladder"",""parameters"":{""Conduit Material"":{""value"":{""id"":31},""storage"":""ElementId"",""guid"":""" + Guid + @"""}}},
            {""id"":40,""class"":""Conduit"",""category"":""OST_Conduit"",""type"":21,""location"":{""curve"":[[0,0,0],[10,0,0]]},""parameters"":{""RBS_CONDUIT_DIAMETER_PARAM"":0.1}},
            {""id"":41,""class"":""Conduit"",""category"":""OST_Conduit"",""type"":22,""location"":{""curve"":[[0,5,0],[0,15,0]]},""parameters"":{""RBS_CONDUIT_DIAMETER_PARAM"":0.1},""paint"":{""1"":31}},
            {""id"":42,""class"":""Conduit"",""category"":""OST_Conduit"",""type"":21,""groupId"":99,""location"":{""curve"":[[0,0,5],[10,0,5]]},""parameters"":{""RBS_CONDUIT_DIAMETER_PARAM"":0.1}},
            {""id"":43,""class"":""CableTray"",""category"":""OST_CableTray"",""type"":23,""location"":{""curve"":[[0,-5,0],[10,-5,0]]},""parameters"":{""RBS_CABLETRAY_WIDTH_PARAM"":1.0,""RBS_CABLETRAY_HEIGHT_PARAM"":0.25}},
            {""id"":50,""class"":""ViewFamilyType"",""name"":""3D View"",""viewFamily"":""ThreeDimensional""}]}";

        /// <summary>The saved model's paint of the element: face number to material id.</summary>
        static JObject Paint(HostRun run, long id)
        {
            var file = Path.GetTempFileName();
            run.Host.Save(file);
            var element = JObject.Parse(File.ReadAllText(file))["elements"].First(e => (long)e["id"] == id);
            return element["paint"] as JObject ?? new JObject();
        }

        static long[] Materials(HostRun run, long id) => Paint(run, id).Properties().Select(p => (long)p.Value).ToArray();

        [Fact]
        public void AppPutsTheButtonOnTheRibbonThenFailsAtItsWpfImage()
        {
            using (var run = new HostRun(Addin))
            {
                run.Host.Startup();
                run.Model(Model);
                Assert.Contains("Add-in zalrator.ConduitMaterial.Revit.App failed to start", run.Output.ToString());
                Assert.Equal(Result.Succeeded, run.Host.Press("zalrator/ConduitMaterial/ConduitMaterialCommand", out _));
                Assert.True(new StorageService().GetData(run.Host.ActiveDocument).Conduit);
            }
        }

        /// <summary>Starts the updaters, switches updating on with the command, then commits the change and returns the saved paint of the element.</summary>
        static long[] Updated(long id, Func<Document, Element> change)
        {
            using (var run = new HostRun(Addin, "ConduitMaterialUpdaters.addin"))
            {
                run.Host.Startup();
                run.Model(Model);
                Assert.Equal(Result.Succeeded, run.Command(Command));
                var document = run.Host.ActiveDocument;
                using (var transaction = new Transaction(document, "change"))
                {
                    transaction.Start();
                    id = change(document)?.Id.Value ?? id;
                    transaction.Commit();
                }
                return Materials(run, id);
            }
        }

        static Element SetMaterial(Document document, long typeId, long materialId)
        {
            document.GetElement(new ElementId(typeId)).get_Parameter(new Guid(Guid)).Set(new ElementId(materialId));
            return null;
        }

        [Fact]
        public void ConduitMaterialUpdaterPaintsAnAddedConduitWithItsTypeMaterial() =>
            Assert.Equal(Enumerable.Repeat(30L, 6), Updated(0, d => Conduit.Create(d, new ElementId(21L), XYZ.Zero, new XYZ(0, 0, 8), ElementId.InvalidElementId)));

        [Fact]
        public void ConduitMaterialUpdaterRepaintsAConduitWhoseTypeChanges() =>
            Assert.Equal(Enumerable.Repeat(30L, 6), Updated(41, d => d.GetElement(new ElementId(41L)).ChangeTypeId(new ElementId(21L))));

        [Fact]
        public void ConduitTypeMaterialUpdaterRepaintsTheConduitsOfTheType() =>
            Assert.Equal(Enumerable.Repeat(31L, 6), Updated(41, d => SetMaterial(d, 22, 31)));

        [Fact]
        public void CableTrayMaterialUpdaterPaintsAnAddedCableTrayWithItsTypeMaterial() =>
            Assert.Equal(Enumerable.Repeat(31L, 6), Updated(0, d => CableTray.Create(d, new ElementId(23L), XYZ.Zero, new XYZ(5, 5, 0), ElementId.InvalidElementId)));

        [Fact]
        public void CableTrayTypeMaterialUpdaterRepaintsTheCableTraysOfTheType() =>
            Assert.Equal(Enumerable.Repeat(30L, 6), Updated(43, d => SetMaterial(d, 23, 30)));

        [Fact]
        public void UpdateConduitsPaintsEveryConduitWithItsTypeMaterialAndUnpaintsThoseWithout()
        {
            using (var run = new HostRun(Addin))
            {
                run.Model(Model);
                new ConduitMaterialController(run.Host.UIApplication).UpdateConduits();
                Assert.Equal(Enumerable.Repeat(30L, 6), Materials(run, 40));
                Assert.Empty(Materials(run, 41));
                Assert.Empty(Materials(run, 42));
                Assert.Empty(Materials(run, 43));
            }
        }

        [Fact]
        public void ConduitMaterialCommandCreatesTheParameterAndSwitchesUpdatingOnThenOff()
        {
            using (var run = new HostRun(Addin))
            {
                run.Model(@"{ ""elements"": [ {""id"":21,""class"":""ConduitType"",""category"":""OST_Conduit"",""name"":""EMT""} ] }");
                var document = run.Host.ActiveDocument;
                Assert.Equal(Result.Succeeded, run.Command(Command));
                Assert.True(new ConduitMaterialService().IsMaterialParameterExists(document));
                Assert.Equal(StorageType.ElementId, document.GetElement(new ElementId(21L)).get_Parameter(new System.Guid(Guid)).StorageType);
                var data = new StorageService().GetData(document);
                Assert.True(data.Conduit && data.CableTray);

                Assert.Equal(Result.Succeeded, run.Command(Command));
                data = new StorageService().GetData(document);
                Assert.False(data.Conduit || data.CableTray);
            }
        }

        [Fact]
        public void PaintAllPaintsTheSelectionWhiteCreatingTheMaterialOnce()
        {
            using (var run = new HostRun(Addin))
            {
                run.Model(Model);
                run.Host.Select(new long[] { 43 });
                var controller = new PaintController(new PaintService(), new MaterialService());
                controller.PaintAll(run.Host.UIApplication);
                controller.PaintAll(run.Host.UIApplication);
                var white = new FilteredElementCollector(run.Host.ActiveDocument).OfClass(typeof(Material)).Where(m => m.Name == "White").Single();
                Assert.Equal(Enumerable.Repeat(white.Id.Value, 6), Materials(run, 43));
            }
        }

        [Fact]
        public void Create3dViewMakesAFineIsometricViewLookingDown()
        {
            using (var run = new HostRun(Addin))
            {
                run.Model(Model);
                var document = run.Host.ActiveDocument;
                View view;
                using (var transaction = new Transaction(document, "3D"))
                {
                    transaction.Start();
                    view = new ViewService().Create3dView(document);
                    transaction.Commit();
                }
                Assert.IsType<View3D>(view);
                Assert.Equal(ViewDetailLevel.Fine, view.DetailLevel);
                Assert.True(view.ViewDirection.IsAlmostEqualTo(new XYZ(0, -1, 0)));
                Assert.True(view.UpDirection.IsAlmostEqualTo(XYZ.BasisZ));
            }
        }
    }
}
