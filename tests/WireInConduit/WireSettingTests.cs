using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.ExternalEvents;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class WireSettingTests
    {
        /// <summary>CommandWireSetting's worker (WireConfigurationCommand) behind its licence check: the wire-type shared
        /// parameters are created on the wire types, then a row edited in the (WPF) window is written by ExternalWireType.</summary>
        [Fact]
        public void WireTypeSharedParametersAreCreatedAndEdited()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""wires"", ""elements"": [" + WireSizeTests.Catalogue + @"
  { ""id"": 9, ""class"": ""WireType"", ""category"": ""OST_Wire"", ""name"": ""THHN"", ""material"": 1, ""temperatureRating"": 2, ""insulation"": 3, ""maxSize"": ""14"" } ] }");
                var document = run.Host.ActiveDocument;
                using (var transaction = new Transaction(document, "shared"))
                {
                    transaction.Start();
                    foreach (var sharedParameter in WireTypeParameters.GetSharedParameters())
                        sharedParameter.Create(document);
                    transaction.Commit();
                }
                var wireType = (WireType)document.GetElement(new ElementId(9));
                var model = new WireTypeViewModel();
                foreach (WireType type in document.Settings.ElectricalSetting.WireTypes)
                    model.Add(new WireTypeModel(type));
                var row = model.Elements.Single(e => e.Name == "THHN");
                Assert.Equal("", row.TagMaterialName);
                row.TagMaterialName = "CU";
                row.GroundLightingFixtures = true;
                new ExternalWireType { WireTypes = model }.Execute(run.Host.UIApplication);
                Assert.Equal("CU", new SharedTagMaterialName().GetValue(wireType));
                Assert.True(new SharedGroundLightingFixtures().GetValue(wireType));
                Assert.True(new SharedGroundElectricalEquipment().Get(wireType).GetParameter().AsInteger() == 1);
            }
        }
    }
}
