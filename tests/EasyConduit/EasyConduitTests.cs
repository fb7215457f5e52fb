using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.EasyConduit
{
    public class EasyConduitTests
    {
        // A level, the EMT and PVC standards with their sizes, an elbow and a union, fitting angles 90 and 30, the EMT
        // conduit type (10), the PVC type (11) with no default fittings, "Project Units" (9, no category) and three boxes
        // with an open round conduit connector each: 20 points along X at the origin, 21 points back along -Y from
        // (10, 5, 0), 22 has its radius driven by its parameter "Conduit Radius" (7).
        internal const string Model = @"{ ""title"": ""EasyConduit"", ""elements"": [
            { ""id"": 1, ""class"": ""Level"", ""name"": ""Level 1"" },
            { ""id"": 2, ""class"": ""ElementType"", ""category"": ""OST_ConduitStandards"", ""name"": ""EMT"" },
            { ""id"": 6, ""class"": ""ElementType"", ""category"": ""OST_ConduitStandards"", ""name"": ""PVC"" },
            { ""id"": 3, ""class"": ""ConduitSizeSettings"", ""standards"": { ""EMT"": [[0.0656, 0.06, 0.07], [0.0984, 0.09, 0.1]], ""PVC"": [[0.0820, 0.08, 0.09]] } },
            { ""id"": 4, ""class"": ""FamilySymbol"", ""category"": ""OST_ConduitFitting"", ""name"": ""Elbow"" },
            { ""id"": 8, ""class"": ""FamilySymbol"", ""category"": ""OST_ConduitFitting"", ""name"": ""Union"" },
            { ""id"": 5, ""class"": ""ElectricalSetting"", ""fittingAngles"": [90, 30] },
            { ""id"": 9, ""class"": ""Element"", ""name"": ""Project Units"" },
            { ""id"": 7, ""class"": ""ParameterElement"", ""name"": ""Conduit Radius"", ""spec"": ""autodesk.spec.aec:length"", ""group"": """" },
            { ""id"": 10, ""class"": ""ConduitType"", ""category"": ""OST_Conduit"", ""name"": ""EMT"", ""parameters"": {
                ""RBS_CONDUIT_STANDARD_TYPE_PARAM"": { ""id"": 2 }, ""RBS_CURVETYPE_DEFAULT_ELBOW_PARAM"": { ""id"": 4 }, ""RBS_CURVETYPE_DEFAULT_UNION_PARAM"": { ""id"": 8 } } },
            { ""id"": 11, ""class"": ""ConduitType"", ""category"": ""OST_Conduit"", ""name"": ""PVC"", ""parameters"": { ""RBS_CONDUIT_STANDARD_TYPE_PARAM"": { ""id"": 6 } } },
            { ""id"": 20, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalFixtures"", ""name"": ""Box A"", ""level"": 1, ""location"": { ""point"": [0, 0, 0] },
              ""connectors"": [ { ""origin"": [0, 0, 0], ""direction"": [1, 0, 0], ""shape"": ""Round"", ""radius"": 0.02 } ] },
            { ""id"": 21, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalFixtures"", ""name"": ""Box B"", ""level"": 1, ""location"": { ""point"": [10, 5, 0] },
              ""connectors"": [ { ""origin"": [10, 5, 0], ""direction"": [0, -1, 0], ""shape"": ""Round"", ""radius"": 0.02 } ] },
            { ""id"": 22, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalFixtures"", ""name"": ""Box C"", ""level"": 1, ""location"": { ""point"": [0, 9, 0] },
              ""parameters"": { ""Conduit Radius"": 0.02 },
              ""connectors"": [ { ""origin"": [0, 9, 0], ""direction"": [0, 0, 1], ""shape"": ""Round"", ""associated"": { ""CONNECTOR_RADIUS"": 7 } } ] } ] }";

        static Element Get(Document document, long id) => document.GetElement(new ElementId(id));
        static Connector ConnectorOf(Document document, long id) => ((FamilyInstance)Get(document, id)).MEPModel.ConnectorManager.Lookup(0);
        static List<Conduit> Conduits(Document document) => new FilteredElementCollector(document).OfClass(typeof(Conduit)).Cast<Conduit>().ToList();

        /// <summary>Runs a development command of the manifest on the model with a selection; returns what it printed.</summary>
        static string Command(string name, Action<Document> assert, params long[] select)
        {
            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            try
            {
                using (var run = new HostRun("jalviNo.addin"))
                {
                    run.Model(Model);
                    run.Host.Select(select);
                    Assert.Equal(Result.Succeeded, run.Command(name));
                    assert(run.Host.ActiveDocument);
                }
            }
            finally { Console.SetOut(previous); }
            return console.ToString();
        }

        [Fact]
        public void EngineConnectsTheSelectionWithConduitsOfTheTypeAndSizeAndAnElbow()
        {
            using (var run = new HostRun("jalviNo.addin"))
            {
                run.Model(Model);
                var document = run.Host.ActiveDocument;
                run.Host.Select(new long[] { 20, 21 });

                new jalviNo.EasyConduit(run.Host.UIApplication).AutoConnectWithConduitTypeId(new ElementId(10), 0.0984);

                var conduits = new FilteredElementCollector(document).OfClass(typeof(Conduit)).Cast<Conduit>().ToList();
                Assert.Equal(2, conduits.Count);
                Assert.All(conduits, c => { Assert.Equal(10, c.GetTypeId().Value); Assert.Equal(0.0984, c.Diameter); Assert.Equal(1, c.LevelId.Value); });
                var elbow = Assert.Single(new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_ConduitFitting).WhereElementIsNotElementType());
                Assert.Equal(4, elbow.GetTypeId().Value);
                foreach (var id in new[] { 20, 21 })
                {
                    var connector = ((FamilyInstance)document.GetElement(new ElementId(id))).MEPModel.ConnectorManager.Lookup(0);
                    Assert.True(connector.IsConnected);
                    Assert.Equal(0.0492, connector.Radius, 6);
                }
            }
        }
    

        [Theory]
        [InlineData("[10, 3, 0]", 3, 2)]
        [InlineData("[10, 0, 0]", 1, 0)]
        public void EngineRunsAZBetweenFacingConnectorsSideBySideAndStraightWhenInLine(string boxB, int conduits, int elbows)
        {
            using (var run = new HostRun("jalviNo.addin"))
            {
                run.Model(Model.Replace(@"""origin"": [10, 5, 0], ""direction"": [0, -1, 0]", $@"""origin"": {boxB}, ""direction"": [-1, 0, 0]"));
                var document = run.Host.ActiveDocument;
                run.Host.Select(new long[] { 20, 21 });
                new jalviNo.EasyConduit(run.Host.UIApplication).AutoConnectWithConduitTypeId(new ElementId(10), 0.0656);
                Assert.Equal(conduits, Conduits(document).Count);
                Assert.Equal(elbows, new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_ConduitFitting).WhereElementIsNotElementType().Count());
                Assert.True(ConnectorOf(document, 21).IsConnected);
            }
        }

        [Theory]
        [InlineData(20, 21, 22)]
        [InlineData(22, 21, 20)]
        public void EngineRunsLeaveEachConnectorAlongItsDirectionWhateverTheOrderAndSkipATouchingPair(long first, long second, long third)
        {
            // B (21) behind A, both pointing +X: a U out of A and into B; C (22) touches A and has no run to B.
            using (var run = new HostRun("jalviNo.addin"))
            {
                run.Model(Model.Replace(@"""origin"": [10, 5, 0], ""direction"": [0, -1, 0]", @"""origin"": [-10, 5, 0], ""direction"": [1, 0, 0]")
                    .Replace(@"""origin"": [0, 9, 0], ""direction"": [0, 0, 1]", @"""origin"": [0, 0, 0], ""direction"": [0, -1, 0]"));
                var document = run.Host.ActiveDocument;
                run.Host.Select(new[] { first, second, third });
                new jalviNo.EasyConduit(run.Host.UIApplication).AutoConnectWithConduitTypeId(new ElementId(10), 0.0656);
                Assert.Equal(new[] { "(-10,5)-(2.4344,5)", "(0,0)-(2.4344,0)", "(2.5,0.0656)-(2.5,4.9344)" }, Conduits(document)
                    .Select(c => string.Join("-", new[] { 0, 1 }.Select(i => ((LocationCurve)c.Location).Curve.GetEndPoint(i)).Select(p => $"({Math.Round(p.X, 4)},{Math.Round(p.Y, 4)})").OrderBy(p => p, StringComparer.Ordinal))).OrderBy(l => l, StringComparer.Ordinal));
                Assert.Equal(2, new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_ConduitFitting).WhereElementIsNotElementType().Count());
                Assert.False(ConnectorOf(document, 22).IsConnected);
                foreach (var connector in new[] { 20, 21 }.Select(id => ConnectorOf(document, id)))
                {
                    var curve = ((LocationCurve)connector.AllRefs.Cast<Connector>().Single().Owner.Location).Curve;
                    var far = curve.GetEndPoint(0).IsAlmostEqualTo(connector.Origin) ? curve.GetEndPoint(1) : curve.GetEndPoint(0);
                    Assert.True((far - connector.Origin).Normalize().IsAlmostEqualTo(connector.CoordinateSystem.BasisZ));
                }
            }
        }

        [Fact]
        public void CreateConduitsInConnectorStartsAConduitOnEachOpenConnector() => Command("jalviNo.Revit.Command.CTesteCreateConduitsInConnector", document =>
        {
            var conduit = Assert.Single(Conduits(document));
            Assert.True(ConnectorOf(document, 20).IsConnectedTo(conduit.ConnectorManager.Lookup(0)));
            Assert.Equal(0.2, ((LocationCurve)conduit.Location).Curve.Length, 9);
        }, 20);

        [Fact]
        public void ConduitCreateMakesAConduitOfTheFirstConduitsTypeAndLevel()
        {
            using (var run = new HostRun("jalviNo.addin"))
            {
                run.Model(Model);
                run.Host.Select(new long[] { 21 });
                Assert.Equal(Result.Succeeded, run.Command("jalviNo.Revit.Command.CTesteCreateConduitsInConnector"));
                Assert.Equal(Result.Succeeded, run.Command("jalviNo.Revit.Command.CTesteConduitCreate"));
                Assert.Contains(Conduits(run.Host.ActiveDocument), c => ((LocationCurve)c.Location).Curve.Length == 10 && c.GetTypeId().Value == 10 && c.LevelId.Value == 1);
            }
        }

        [Fact]
        public void TesteSetsTheFamilyParameterThatDrivesTheConnectorRadius() => Command("jalviNo.Revit.Command.CTeste", document =>
        {
            Assert.Equal(0.1, Get(document, 22).LookupParameter("Conduit Radius").AsDouble());
            Assert.Equal(0.1, ConnectorOf(document, 22).Radius);
            Assert.Equal(0.02, ConnectorOf(document, 20).Radius);
        }, 20, 22);

        [Fact]
        public void ConnectorShowPrintsThePickedElementsConduitConnectors()
        {
            using (var run = new HostRun("jalviNo.addin"))
            {
                run.Model(Model);
                run.Host.Pick(new long[] { 21 });
                var console = new StringWriter();
                var previous = Console.Out;
                Console.SetOut(console);
                try { Assert.Equal(Result.Succeeded, run.Command("jalviNo.Revit.Command.CTesteConnectorShow")); }
                finally { Console.SetOut(previous); }
                Assert.Contains("21 (10.0000,5.0000,0.0000)", console.ToString());
            }
        }

        [Fact]
        public void ConnectorSetValueGrowsRoundConnectors() => Command("jalviNo.Revit.Command.CommandConnectorSetValue", document => Assert.Equal(0.07, ConnectorOf(document, 21).Radius, 9), 21);

        [Fact]
        public void UnionLenghtPrintsTheUnionAndElbowConnectorsAndLeavesNoConduit()
        {
            var output = Command("jalviNo.Revit.Command.CommandUnionLenght", document => Assert.Empty(Conduits(document)));
            Assert.Contains("Union EMT", output);
            Assert.Contains("Elbow EMT", output);
            Assert.DoesNotContain("PVC", output);
            Assert.Contains("\t(-0.065600000, 0.000000000, 0.000000000)", output);
        }

        [Fact]
        public void ProjectUnitPrintsTheUncategorizedProjectUnits() =>
            Assert.EndsWith("[9]\tProject Units\t\n1", Command("jalviNo.Revit.Command.Tests.CommandProjectUnit", document => { }).Trim().Replace("\r", ""));

        [Fact]
        public void FittingAnglesProbesOnlyTheElbowsTheSettingAllows()
        {
            Command("jalviNo.Revit.Command.Tests.CommandFittingAngles", document =>
            {
                Assert.Empty(Conduits(document));
                using (var transaction = new Transaction(document, "Angles"))
                {
                    transaction.Start();
                    Assert.Equal(new double[] { 30, 90 }, new jalviNo.Services.ConduitFittingService().GetElbowAngles(document, (ConduitType)Get(document, 10)));
                }
            });
        }

        [Fact]
        public void ConduitTypeCommandsChangeStandardDuplicateAndRename()
        {
            Command("jalviNo.Revit.Command.Tests.CommandChangeConduitStandards", document => Assert.Equal(6, Get(document, 10).get_Parameter(BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM).AsElementId().Value));
            Command("jalviNo.Revit.Command.Tests.CommandDuplicateConduitType", document =>
                Assert.Contains(new FilteredElementCollector(document).OfClass(typeof(ConduitType)), t => t.Id.Value != 10 && t.Name.StartsWith("EMT ") && t.get_Parameter(BuiltInParameter.CONDUIT_STANDARD_PARAM).AsElementId().Value == 2));
            Command("jalviNo.Revit.Command.Tests.CommandRenameConduitType", document => Assert.StartsWith("EMT ", Get(document, 10).Name));
            Command("jalviNo.Revit.Command.Tests.CommandRenameConduitTypeRollBack", document => Assert.Equal("EMT", Get(document, 10).Name));
        }

        [Fact]
        public void ConduitSizeSettingsRemovesTheSmallestSizeOfEachStandard() => Command("jalviNo.Revit.Command.Tests.CommandConduitSizeSettings", document =>
        {
            var settings = ConduitSizeSettings.GetConduitSizeSettings(document);
            Assert.Equal(new[] { 0.0984 }, settings.First(s => s.Key == "EMT").Value.Select(v => v.NominalDiameter));
            Assert.Equal(1, settings.GetSizeCount("PVC"));
        });


        [Fact]
        public void UpdaterSizesANestedConnectorToItsConduitAndTheWpfAppIsReported()
        {
            // A panel (30) with a nested box (31, "RBS_CALCULATED_SIZE") whose round connector is joined to a conduit (40).
            const string nested = @"{ ""title"": ""Nested"", ""elements"": [
                { ""id"": 10, ""class"": ""ConduitType"", ""category"": ""OST_Conduit"", ""name"": ""EMT"" },
                { ""id"": 30, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""Panel"" },
                { ""id"": 31, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalFixtures"", ""name"": ""Box"", ""superComponent"": 30,
                  ""parameters"": { ""RBS_CALCULATED_SIZE"": ""20 mm"" },
                  ""connectors"": [ { ""origin"": [0, 0, 0], ""direction"": [1, 0, 0], ""shape"": ""Round"", ""radius"": 0.02, ""refs"": [[40, 0]] } ] },
                { ""id"": 40, ""class"": ""Conduit"", ""category"": ""OST_Conduit"", ""type"": 10, ""location"": { ""curve"": [[0, 0, 0], [5, 0, 0]] },
                  ""parameters"": { ""RBS_CONDUIT_DIAMETER_PARAM"": 0.0984 } } ] }";
            using (var run = new HostRun("jalviNo.addin"))
            {
                run.Host.Startup();
                Assert.Contains("Add-in jalviNo.Revit.App failed to start:", run.Output.ToString());
                run.Model(nested);
                var document = run.Host.ActiveDocument;
                using (var transaction = new Transaction(document, "Edit"))
                {
                    transaction.Start();
                    Get(document, 31).LookupParameter("RBS_CALCULATED_SIZE").Set("25 mm");
                    transaction.Commit();
                }
                Assert.Equal(0.0492, ConnectorOf(document, 31).Radius, 9);
            }
        }


        [Fact]
        public void ConnectTeesPlacesTheTypesTeeWhereEachConduitEndsOnTheTrayAndSplitsTheTray()
        {
            // A cable tray (60) along X whose type (50) gets the "Tee Conduit" parameter naming the tee (51), and two conduits
            // (40, 41) along Y that end inside the tray; the tee's connectors: round back along -Y, rectangular along the tray.
            const string trays = @"{ ""title"": ""Trays"", ""elements"": [
                { ""id"": 10, ""class"": ""ConduitType"", ""category"": ""OST_Conduit"", ""name"": ""EMT"" },
                { ""id"": 50, ""class"": ""CableTrayType"", ""category"": ""OST_CableTray"", ""name"": ""Ladder"" },
                { ""id"": 52, ""class"": ""Family"", ""name"": ""Tap"" },
                { ""id"": 51, ""class"": ""FamilySymbol"", ""category"": ""OST_CableTrayFitting"", ""name"": ""Tee"", ""family"": 52, ""connectors"": [
                  { ""origin"": [0, -0.25, 0], ""direction"": [0, -1, 0], ""shape"": ""Round"" },
                  { ""origin"": [-0.5, 0, 0], ""direction"": [-1, 0, 0], ""shape"": ""Rectangular"" },
                  { ""origin"": [0.5, 0, 0], ""direction"": [1, 0, 0], ""shape"": ""Rectangular"" } ] },
                { ""id"": 60, ""class"": ""CableTray"", ""category"": ""OST_CableTray"", ""type"": 50, ""location"": { ""curve"": [[0, 0, 0], [20, 0, 0]] },
                  ""parameters"": { ""RBS_CABLETRAY_WIDTH_PARAM"": 1.0, ""RBS_CABLETRAY_HEIGHT_PARAM"": 0.25 } },
                { ""id"": 40, ""class"": ""Conduit"", ""category"": ""OST_Conduit"", ""type"": 10, ""location"": { ""curve"": [[10, -5, 0], [10, -0.4, 0]] },
                  ""parameters"": { ""RBS_CONDUIT_DIAMETER_PARAM"": 0.0984 } },
                { ""id"": 41, ""class"": ""Conduit"", ""category"": ""OST_Conduit"", ""type"": 10, ""location"": { ""curve"": [[15, -5, 0], [15, -0.4, 0]] },
                  ""parameters"": { ""RBS_CONDUIT_DIAMETER_PARAM"": 0.0984 } } ] }";
            using (var run = new HostRun("jalviNo.addin"))
            {
                run.Model(trays);
                var document = run.Host.ActiveDocument;
                CableTrayConduit.AppCableTrayConduit.CreateParameter(run.Host.UIApplication);
                Assert.True(CableTrayConduit.AppCableTrayConduit.ExistsParameter(run.Host.UIApplication));
                var connector = typeof(CableTrayConduit.AppCableTrayConduit).Assembly.GetType("CableTrayConduit.ConduitTeeConnector");
                using (var transaction = new Transaction(document, "Tee"))
                {
                    transaction.Start();
                    Get(document, 50).LookupParameter("Tee Conduit").Set("Tee");
                    connector.GetMethod("ConnectTees").Invoke(Activator.CreateInstance(connector), new object[] { document, new[] { new ElementId(60) } });
                    transaction.Commit();
                }
                run.Host.Idle();

                var tees = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
                Assert.Equal(new long[] { 51, 51 }, tees.Select(t => t.GetTypeId().Value));
                var trayLines = new FilteredElementCollector(document).OfClass(typeof(CableTray)).Select(t => ((LocationCurve)t.Location).Curve).ToList();
                Assert.Equal(new[] { 9.5, 4, 4.5 }, trayLines.Select(c => Math.Round(c.Length, 9)));
                Assert.All(tees.SelectMany(t => t.MEPModel.ConnectorManager.Connectors.Cast<Connector>()), c => Assert.True(c.IsConnected));
                foreach (var (id, x) in new[] { (40L, 10.0), (41L, 15.0) })
                {
                    var end = ((Conduit)Get(document, id)).ConnectorManager.Lookup(1);
                    Assert.True(end.Origin.IsAlmostEqualTo(new XYZ(x, -0.25, 0)));
                    var teeConnector = end.AllRefs.Cast<Connector>().Single();
                    Assert.Contains(teeConnector.Owner.Id, tees.Select(t => t.Id));
                    Assert.Equal(0.0492, teeConnector.Radius, 9);
                }
            }
        }
}
}
