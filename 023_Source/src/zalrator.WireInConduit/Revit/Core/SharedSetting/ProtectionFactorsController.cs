/*
 * Makes sure the electrical circuits of a document carry the FCA and FCT protection factors. It
 * creates each shared parameter when the first circuit lacks it, then writes the default of 1 into
 * every circuit whose value is clear. Circuits that already hold a value keep it. Update does
 * nothing when the document has no circuits.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using zalrator.WireInConduit.Revit.Services;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting
{
    public class ProtectionFactorsController
    {
        ElectricalSystemService electricalSystemService = new ElectricalSystemService();

        /// <summary>
        /// Both the parameter creation and the value writes change the model, so Revit requires an
        /// open transaction around this call.
        /// </summary>
        public void Update(Document document)
        {
            var electricalSystems = electricalSystemService.Select(document, BuiltInCategory.OST_ElectricalCircuit);
            if (electricalSystems.Any())
            {
                UpdateParameters(document, electricalSystems);
            }
        }

        private void UpdateParameters(Document document, System.Collections.Generic.IEnumerable<ElectricalSystem> electricalSystems)
        {
            var shareProtectionFCA = new SharedProtectionFCA();
            var shareProtectionFCT = new SharedProtectionFCT();
            var electricalSystem = electricalSystems.FirstOrDefault();
            var parameterFactoryFCA = shareProtectionFCA.Get(electricalSystem);
            var parameterFactoryFCT = shareProtectionFCT.Get(electricalSystem);
            // Only the first circuit is probed to decide whether each parameter has to be created;
            // Create works on the document, not on that circuit.
            if (parameterFactoryFCA.GetParameter() is null)
            {
                shareProtectionFCA.Create(document);
            }
            if (parameterFactoryFCT.GetParameter() is null)
            {
                shareProtectionFCT.Create(document);
            }

            // Fresh factories are taken for each circuit after any creation above, so they see a
            // newly added parameter rather than the missing one probed earlier.
            foreach (var eSystem in electricalSystems)
            {
                var parameterFCA = shareProtectionFCA.Get(eSystem);
                if (parameterFCA.IsValueClear() == true)
                    parameterFCA.Value = shareProtectionFCA.DefaultValue;

                var parameterFCT = shareProtectionFCT.Get(eSystem);
                if (parameterFCT.IsValueClear() == true)
                    parameterFCT.Value = shareProtectionFCT.DefaultValue;
            }
        }
    }
}
