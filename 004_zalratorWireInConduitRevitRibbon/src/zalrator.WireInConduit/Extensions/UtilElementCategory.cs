using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Extensions
{
    /// <summary>
    /// Category of an element
    /// </summary>
    public static class UtilElementCategory
    {
        public static bool IsCategory(this Element element, BuiltInCategory builtInCategory)
        {
            return element?.Category?.Id == new ElementId(builtInCategory);
        }

        public static bool IsCategoryConduit(this Element element) => element.IsCategory(BuiltInCategory.OST_Conduit);
        public static bool IsCategoryConduitFitting(this Element element) => element.IsCategory(BuiltInCategory.OST_ConduitFitting);
        public static bool IsCategoryCableTray(this Element element) => element.IsCategory(BuiltInCategory.OST_CableTray);
        public static bool IsCategoryCableTrayFitting(this Element element) => element.IsCategory(BuiltInCategory.OST_CableTrayFitting);
        public static bool IsCategoryElectricalEquipment(this Element element) => element.IsCategory(BuiltInCategory.OST_ElectricalEquipment);
        public static bool IsCategoryElectricalFixtures(this Element element) => element.IsCategory(BuiltInCategory.OST_ElectricalFixtures);
        public static bool IsCategoryLightingDevices(this Element element) => element.IsCategory(BuiltInCategory.OST_LightingDevices);
        public static bool IsCategoryLightingFixtures(this Element element) => element.IsCategory(BuiltInCategory.OST_LightingFixtures);
        public static bool IsCategorySwitchSystem(this Element element) => element.IsCategory(BuiltInCategory.OST_SwitchSystem);
        public static bool IsCategoryElectricalCircuit(this Element element) => element.IsCategory(BuiltInCategory.OST_ElectricalCircuit);
        public static bool IsCategoryElectricalInternalCircuits(this Element element) => element.IsCategory(BuiltInCategory.OST_ElectricalInternalCircuits);
    }
}
