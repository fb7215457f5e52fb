// Part of the stand-in for Autodesk Revit: the built-in enumerations the add-ins name.
// Values are the stand-in's own: a category's or built-in parameter's ElementId holds its enum value.
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_GenericModel = -2000100,
        OST_Walls,
        OST_Grids,
        OST_Levels,
        OST_Views,
        OST_ProjectInformation,
        OST_Conduit,
        OST_ConduitFitting,
        OST_CableTray,
        OST_CableTrayFitting,
        OST_ElectricalEquipment,
        OST_ElectricalFixtures,
        OST_LightingFixtures,
        OST_LightingDevices,
        OST_ElectricalCircuit,
        OST_Wire,
        OST_Materials,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1000100,
        ALL_MODEL_MARK,
        ALL_MODEL_TYPE_NAME,
        ELEM_TYPE_PARAM,
        SYMBOL_NAME_PARAM,
        ELEM_FAMILY_PARAM,
        ELEM_FAMILY_AND_TYPE_PARAM,
    }

    public enum StorageType { None, Integer, Double, String, ElementId }
}
