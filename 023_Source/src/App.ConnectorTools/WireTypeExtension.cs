/*
 * Reads and writes the parameters of an electrical WireType, resolving id-valued parameters to the
 * elements they point at. String getters fall back to StringTable.Text9() when a parameter has no
 * string value. Getters read the stored value directly, and setters hand the value to
 * ParameterExtensions.SetBuiltInParameterValue. Each getter and setter pair uses the same
 * parameter constant.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using CircuitParameterHelpers;
using Resources;
using System;

namespace App.ConnectorTools
{
    internal static class WireTypeExtensions
    {
        /// <summary>
        /// These parameters are addressed by raw BuiltInParameter values instead of named enum
        /// members, and each is used by both its getter and its setter below.
        /// </summary>
        private const BuiltInParameter WireTypeNoteParameter = (BuiltInParameter)(-1140025);
        private const BuiltInParameter WireTypeExtraParameter = (BuiltInParameter)(-1010109);
        private const BuiltInParameter WireTypeSizeParameter = (BuiltInParameter)(-1001205);
        private const BuiltInParameter PrimaryFlagParameter = (BuiltInParameter)(-1140090);
        private const BuiltInParameter SecondaryFlagParameter = (BuiltInParameter)(-1140091);

        /// <summary>
        /// The parameter holds an ElementId, and GetElement plus the as cast gives null when the id
        /// points at nothing or at an element of another type. The temperature rating and
        /// insulation getters use the same pattern.
        /// </summary>
        public static WireMaterialType GetMaterialType(this WireType wireType)
        {
            var document = wireType.Document;
            var paramId = wireType.get_Parameter(BuiltInParameter.RBS_WIRE_MATERIAL_PARAM).AsElementId();
            return document.GetElement(paramId) as WireMaterialType;
        }

        public static TemperatureRatingType GetTemperatureRating(this WireType wireType)
        {
            var document = wireType.Document;
            var paramId = wireType.get_Parameter(BuiltInParameter.RBS_WIRE_TEMPERATURE_RATING_PARAM).AsElementId();
            return document.GetElement(paramId) as TemperatureRatingType;
        }

        public static InsulationType GetInsulationType(this WireType wireType)
        {
            var document = wireType.Document;
            var paramId = wireType.get_Parameter(BuiltInParameter.RBS_WIRE_INSULATION_PARAM).AsElementId();
            return document.GetElement(paramId) as InsulationType;
        }

        public static String GetWireTypeNote(this WireType wireType)
        {
            // A null AsString result, meaning no string is set, becomes the fallback. The
            // parameter itself is dereferenced directly, so it must exist on the type; the same
            // holds for the description, comments and mark getters.
            var paramValue = wireType.get_Parameter(WireTypeNoteParameter).AsString();
            return paramValue ?? StringTable.Text9();
        }

        public static String GetWireTypeDescription(this WireType wireType)
        {
            var paramValue = wireType.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).AsString();
            return paramValue ?? StringTable.Text9();
        }

        public static String GetWireTypeComments(this WireType wireType)
        {
            var paramValue = wireType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS).AsString();
            return paramValue ?? StringTable.Text9();
        }

        public static String GetWireTypeMark(this WireType wireType)
        {
            var paramValue = wireType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).AsString();
            return paramValue ?? StringTable.Text9();
        }

        /// <summary>
        /// Unlike the other string getters, this also tolerates the parameter being absent and
        /// returns the fallback in that case too.
        /// </summary>
        public static String GetWireTypeExtra(this WireType wireType)
        {
            var paramValue = StringTable.Text9();

            var parameter = wireType.get_Parameter(WireTypeExtraParameter);
            if (parameter is object)
            {
                if (parameter.AsString() is string value)
                {
                    paramValue = value;
                }
            }

            return paramValue;
        }

        public static Double GetWireTypeSize(this WireType wireType)
        {
            // AsDouble gives the stored value in Revit's internal units, with no conversion here.
            return wireType.get_Parameter(WireTypeSizeParameter).AsDouble();
        }

        public static String GetInsulationDisplay(this WireType wireType)
        {
            // AsValueString gives the display text of the insulation reference, whereas
            // GetInsulationType returns the element itself.
            var paramValue = wireType.get_Parameter(BuiltInParameter.RBS_WIRE_INSULATION_PARAM).AsValueString();
            return paramValue ?? StringTable.Text9();
        }

        public static Boolean ElementNameHelper(this WireType wireType)
        {
            // True only for the stored integer 1; 0 or any other value reads as false.
            // ElementLookup applies the same rule to the secondary flag.
            return wireType.get_Parameter(PrimaryFlagParameter).AsInteger() == 1;
        }

        public static Boolean ElementLookup(this WireType wireType)
        {
            return wireType.get_Parameter(SecondaryFlagParameter).AsInteger() == 1;
        }

        public static void SetWireTypeDescription(this WireType wireType, String value)
        {
            ParameterExtensions.SetBuiltInParameterValue(wireType, BuiltInParameter.ALL_MODEL_DESCRIPTION, value);
        }

        public static void SetWireTypeComments(this WireType wireType, String value)
        {
            ParameterExtensions.SetBuiltInParameterValue(wireType, BuiltInParameter.ALL_MODEL_TYPE_COMMENTS, value);
        }

        public static void SetWireTypeMark(this WireType wireType, String value)
        {
            ParameterExtensions.SetBuiltInParameterValue(wireType, BuiltInParameter.ALL_MODEL_TYPE_MARK, value);
        }

        public static void SetWireTypeSize(this WireType wireType, Double length)
        {
            // The value is passed through unchanged, so it is expected in the same units
            // GetWireTypeSize returns.
            ParameterExtensions.SetBuiltInParameterValue(wireType, WireTypeSizeParameter, length);
        }

        public static void SetPrimaryFlag(this WireType wireType, Int32 value)
        {
            ParameterExtensions.SetBuiltInParameterValue(wireType, PrimaryFlagParameter, value);
        }

        public static void SetSecondaryFlag(this WireType wireType, Int32 value)
        {
            ParameterExtensions.SetBuiltInParameterValue(wireType, SecondaryFlagParameter, value);
        }
    }
}
