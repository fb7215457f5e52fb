using System.Linq;
using Autodesk.Revit.DB;
using zalrator.Tests.Support;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Revit.Core.Data;
using zalrator.WireInConduit.Revit.Models.Model;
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

        /// <summary>WireMaterialModify sets the electrical units while it works and gives the document's back at Dispose.</summary>
        [Fact]
        public void WireMaterialModifyGivesTheDocumentUnitsBack()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""data"", ""elements"": [" + WireSizeTests.Catalogue + @"
  { ""id"": 9, ""class"": ""WireConduitType"", ""name"": ""Steel"" } ] }");
                var document = run.Host.ActiveDocument;
                var accuracy = document.GetUnits().GetFormatOptions(SpecTypeId.Current).Accuracy;
                using (new WireMaterialModify(document))
                    Assert.Equal(1, document.GetUnits().GetFormatOptions(SpecTypeId.Current).Accuracy);
                Assert.Equal(accuracy, document.GetUnits().GetFormatOptions(SpecTypeId.Current).Accuracy);
            }
        }

        /// <summary>UtilElectricalWireMaterial.ClassWireTypes in a model without wire materials, where no placeholder
        /// material can be made: it neither throws nor leaves a material behind.</summary>
        [Fact]
        public void WireTypesSessionWithoutAPlaceholderMaterialLeavesTheWireTypes()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""data"", ""elements"": [] }");
                var document = run.Host.ActiveDocument;
                using (var transaction = new Transaction(document, "session"))
                {
                    transaction.Start();
                    new zalrator.WireInConduit.Extensions.Electricals.UtilElectricalWireMaterial.ClassWireTypes(document).Dispose();
                    transaction.Commit();
                }
                Assert.Empty(document.Settings.ElectricalSetting.WireMaterialTypes.Cast<object>());
            }
        }

        /// <summary>The grid of DataSettingCommand's worker (CreateWiresCommand): a row's wire type is the circuit's.</summary>
        [Fact]
        public void DataGridRowSetsTheCircuitWireType()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""data"", ""elements"": [" + WireSizeTests.Catalogue + @"
  { ""id"": 9, ""class"": ""WireType"", ""category"": ""OST_Wire"", ""name"": ""CAT6"", ""material"": 1, ""temperatureRating"": 2, ""insulation"": 3, ""maxSize"": ""14"" },
  { ""id"": 7, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""1"", ""wireType"": 4 } ] }");
                var document = run.Host.ActiveDocument;
                var circuit = (Autodesk.Revit.DB.Electrical.ElectricalSystem)document.GetElement(new ElementId(7));
                var model = new DataElectricalSystemModel(circuit);
                var changed = new System.Collections.Generic.List<string>();
                model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                using (var transaction = new Transaction(document, "data"))
                {
                    transaction.Start();
                    model.SetTransaction(transaction);
                    model.WireType = (Autodesk.Revit.DB.Electrical.WireType)document.GetElement(new ElementId(9));
                    transaction.Commit();
                }
                Assert.Equal(9, circuit.WireType.Id.IntegerValue);
                Assert.Contains("WireType", changed);
            }
        }
    }
}
