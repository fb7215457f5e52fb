/*
 * Temporarily changes the document's display units for electrical temperature and current, then
 * puts the earlier settings back. UnitsElectricalBegin saves the current format options in static
 * properties, sets accuracy 1 (and the ampere symbol for current) and commits the change in its
 * own transaction. UnitsElectricalRestore writes the saved options back the same way, so Begin
 * must run first. The saved state is static, shared by every document, and each Begin call
 * overwrites it.
 */
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Extensions.Electricals
{
    internal static class UtilElectricalUnits
    {
        public static ForgeTypeId UnitTypeTemperature => SpecTypeId.ElectricalTemperature;
        public static ForgeTypeId UnitTypeCurrent => SpecTypeId.Current;

        /// <summary>
        /// Filled by UnitsElectricalBegin and null until then; while null, Restore leaves that unit
        /// spec unchanged.
        /// </summary>
        private static FormatOptions FormatOptionsTemperature { get; set; }
        private static FormatOptions FormatOptionsCurrent { get; set; }

        public static void UnitsElectricalBegin(this Document doc)
        {
            var units = doc.GetUnits();

            var unitTypeTemperature = UnitTypeTemperature;
            var unitTypeCurrent = UnitTypeCurrent;

            var formatOptionsTemperature = units.GetFormatOptions(unitTypeTemperature);
            FormatOptionsTemperature = units.GetFormatOptions(unitTypeTemperature);

            formatOptionsTemperature.Accuracy = 1;
            units.SetFormatOptions(unitTypeTemperature, formatOptionsTemperature);

            var formatOptionsCurrent = units.GetFormatOptions(unitTypeCurrent);
            FormatOptionsCurrent = units.GetFormatOptions(unitTypeCurrent);
            
            formatOptionsCurrent.SetSymbolTypeId(SymbolTypeId.Ampere);
            formatOptionsCurrent.Accuracy = 1;

            units.SetFormatOptions(unitTypeCurrent, formatOptionsCurrent);

            // The unit edits above take effect only here, because SetUnits changes the document
            // and runs inside its own committed transaction.
            using (Transaction tr = new Transaction(doc))
            {
                tr.Start("Change Unit");
                doc.SetUnits(units);
                tr.Commit();
            }
        }

        public static void UnitsElectricalRestore(this Document doc)
        {
            var units = doc.GetUnits();

            var unitTypeTemperature = UnitTypeTemperature;
            var unitTypeCurrent = UnitTypeCurrent;

            // Without a prior Begin both properties are null, so the transaction below commits the
            // units unchanged.
            if(FormatOptionsTemperature != null)
                units.SetFormatOptions(unitTypeTemperature, FormatOptionsTemperature);

            if (FormatOptionsCurrent != null)
                units.SetFormatOptions(unitTypeCurrent, FormatOptionsCurrent);

            using (Transaction tr = new Transaction(doc))
            {
                tr.Start("Change Unit");
                doc.SetUnits(units);
                tr.Commit();
            }
        }

        public static void EnsureElectricalEnabled(this Document document)
        {
            var application = document.Application;
            if (application.IsElectricalEnabled) return;

            application.IsElectricalEnabled = true;
        }
    }
}
