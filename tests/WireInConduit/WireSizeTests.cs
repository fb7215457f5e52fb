using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Tests.Support;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Revit.Services;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class WireSizeTests
    {
        /// <summary>A copper 75° catalogue (sizes 14 to 6, max 6) and its wire type 4.</summary>
        internal const string Catalogue = @"
  { ""id"": 1, ""class"": ""WireMaterialType"", ""name"": ""Copper"", ""groundConductorSizes"": [ { ""size"": ""12"", ""ampacity"": 20 }, { ""size"": ""10"", ""ampacity"": 60 }, { ""size"": ""8"", ""ampacity"": 100 } ] },
  { ""id"": 2, ""class"": ""TemperatureRatingType"", ""name"": ""75"", ""material"": 1, ""wireSizes"": [
      { ""size"": ""14"", ""ampacity"": 15, ""diameter"": 0.006 }, { ""size"": ""12"", ""ampacity"": 20, ""diameter"": 0.007 }, { ""size"": ""10"", ""ampacity"": 30, ""diameter"": 0.009 },
      { ""size"": ""8"", ""ampacity"": 40, ""diameter"": 0.012 }, { ""size"": ""6"", ""ampacity"": 55, ""diameter"": 0.015 } ] },
  { ""id"": 3, ""class"": ""InsulationType"", ""name"": ""THWN"", ""temperatureRating"": 2 },
  { ""id"": 4, ""class"": ""WireType"", ""category"": ""OST_Wire"", ""name"": ""Copper THWN"", ""material"": 1, ""temperatureRating"": 2, ""insulation"": 3, ""maxSize"": ""6"" },";

        /// <summary>A panel and two circuits of wire type 4: 25 A single pole, 100 A three poles in 2 runs.</summary>
        const string Circuits = @"
  { ""id"": 5, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""location"": { ""point"": [0, 0, 0] } },
  { ""id"": 6, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalFixtures"", ""name"": ""Outlet"", ""location"": { ""point"": [20, 0, 0] } },
  { ""id"": 7, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""1"", ""wireType"": 4, ""baseEquipment"": 5, ""elements"": [6],
    ""parameters"": { ""RBS_ELEC_CIRCUIT_RATING_PARAM"": 25.0, ""RBS_ELEC_NUMBER_OF_POLES"": 1, ""RBS_ELEC_CIRCUIT_WIRE_NUM_NEUTRALS_PARAM"": 1 } },
  { ""id"": 8, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""2"", ""wireType"": 4, ""baseEquipment"": 5, ""elements"": [6],
    ""parameters"": { ""RBS_ELEC_CIRCUIT_RATING_PARAM"": 100.0, ""RBS_ELEC_NUMBER_OF_POLES"": 3, ""RBS_ELEC_CIRCUIT_WIRE_NUM_RUNS_PARAM"": 2, ""RBS_ELEC_CIRCUIT_WIRE_NUM_NEUTRALS_PARAM"": 0 } }";

        static (HostRun run, ElectricalSystem single, ElectricalSystem threePoles) Open()
        {
            var run = new HostRun();
            run.Model(@"{ ""title"": ""wires"", ""elements"": [" + Catalogue + Circuits + "] }");
            var document = run.Host.ActiveDocument;
            return (run, (ElectricalSystem)document.GetElement(new ElementId(7)), (ElectricalSystem)document.GetElement(new ElementId(8)));
        }

        [Fact]
        public void AmpacityServicePicksTheSmallestSizeThatCarriesTheLoad()
        {
            var (run, single, threePoles) = Open();
            using (run)
            {
                var service = new WireAmpacityService();
                Assert.Equal("10", service.GetWireSizeHot(single));
                Assert.Equal(30, service.GetWireAmpacity(single));
                Assert.Equal(new[] { "6", "8", "10", "12", "14" }, service.GetWireSizeHots(single));
                Assert.Equal("6", service.GetWireSizeHot(threePoles));

                using (var transaction = new Transaction(single.Document, "size"))
                {
                    transaction.Start();
                    service.SetWireAmpacity(single, "12");
                    transaction.Commit();
                }
                Assert.Equal(20, single.Rating);
                Assert.Equal("12", service.GetWireSizeHot(single));
            }
        }

        [Fact]
        public void WireTypesNameTheSizeOfEachConductor()
        {
            var (run, single, threePoles) = Open();
            using (run)
            {
                Assert.Equal("10", SuperWireType.Hot.SizeName(single));
                Assert.Equal("10", SuperWireType.Neutral.SizeName(single));
                Assert.Equal("10", SuperWireType.Ground.SizeName(single));
                Assert.Equal("2x6", SuperWireType.Hot.SizeName(threePoles));
                Assert.Equal("", SuperWireType.Neutral.SizeName(threePoles));
                Assert.Equal("8", SuperWireType.Ground.SizeName(threePoles));
                Assert.Equal("T", SuperWireType.Ground.TagName());
                Assert.True(SuperWireType.Command.IsTypeReturn());
            }
        }
    }
}
