using System.Linq;
using Autodesk.Revit.DB;
using zalrator.Revit.DB;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.RevitDB
{
    public class RevitDBTests
    {
        [Fact]
        public void TypeParameterFilterFindsTheInstancesOfAType()
        {
            using (var run = new HostRun())
            {
                run.Model("{ \"title\": \"DB\", \"elements\": [" +
                    "{ \"id\": 10, \"class\": \"FamilySymbol\", \"category\": \"OST_ElectricalFixtures\", \"name\": \"A\" }," +
                    "{ \"id\": 11, \"class\": \"FamilySymbol\", \"category\": \"OST_ElectricalFixtures\", \"name\": \"B\" }," +
                    "{ \"id\": 20, \"class\": \"FamilyInstance\", \"category\": \"OST_ElectricalFixtures\", \"type\": 10 }," +
                    "{ \"id\": 21, \"class\": \"FamilyInstance\", \"category\": \"OST_ElectricalFixtures\", \"type\": 11 } ] }");
                var document = run.Host.ActiveDocument;
                var instance = document.GetFirstElement<FamilyInstance>(BuiltInParameter.SYMBOL_ID_PARAM.Filter(new ElementId(11)));
                Assert.Equal(21, instance.Id.Value);
                Assert.Equal(new long[] { 10, 11 }, document.GetElementTypes<FamilySymbol>().Select(t => t.Id.Value));
                Assert.Equal(new ElementId(20), ElementId.InvalidElementId.Parse("20"));
                Assert.Null(new ElementId(20).GetElement<FamilySymbol>(document));
            }
        }
    }
}
