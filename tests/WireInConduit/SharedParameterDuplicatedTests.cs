using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class SharedParameterDuplicatedTests
    {
        [Fact]
        public void SharedParameterDuplicatedCommandMergesTheDuplicatesKeepingTheValues()
        {
            const string A = "1a2b3c4d-0000-0000-0000-00000000000a", B = "1a2b3c4d-0000-0000-0000-00000000000b";
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""project"", ""elements"": [
                    {""id"":10,""class"":""SharedParameterElement"",""name"":""RI_Panel"",""guid"":""" + A + @""",""spec"":""autodesk.spec:spec.string"",""group"":""autodesk.parameter.group:electrical"",""binding"":{""type"":false,""categories"":[""OST_ElectricalEquipment""]}},
                    {""id"":11,""class"":""SharedParameterElement"",""name"":""RI_Panel"",""guid"":""" + B + @""",""spec"":""autodesk.spec:spec.string"",""group"":""autodesk.parameter.group:electrical"",""binding"":{""type"":false,""categories"":[""OST_ElectricalEquipment""]}},
                    {""id"":20,""class"":""FamilyInstance"",""category"":""OST_ElectricalEquipment"",""parameters"":{
                        ""RI_Panel"":{""value"":""QD-1"",""storage"":""String"",""guid"":""" + A + @"""},
                        ""RI_Panel 2"":{""value"":"""",""storage"":""String"",""guid"":""" + B + @"""}}}]}");
                var document = run.Host.ActiveDocument;

                Assert.Equal(Result.Succeeded, run.Command("zalrator.WireInConduit.Revit.Command.Private.SharedParameterDuplicatedCommand"));
                var parameters = new FilteredElementCollector(document).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().ToList();
                Assert.Equal(new[] { 11L }, parameters.Select(p => p.Id.Value));
                var panel = document.GetElement(new ElementId(20L)).GetOrderedParameters().Single(p => p.Definition.Name == "RI_Panel");
                Assert.Equal("QD-1", panel.AsString());
            }
        }
    }
}
