/*
 * Converts conduit sizes between internal doubles and text, using the document's unit settings
 * with the ConduitSize spec.
 */
using Autodesk.Revit.DB;

namespace jalviNo
{
    internal static class UtilElectricalUnitsConduit
    {
        public static ForgeTypeId ConduitSize => SpecTypeId.ConduitSize;

        public static string UnitsElectricalFormatConduitSize(this Document document, double size)
        {
            var units = document.GetUnits();
            return UnitFormatUtils.Format(units, UtilElectricalUnitsConduit.ConduitSize, size, false);
        }
        public static double UnitsElectricalParseConduitSize(this Document document, string inputSize)
        {
            double resultSize = 0;
            var units = document.GetUnits();
            // A failed parse returns 0, so an input of 0 and unparseable text give the same
            // result.
            if (UnitFormatUtils.TryParse(units, UtilElectricalUnitsConduit.ConduitSize, inputSize, out resultSize))
            {
                return resultSize;
            }
            return resultSize;
        }
    }
}
