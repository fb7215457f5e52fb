using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Tests.Support;
using CircuitParameters = zalrator.WireInConduit.Revit.Core.Circuit.Parameters;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class ProtectionTests
    {
        const string Circuits = @"{ ""title"": ""protection"", ""elements"": [
  { ""id"": 5, ""class"": ""FamilyInstance"", ""category"": ""OST_ElectricalEquipment"", ""name"": ""QD1"", ""location"": { ""point"": [0, 0, 0] } },
  { ""id"": 7, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""1"", ""baseEquipment"": 5,
    ""parameters"": { ""RBS_ELEC_CIRCUIT_RATING_PARAM"": 18.0, ""RBS_ELEC_CIRCUIT_START_SLOT"": 1, ""RBS_ELEC_APPARENT_CURRENT_PARAM"": 8.0, ""RBS_ELEC_APPARENT_CURRENT_PHASEA_PARAM"": 8.0 } },
  { ""id"": 8, ""class"": ""ElectricalSystem"", ""category"": ""OST_ElectricalCircuit"", ""name"": ""2"", ""baseEquipment"": 5,
    ""parameters"": { ""RBS_ELEC_CIRCUIT_RATING_PARAM"": 20.0, ""RBS_ELEC_CIRCUIT_START_SLOT"": 2, ""RBS_ELEC_APPARENT_CURRENT_PARAM"": 10.0, ""RBS_ELEC_APPARENT_CURRENT_PHASEB_PARAM"": 10.0 } } ] }";

        [Fact]
        public void CircuitsGetTheirBreakerAndAResidualCurrentDeviceSharedByTheirGroup()
        {
            using (var run = new HostRun())
            {
                run.Model(Circuits);
                var document = run.Host.ActiveDocument;
                var a = (ElectricalSystem)document.GetElement(new ElementId(7));
                var b = (ElectricalSystem)document.GetElement(new ElementId(8));
                using (var transaction = new Transaction(document, "protection"))
                {
                    transaction.Start();
                    CircuitParameters.AddElectricalSystemParameters(document);
                    a.DR_Group().Value = 1;
                    b.DR_Group().Value = 1;

                    CircuitParameters.UpdateElectricalSystem(a);
                    CircuitParameters.UpdateElectricalSystems(new List<ElectricalSystem> { a, b });
                    transaction.Commit();
                }
                Assert.Equal(20, a.DI_Current().Value);
                Assert.Equal("1000VI", a.DI_Type().Value);
                Assert.Equal(new[] { 3, 3 }, new[] { a.DR_Poles().Value, b.DR_Poles().Value });
                Assert.Equal(new[] { 25.0, 25.0 }, new[] { a.DR_Current().Value, b.DR_Current().Value });
            }
        }
    }
}
