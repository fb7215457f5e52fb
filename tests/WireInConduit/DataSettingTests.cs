using System.Linq;
using Autodesk.Revit.DB;
using zalrator.Tests.Support;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Revit.Core.Data;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class DataSettingTests
    {
        /// <summary>The steps DataWireTypeService.CreateWires takes for DataWireSizes.json (its file is read through
        /// Api.FileService, which cannot load under Mono), then CreateWires keeps an existing "Data" material.</summary>
        [Fact]
        public void DataMaterialAndWireTypeAreCreatedOnceWithTheirSize()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""data"", ""elements"": [" + WireSizeTests.Catalogue + @"
  { ""id"": 9, ""class"": ""WireConduitType"", ""name"": ""Steel"" } ] }");
                var document = run.Host.ActiveDocument;
                using (var modify = new WireMaterialModify(document))
                {
                    var material = modify.AddMaterial("Data", "Data", "Data");
                    var rating = material.TemperatureRatings.Single();
                    Assert.Equal(new[] { "Data" }, rating.InsulationTypes.Select(i => i.Name));
                    using (var transaction = new Transaction(document, "sizes"))
                    {
                        transaction.Start();
                        rating.AddWireSize("CAT6", 2, 0.0197);
                        transaction.Commit();
                    }
                    var wireType = modify.AddWireType("[Data] CAT6", material, "CAT6");
                    Assert.Equal("Data", wireType.WireMaterial.Name);
                    Assert.Equal("CAT6", wireType.MaxSize.Size);
                }
                var count = document.Settings.ElectricalSetting.WireTypes.Size;
                new DataWireTypeService(run.Host.UIApplication).CreateWires();
                Assert.Equal(count, document.Settings.ElectricalSetting.WireTypes.Size);
            }
        }
    }
}
