/*
 * Reads and writes built-in parameters of a Revit WireType through extension methods. Element-id
 * parameters such as material, temperature rating and insulation are resolved to their elements
 * through the owning document. Text parameters come back as an empty string rather than null.
 * Shared ground and neutral flags are stored as integers and read as booleans. Each setter
 * forwards its value to a SetParameter extension, keyed by built-in parameter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace zalrator.WireInConduit.Extensions.Electricals
{
    internal static class UtilElectricalWire
    {
        public static WireMaterialType WireMaterialParameter(this WireType wireType)
        {
            var doc = wireType.Document;
            // The GetElement result is cast with as, so an id that points to no element, or to an
            // element of another type, yields null instead of an exception.
            var elementId = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_MATERIAL_TYPE_PARAM).AsElementId();
            return doc.GetElement(elementId) as WireMaterialType;
        }

        public static TemperatureRatingType TemperatureRatingParameter(this WireType wireType)
        {
            var doc = wireType.Document;
            var elementId = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_TEMPERATURE_RATING_TYPE_PARAM).AsElementId();
            return doc.GetElement(elementId) as TemperatureRatingType;
        }

        public static InsulationType InsulationParameter(this WireType wireType)
        {
            var doc = wireType.Document;
            var elementId = wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_INSULATION_TYPE_PARAM).AsElementId();
            return doc.GetElement(elementId) as InsulationType;
        }

        public static string MaxSizeParameter(this WireType wireType)
        {
            // AsString can return null for an unset value, and the null-coalescing turns that into
            // an empty string so callers can use the result directly.
            return wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_MAXIMUM_SIZE).AsString() ?? "";
        }

        public static string DescriptionParameter(this WireType wireType)
        {
            return wireType.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).AsString() ?? "";
        }

        public static string TypeCommentsParameter(this WireType wireType)
        {
            return wireType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS).AsString() ?? "";
        }

        public static string ManufacturerParameter(this WireType wireType)
        {
            return wireType.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER).AsString() ?? "";
        }

        public static string ModelParameter(this WireType wireType)
        {
            var model = "";
            // Unlike the other getters, this one checks that the parameter exists before reading
            // it, so a missing Model parameter also gives an empty string.
            var modelParameter = wireType.get_Parameter(BuiltInParameter.ALL_MODEL_MODEL);
            if (modelParameter != null)
            {
                model = modelParameter.AsString() ?? "";
            }
            return model;
        }

        public static double CostParameter(this WireType wireType)
        {
            return wireType.get_Parameter(BuiltInParameter.ALL_MODEL_COST).AsDouble();
        }

        public static string InsulationParameterAsString(this WireType wireType)
        {
            // Returns the insulation as display text via AsValueString, rather than the element
            // that InsulationParameter resolves from the same parameter.
            return wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_INSULATION_TYPE_PARAM).AsValueString() ?? "";
        }

        public static bool ShareGroundParameter(this WireType wireType)
        {
            // Only a stored 1 counts as true, so 0 or any other integer gives false.
            return wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_SHARED_GROUND_PARAM).AsInteger() == 1;
        }

        public static bool ShareNeutralParameter(this WireType wireType)
        {
            return wireType.get_Parameter(BuiltInParameter.RBS_CONDUCTOR_SHARED_NEUTRAL_PARAM).AsInteger() == 1;
        }

        #region Setter

        public static void DescriptionParameter(this WireType wireType, string value)
        {
            wireType.SetParameter(BuiltInParameter.ALL_MODEL_DESCRIPTION, value);
        }

        public static void TypeCommentsParameter(this WireType wireType, string value)
        {
            wireType.SetParameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS, value);
        }

        public static void ManufacturerParameter(this WireType wireType, string value)
        {
            wireType.SetParameter(BuiltInParameter.ALL_MODEL_MANUFACTURER, value);
        }

        public static void CostParameter(this WireType wireType, double value)
        {
            wireType.SetParameter(BuiltInParameter.ALL_MODEL_COST, value);
        }

        /// <summary>
        /// Takes the raw integer, so passing 1 makes ShareGroundParameter read true and any other
        /// value makes it read false.
        /// </summary>
        public static void ShareGroundParameter(this WireType wireType, int value)
        {
            wireType.SetParameter(BuiltInParameter.RBS_CONDUCTOR_SHARED_GROUND_PARAM, value);
        }

        public static void ShareNeutralParameter(this WireType wireType, int value)
        {
            wireType.SetParameter(BuiltInParameter.RBS_CONDUCTOR_SHARED_NEUTRAL_PARAM, value);
        }

        #endregion
    }
}
