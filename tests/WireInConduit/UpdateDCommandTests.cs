using Autodesk.Revit.DB;
using zalrator.Tests.Support;
using zalrator.Windows.Controls.Data;
using zalrator.WireInConduit.Revit.Command.Private;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class UpdateDCommandTests
    {
        [Fact]
        public void TheDialogValuesSetDOnTheWireTagTypes()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""tags"", ""elements"": [
  { ""id"": 50, ""class"": ""Family"", ""name"": ""WireInConduit"" },
  { ""id"": 51, ""class"": ""FamilySymbol"", ""name"": ""F3N1T1"", ""family"": 50, ""category"": ""OST_ElectricalCircuitTags"",
    ""box"": { ""min"": [0,0,0], ""max"": [1,1,1] }, ""parameters"": { ""D"": 0 } } ] }");
                var document = run.Host.ActiveDocument;

                // the PropertyInfoView (WPF) cannot load under Mono: its rows are edited as the dialog would
                var info = new WireInConduitUpdateDCommand.FamilyInfo();
                var rows = PropertyInfoDataUtils.GetPropertyDatas(info);
                Assert.Equal(2, rows.Count);
                rows[0].Value = 3;
                rows[1].Value = 5;
                new zalrator.WireInConduit.WireInConduit(run.Host.UIApplication).UpdateAllFamily(document, info.MinimalD, info.MaximumD);

                // the box never widens, so D runs from MinimalD through MaximumD more steps
                Assert.Equal(8, document.GetElement(new ElementId(51)).LookupParameter("D").AsInteger());
            }
        }
    }
}
