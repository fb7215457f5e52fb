// Part of the stand-in for Autodesk Revit: built-in parameters that Revit shows under more than one name (the wire
// type's material, rating, insulation and maximum size are reached through both the wire and the conductor names;
// the switch id of a device, a switch system and a circuit).
namespace Autodesk.Revit.DB
{
    internal static partial class BuiltInParameters
    {
        static readonly BuiltInParameter[][] aliases =
        {
            new[] { BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM, BuiltInParameter.RBS_CONDUCTOR_MATERIAL_TYPE_PARAM, BuiltInParameter.RBS_WIRE_MATERIAL_PARAM },
            new[] { BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM, BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE_RATING_TYPE_PARAM, BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM },
            new[] { BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA, BuiltInParameter.RBS_CONDUCTOR_INSULATION_TYPE_PARAM, BuiltInParameter.RBS_WIRE_INSULATION_PARAM },
            new[] { BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM, BuiltInParameter.RBS_CONDUCTOR_MAXIMUM_SIZE, BuiltInParameter.RBS_WIRE_MAX_CONDUCTOR_SIZE_PARAM },
            new[] { BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM, BuiltInParameter.CONDUIT_STANDARD_PARAM, BuiltInParameter.RBS_CONDUIT_STANDARD_PARAM, BuiltInParameter.CONDUIT_CABLE_TRAY_SIZE_TYPE },
            new[] { BuiltInParameter.CURVE_ELEM_LENGTH, BuiltInParameter.CABLETRAYCONDUIT_LENGTH_PARAM },
            new[] { BuiltInParameter.RBS_ELEC_SWITCH_ID_PARAM, BuiltInParameter.RBS_ELEC_PANEL_WIRE_SWITCH_ID, BuiltInParameter.RBS_ELEC_CIRCUIT_SWITCH_ID },
            new[] { BuiltInParameter.FAMILY_CONTENT_PART_TYPE, (BuiltInParameter)(-1114206) },
        };

        /// <summary>Whether two built-in parameters name the same value.</summary>
        internal static bool Same(BuiltInParameter a, BuiltInParameter b)
        {
            if (a == b) return true;
            foreach (var names in aliases)
                if (System.Array.IndexOf(names, a) >= 0 && System.Array.IndexOf(names, b) >= 0) return true;
            return false;
        }
    }
}
