/*
 * Makes sure every electrical circuit in the document has FCA and FCT protection factors and fills
 * any empty ones with their default. Parameter creation and value writes both change the document,
 * so the caller must hold an open transaction. A document without circuits is left untouched.
 */
using System.Linq;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using zalrator.WireInConduit.Revit.Services;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.ExtensibleParameter.Parameters;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting
{
    public class ProtectionFactorsController
    {
        ElectricalSystemService electricalSystemService = new ElectricalSystemService();
        public void Update(Document document)
        {
            var electricalSystems = electricalSystemService.Select(document, BuiltInCategory.OST_ElectricalCircuit);
            if (electricalSystems.Any())
            {
                SharedProtectionFCA sharedProtectionFCA = new SharedProtectionFCA();
                SharedProtectionFCT sharedProtectionFCT = new SharedProtectionFCT();
                var electricalSystem = electricalSystems.FirstOrDefault();
                // Only the first circuit is checked. The parameter binds to the whole circuit
                // category, so creating it once adds it to every circuit.
                if (sharedProtectionFCA.Get(electricalSystem).GetParameter() is null)
                {
                    sharedProtectionFCA.Create(document);
                }
                if (sharedProtectionFCT.Get(electricalSystem).GetParameter() is null)
                {
                    sharedProtectionFCT.Create(document);
                }

                // The factories are built after any creation above, so they see the new
                // parameters. Only cleared values are set to 1; values the user already entered
                // are kept.
                foreach (var es in electricalSystems)
                {
                    var protectionFCA = sharedProtectionFCA.Get(es);

                    if (protectionFCA.IsValueClear() == true)
                    {
                        protectionFCA.Value = sharedProtectionFCA.DefaultValue;
                    }

                    var protectionFCT = sharedProtectionFCT.Get(es);

                    if (protectionFCT.IsValueClear() == true)
                    {
                        protectionFCT.Value = sharedProtectionFCT.DefaultValue;
                    }
                }

            }
        }
    }
}
