using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.EasyConduit
{
    public class EasyConduitTests
    {
        // A level, the EMT standard with two sizes, an elbow, the EMT conduit type (10) and two boxes (20, 21) with an
        // open round conduit connector each: 20 points along X at the origin, 21 points back along -Y from (10, 5, 0).
        internal const string Model = @"{ ""title"": ""EasyConduit"", ""elements"": [
            { ""id"": 1, ""class"": ""Level"", ""name"": ""Level 1"" },
            { ""id"": 2, ""class"": ""ElementType"", ""category"": ""OST_ConduitStandards"", ""name"": ""EMT"" },
            { ""id"": 3, ""class"": ""ConduitSizeSettings"", ""standards"": { ""EMT"": [[0.0656, 0.06, 0.07], [0.0984, 0.09, 0.1]] } },
            { ""id"": 4, ""class"": ""FamilySymbol"", ""category"": ""OST_ConduitFitting"", ""name"": ""Elbow"" },
            { ""id"": 5, ""class"": ""ElectricalSetting"", ""fittingAngles"": [90, 45] },
            { ""id"": 10, ""class"": ""ConduitType"", ""category"": ""OST_Conduit"", ""name"": ""EMT"", ""parameters"": {
                ""RBS_CONDUIT_STANDARD_TYPE_PARAM"": { ""id"": 2 }, ""RBS_CURVETYPE_DEFAULT_ELBOW_PARAM"": { ""id"": 4 } } },
            { ""id"": 20, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalFixtures"", ""name"": ""Box A"", ""level"": 1, ""location"": { ""point"": [0, 0, 0] },
              ""connectors"": [ { ""origin"": [0, 0, 0], ""direction"": [1, 0, 0], ""shape"": ""Round"", ""radius"": 0.02 } ] },
            { ""id"": 21, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalFixtures"", ""name"": ""Box B"", ""level"": 1, ""location"": { ""point"": [10, 5, 0] },
              ""connectors"": [ { ""origin"": [10, 5, 0], ""direction"": [0, -1, 0], ""shape"": ""Round"", ""radius"": 0.02 } ] } ] }";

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
    }
}
