/*
 * Adds a FamilyInstance extension that wraps the instance in a new ElectricalEquipmentInfo on each
 * call.
 */
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Services
{
    public static class ElectricalEquipmentInfoExtension
    {
        public static ElectricalEquipmentInfo GetElectricalEquipmentInfo(this FamilyInstance familyInstance)
        {
            return new ElectricalEquipmentInfo(familyInstance);
        }
    }
}
