using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.Async;
using zalrator.SuperDimension.Controllers;
using zalrator.SuperDimension.Models;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.SuperDimension
{
    public class SuperDimensionTests
    {
        const string Commands = "zalrator.SuperDimension.Revit.Commands.Private.";

        // A plan view; a wall along Y at x=0 (0.5 thick, 20 long); grids at x=10 and x=30; a 2 x 4 box instance
        // at (15,5); a wall at x=40; a conduit-like MEP curve along X at y=-10; two linear dimension types.
        const string Model = @"{ ""title"": ""SuperDimension"", ""activeView"": 2, ""elements"": [
            {""id"":2,""class"":""ViewPlan"",""name"":""Plan""},
            {""id"":3,""class"":""DimensionType"",""name"":""Linear A"",""styleType"":""Linear""},
            {""id"":4,""class"":""DimensionType"",""name"":""Linear B"",""styleType"":""Linear""},
            {""id"":5,""class"":""Wall"",""category"":""OST_Walls"",""location"":{""curve"":[[0,0,0],[0,20,0]]},""width"":0.5},
            {""id"":6,""class"":""Grid"",""category"":""OST_Grids"",""curve"":[[10,-5,0],[10,25,0]]},
            {""id"":7,""class"":""Grid"",""category"":""OST_Grids"",""curve"":[[30,-5,0],[30,25,0]]},
            {""id"":8,""class"":""FamilyInstance"",""category"":""OST_GenericModel"",""location"":{""point"":[15,5,0]},""box"":{""min"":[-1,-2,0],""max"":[1,2,3]}},
            {""id"":9,""class"":""ViewFamilyType"",""name"":""3D"",""viewFamily"":""ThreeDimensional""},
            {""id"":10,""class"":""Wall"",""category"":""OST_Walls"",""location"":{""curve"":[[40,0,0],[40,20,0]]},""width"":0.5},
            {""id"":11,""class"":""MEPCurve"",""location"":{""curve"":[[0,-10,0],[20,-10,0]]}}]}";

        static Dimension[] Run(string command, params long[] ids) => Run(out _, command, ids);

        static Dimension[] Run(out Document document, string command, params long[] ids)
        {
            using (var run = new HostRun("zalrator.SuperDimension.addin"))
            {
                run.Model(Model);
                run.Host.Select(ids);
                Assert.Equal(Result.Succeeded, run.Command(Commands + command));
                document = run.Host.ActiveDocument;
                return new FilteredElementCollector(document).OfClass(typeof(Dimension)).Cast<Dimension>().ToArray();
            }
        }

        static double[] Values(Dimension[] dimensions) => dimensions.Where(d => d.Value.HasValue).Select(d => Math.Round(d.Value.Value, 6)).OrderBy(v => v).ToArray();

        static double[] Segments(Dimension dimension) => dimension.Segments.Select(s => Math.Round(s.Value.Value, 6)).ToArray();

        [Fact]
        public void CommandShowDimensionsTheEdgesOfAnInstanceOncePerDirectionAndLeavesNoProbes()
        {
            var dimensions = Run(out var document, "CommandShow", 8);
            Assert.Equal(new[] { 2.0, 4.0 }, Values(dimensions));
            Assert.Empty(new FilteredElementCollector(document).OfClass(typeof(ModelCurve)));
        }

        [Fact]
        public void CommandFaceReferencesDimensionsWallFacesAndSkipsFacesParallelToTheView()
        {
            Assert.Equal(new[] { 0.5, 20.0 }, Values(Run("CommandFaceReferences", 5, 8)));
        }

        [Fact]
        public void CommandLineReferencesChainsGridsAndWallFacesInOneDimension()
        {
            var dimensions = Run("CommandLineReferences", 6, 7, 5);
            Assert.Contains(dimensions, d => Segments(d).SequenceEqual(new[] { 0.5, 9.75, 20.0 }));
            Assert.Equal(new[] { 20.0 }, Values(dimensions));
        }

        [Fact]
        public void CommandLineCurveReferenceChainsMepCurvesWithInstanceSymbolFaces()
        {
            var dimensions = Run("CommandLineCurveReference", 8, 11);
            Assert.Contains(dimensions, d => Segments(d).SequenceEqual(new[] { 4.0, 13.0 }));
            Assert.Equal(new[] { 2.0 }, Values(dimensions));
        }

        [Fact]
        public void CommandSurfaceReferenceDimensionsStableSurfacesThenRedimensionsSelectedDimensions()
        {
            using (var run = new HostRun("zalrator.SuperDimension.addin"))
            {
                run.Model(Model);
                run.Host.Select(new long[] { 8 });
                Assert.Equal(Result.Succeeded, run.Command(Commands + "CommandSurfaceReference"));
                var first = new FilteredElementCollector(run.Host.ActiveDocument).OfClass(typeof(Dimension)).Cast<Dimension>().Single();
                Assert.Equal(2.0, first.Value.Value, 6);
                Assert.Equal(new[] { ":1:SURFACE", ":2:SURFACE" }, first.References.Select(r => r.ConvertToStableRepresentation(run.Host.ActiveDocument).Substring(r.ConvertToStableRepresentation(run.Host.ActiveDocument).IndexOf(':'))));
                run.Host.Select(new[] { first.Id.Value });
                Assert.Equal(Result.Succeeded, run.Command(Commands + "CommandSurfaceReference"));
                Assert.Equal(new[] { 2.0, 2.0 }, Values(new FilteredElementCollector(run.Host.ActiveDocument).OfClass(typeof(Dimension)).Cast<Dimension>().ToArray()));
            }
        }

        [Fact]
        public void CommandGridDimensionsTheSelectedGrids()
        {
            Assert.Equal(new[] { 20.0 }, Values(Run("CommandGrid", 6, 7)));
        }

        [Fact]
        public void CommandLocationCurveDimensionsTheThicknessOfEachWall()
        {
            Assert.Equal(new[] { 0.5, 0.5 }, Values(Run("CommandLocationCurve", 5, 10)));
        }

        [Fact]
        public void CommandRayCastCreatesA3DViewAndReportsTheNearestWallAlongX()
        {
            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            Document document;
            try { Run(out document, "CommandRayCast", 8); }
            finally { Console.SetOut(previous); }
            Assert.Equal("24.75", console.ToString().Trim());
            Assert.Single(new FilteredElementCollector(document).OfClass(typeof(View3D)));
        }

        [Fact]
        public void HorizontalAndVerticalDimensionTheSelectionWithTheChosenType()
        {
            using (var run = new HostRun("zalrator.SuperDimension.addin"))
            {
                // One linear dimension type: the window lists it.
                run.Model(Model.Replace(@"{""id"":4,""class"":""DimensionType"",""name"":""Linear B"",""styleType"":""Linear""},", ""));
                run.Host.Select(new long[] { 8 });
                RevitTask.Initialize();
                var types = RevitTaskDimension.SelectDimensionTypes();
                run.Host.Idle();
                var type = Assert.Single(types.Result);
                RevitTaskDimension.SetDimensionType(new DimensionTypeModel(type));
                var horizontal = RevitTaskDimension.ExecuteHorizontal();
                run.Host.Idle();
                Assert.True(horizontal.Result);
                var vertical = RevitTaskDimension.ExecuteVertical();
                run.Host.Idle();
                Assert.True(vertical.Result);
                var dimensions = new FilteredElementCollector(run.Host.ActiveDocument).OfClass(typeof(Dimension)).Cast<Dimension>().ToList();
                Assert.Equal(new[] { 2.0, 4.0 }, dimensions.Select(d => d.Value.Value));
                Assert.All(dimensions, d => Assert.Equal(type.Id, d.GetTypeId()));
                Assert.True(dimensions[0].Curve is Line h && h.Direction.CrossProduct(XYZ.BasisX).IsZeroLength());
                Assert.True(dimensions[1].Curve is Line v && v.Direction.CrossProduct(XYZ.BasisY).IsZeroLength());

                // No type chosen (the window then closes): nothing is dimensioned.
                RevitTaskDimension.SetDimensionType(null);
                var none = RevitTaskDimension.ExecuteHorizontal();
                run.Host.Idle();
                Assert.False(none.Result);
                Assert.Equal(2, new FilteredElementCollector(run.Host.ActiveDocument).OfClass(typeof(Dimension)).Count());
            }
        }
        [Fact]
        public void HorizontalDimensionsTheSelectionInA3DViewWithoutAWorkPlane()
        {
            using (var run = new HostRun("zalrator.SuperDimension.addin"))
            {
                run.Model(Model.Replace(@"{""id"":2,""class"":""ViewPlan"",""name"":""Plan""}", @"{""id"":2,""class"":""View3D"",""name"":""Top""}"));
                var document = run.Host.ActiveDocument;
                using (var transaction = new Transaction(document, "Top"))
                {
                    transaction.Start();
                    ((View3D)document.GetElement(new ElementId(2))).SetOrientation(new ViewOrientation3D(new XYZ(0, 0, 10), XYZ.BasisY, -XYZ.BasisZ));
                    transaction.Commit();
                }
                run.Host.Select(new long[] { 8 });
                RevitTask.Initialize();
                RevitTaskDimension.SetDimensionType(new DimensionTypeModel((DimensionType)document.GetElement(new ElementId(3))));
                var horizontal = RevitTaskDimension.ExecuteHorizontal();
                run.Host.Idle();
                Assert.True(horizontal.Result);
                Assert.Equal(new[] { 2.0 }, Values(new FilteredElementCollector(document).OfClass(typeof(Dimension)).Cast<Dimension>().ToArray()));
            }
        }

        [Fact]
        public void LoaderThatCannotLoadWpfUnderMonoIsReportedAndTheManifestCommandsStillRun()
        {
            using (var run = new HostRun("zalrator.SuperDimension.addin"))
            {
                run.Host.Startup();
                // The loader lists the assembly's types, among them the WPF window MainView: Mono has no PresentationFramework.
                Assert.Contains("Add-in zalrator.SuperDimension.App failed to start: ReflectionTypeLoadException", run.Output.ToString());
                run.Model(Model);
                run.Host.Select(new long[] { 6, 7 });
                Assert.Equal(Result.Succeeded, run.Command(Commands + "CommandGrid"));
                Assert.Single(new FilteredElementCollector(run.Host.ActiveDocument).OfClass(typeof(Dimension)));
            }
        }
    }
}
