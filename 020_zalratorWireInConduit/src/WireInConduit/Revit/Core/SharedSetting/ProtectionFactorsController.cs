/*
 * Makes sure that the document's electrical circuits carry the FCA and FCT parameters and that
 * each circuit holds a value for both. Only the first circuit is checked to decide whether each
 * parameter must be created in the document. All circuits are then walked, and the 1.0 default is
 * written wherever a value is clear.
 */
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using zalrator.WireInConduit.Revit.Services;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting
{
    public class ProtectionFactorsController
    {
        ElectricalSystemService electricalSystemService = new ElectricalSystemService();

        public void Update(Autodesk.Revit.DB.Document document)
        {
            var electricalSystems = electricalSystemService.Select(document, Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalCircuit);

            // With no circuits there is no element to test for the parameters, so nothing is
            // created or written.
            if (electricalSystems.Any() == false)
                return;

            var sharedProtectionFCA = new SharedProtectionFCA();
            var sharedProtectionFCT = new SharedProtectionFCT();

            // The first circuit stands for all of them. Because both parameters are instance
            // parameters bound to the circuit category, finding a parameter by name on this
            // circuit is taken as that parameter being present in the document.
            var element = electricalSystems.FirstOrDefault();
            var haveFCA = sharedProtectionFCA.Get(element).GetParameter() != null;
            var haveFCT = sharedProtectionFCT.Get(element).GetParameter() != null;

            if (haveFCA == false)
                sharedProtectionFCA.Create(document);

            if (haveFCT == false)
                sharedProtectionFCT.Create(document);

            foreach (var electricalSystem in electricalSystems)
            {
                var parameterFactoryFCA = sharedProtectionFCA.Get(electricalSystem);
                // Only clear values are replaced, so a factor already entered on a circuit is
                // kept. Running the update again changes nothing that is already set.
                if(parameterFactoryFCA.IsValueClear() == true)
                    parameterFactoryFCA.Value = sharedProtectionFCA.DefaultValue;

                var parameterFactoryFCT = sharedProtectionFCT.Get(electricalSystem);
                if (parameterFactoryFCT.IsValueClear() == true)
                    parameterFactoryFCT.Value = sharedProtectionFCT.DefaultValue;
            }
        }
    }
}
