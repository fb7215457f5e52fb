/*
 * Reads a family instance's part type from its family's FAMILY_CONTENT_PART_TYPE integer
 * parameter. When the instance, its symbol or its family is null, it returns PartType cast from
 * -1.
 */
using Autodesk.Revit.DB;

namespace zalrator.ElectricalUtils.Extensions
{
    public static class FamilyInstanceExtension
    {
        public static PartType GetFamilyPartType(this FamilyInstance familyInstance)
        {
            Family family = familyInstance?.Symbol?.Family;
            if (family != null)
                return (PartType)family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE).AsInteger();
            return (PartType)(-1);
        }
    }
}
