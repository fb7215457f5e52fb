/*
 * Groups the shared parameters that belong on wire types. GetBuiltInCategories supplies the single
 * Wire category that those parameter settings bind to. Each call returns new arrays of new
 * objects, so callers can keep or change them freely.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Model;
using zalrator.WireInConduit.Revit.Services;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public static class WireTypeParameters
    {
        /// <summary>
        /// Returns five parameters: the tag name and the four ground flags.
        /// </summary>
        public static ISharedParameter[] GetSharedParameters()
        {
            return new ISharedParameter[]{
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
                BuiltInCategory.OST_Wire
            };
        }
    }
}
