/*
 * Reads and sets the circuit naming scheme type on electrical equipment family instances. Select
 * gathers the instances. One method forces the given type onto every piece of equipment, while the
 * update methods change only equipment still on Default, so types chosen per panel are kept.
 * Instances whose MEP model is not electrical equipment are skipped. Show prints each item's
 * naming type, name and panel name parameter to the console.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.CircuitName.Services
{
    public class ElectricalEquipamentService
    {
        public IEnumerable<FamilyInstance> Select(Document document)
        {
            return new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>();
        }

        /// <summary>
        /// Overwrites whatever type each piece of equipment already had, unlike
        /// UpdateCircuitNamingSchemeType.
        /// </summary>
        public void SetCircuitNamingSchemeType(Document document, Autodesk.Revit.DB.Electrical.CircuitNaming circuitNaming = (Autodesk.Revit.DB.Electrical.CircuitNaming)4)
        {
            foreach (var item in Select(document))
            {
                Autodesk.Revit.DB.Electrical.ElectricalEquipment eem = item.MEPModel as Autodesk.Revit.DB.Electrical.ElectricalEquipment;
                if (eem != null)
                {
                    eem.SetCircuitNamingSchemeType(circuitNaming);
                }
            }
        }

        /// <summary>
        /// Applies the per-instance Default check below to every instance that Select returns.
        /// </summary>
        public void UpdateCircuitNamingSchemeType(Document document, Autodesk.Revit.DB.Electrical.CircuitNaming circuitNaming = (Autodesk.Revit.DB.Electrical.CircuitNaming)4)
        {
            foreach (var item in Select(document))
            {
                UpdateCircuitNamingSchemeType(item, circuitNaming);
            }
        }

        /// <summary>
        /// Equipment already set to any type other than Default is left unchanged.
        /// </summary>
        public void UpdateCircuitNamingSchemeType(FamilyInstance familyInstance, Autodesk.Revit.DB.Electrical.CircuitNaming circuitNaming = (Autodesk.Revit.DB.Electrical.CircuitNaming)4)
        {
            Autodesk.Revit.DB.Electrical.ElectricalEquipment eem = familyInstance.MEPModel as Autodesk.Revit.DB.Electrical.ElectricalEquipment;
            if (eem != null && eem.GetCircuitNamingSchemeType() == Autodesk.Revit.DB.Electrical.CircuitNaming.Default)
            {
                eem.SetCircuitNamingSchemeType(circuitNaming);
            }
        }

        public void Show(Document document)
        {
            foreach (var item in Select(document))
            {
                var parameter = item.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
                if (item.MEPModel is Autodesk.Revit.DB.Electrical.ElectricalEquipment eem)
                {
                    Console.WriteLine(eem.GetCircuitNamingSchemeType());
                }
                Console.WriteLine($"{item.Name} {parameter.AsValueString()} {parameter.AsElementId()}");
            }
        }
    }
}
