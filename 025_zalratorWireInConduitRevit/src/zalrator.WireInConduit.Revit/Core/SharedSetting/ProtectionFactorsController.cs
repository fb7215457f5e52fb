/*
 * Gives electrical circuits the FCA and FCT shared parameters and fills empty ones with their
 * default of 1. Update probes the first circuit to decide whether each parameter must be created.
 * It then walks every circuit and writes defaults only where a value is clear.
 */
using System.Linq;

using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using zalrator.Revit.ExtensibleParameter.Extensions;
using zalrator.WireInConduit.Revit.Services;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting
{
    public class ProtectionFactorsController
    {
        ElectricalSystemService electricalSystemService = new ElectricalSystemService();

        public void Update(Document document)
        {
            var electricalSystems = this.electricalSystemService
                .Select(document, BuiltInCategory.OST_ElectricalCircuit);

            if (electricalSystems.Any())
            {
                var sharedProtectionFCA = new SharedProtectionFCA();
                var sharedProtectionFCT = new SharedProtectionFCT();
                // The first circuit stands in for the document: if a parameter is absent there,
                // Create is called once for that setting.
                var electricalSystem = electricalSystems.FirstOrDefault();
                if (sharedProtectionFCA.Get(electricalSystem).GetParameter() is null)
                    sharedProtectionFCA.Create(document);
                if (sharedProtectionFCT.Get(electricalSystem).GetParameter() is null)
                    sharedProtectionFCT.Create(document);

                foreach (var item in electricalSystems)
                {
                    var valueFCA = sharedProtectionFCA.Get(item);
                    // A null result from IsValueClear counts as not clear, so that circuit's
                    // existing value is kept.
                    if (valueFCA.IsValueClear() ?? false)
                        valueFCA.Value = sharedProtectionFCA.DefaultValue;

                    var valueFCT = sharedProtectionFCT.Get(item);
                    if (valueFCT.IsValueClear() ?? false)
                        valueFCT.Value = sharedProtectionFCT.DefaultValue;
                }
            }
        }
    }
}
