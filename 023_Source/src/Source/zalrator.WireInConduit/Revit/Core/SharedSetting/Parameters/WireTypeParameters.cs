/*
 * Lists the wire shared parameters and the categories they bind to. Both methods build new arrays
 * and instances on every call, so a caller can change what it receives without affecting other
 * callers. OST_Wire is the only category.
 */
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public static class WireTypeParameters
    {
        public static ISharedParameter[] GetSharedParameters()
        {
            return new ISharedParameter[] {
                new SharedTagMaterialName(),

                new SharedGroundElectricalEquipment(),
                new SharedGroundElectricalFixtures(),
                new SharedGroundLightingDevices(),
                new SharedGroundLightingFixtures(),
            };
        }

        public static BuiltInCategory[] GetBuiltInCategories()
        {
            return new BuiltInCategory[] {
                BuiltInCategory.OST_Wire,
            };
        }

    }

}
