/*
 * Switches a document's display format for electrical temperature and current, saving the earlier
 * format options in static fields so RestoreElectricalUnits can write them back later.
 * ApplyElectricalUnits must run before RestoreElectricalUnits for anything to be restored.
 * EnableElectrical turns on the application's electrical setting only when it is off.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Resources;

namespace App.ConnectorTools
{
    internal static class UnitSettings
    {
        /// <summary>
        /// Return the spec used for electrical temperature.
        /// </summary>
        public static ForgeTypeId GetTemperatureSpecId => SpecTypeId.ElectricalTemperature;

        /// <summary>
        /// Return the spec used for current.
        /// </summary>
        public static ForgeTypeId GetCurrentSpecId => SpecTypeId.Current;

        /// <summary>
        /// Shared across all documents: whatever Apply saved last is what Restore writes to the
        /// document it is given. Null means nothing has been saved yet.
        /// </summary>
        private static FormatOptions? ElectricalTemperatureFormatOptions = null;
        private static FormatOptions? CurrentTypeFormatOptions = null;

        /// <summary>
        /// Set the <see cref="Document"/> to Revit edit Units.
        /// </summary>
        /// <param name="document"></param>
        public static void ApplyElectricalUnits(this Document document)
        {
            var units = document.GetUnits();
            var forgeTypeIdTemperature = GetTemperatureSpecId;
            var forgeTypeIdCurrent = GetCurrentSpecId;

            var formatOptionsTemperature = units.GetFormatOptions(forgeTypeIdTemperature);
            // A separate fetch is stored for restoring while the first one is edited. Calling
            // Apply twice without Restore replaces the saved value with the already changed
            // setting.
            ElectricalTemperatureFormatOptions = units.GetFormatOptions(forgeTypeIdTemperature);
            formatOptionsTemperature.Accuracy = 1;
            units.SetFormatOptions(forgeTypeIdTemperature, formatOptionsTemperature);

            var formatOptionsCurrent = units.GetFormatOptions(forgeTypeIdCurrent);
            CurrentTypeFormatOptions = units.GetFormatOptions(forgeTypeIdCurrent);
            // Current is shown with the ampere symbol and accuracy 1, the same accuracy given to
            // temperature above.
            formatOptionsCurrent.SetSymbolTypeId(SymbolTypeId.Ampere);
            formatOptionsCurrent.Accuracy = 1;
            units.SetFormatOptions(forgeTypeIdCurrent, formatOptionsCurrent);

            // SetUnits changes the document, so it runs inside its own transaction.
            using (var transaction = new Transaction(document))
            {
                transaction.Start(StringTable.SetUnits());
                document.SetUnits(units);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Set the <see cref="Document"/> to previous Units.
        /// </summary>
        /// <param name="document"></param>
        public static void RestoreElectricalUnits(this Document document)
        {
            var units = document.GetUnits();
            var forgeTypeIdTemperature = GetTemperatureSpecId;
            var forgeTypeIdCurrent = GetCurrentSpecId;

            // Each spec is restored only if Apply saved it. The saved fields are not cleared, so a
            // later Restore writes the same values again, and the transaction runs even when
            // nothing was saved.
            if(ElectricalTemperatureFormatOptions != null)
            {
                units.SetFormatOptions(forgeTypeIdTemperature, ElectricalTemperatureFormatOptions);
            }

            if(CurrentTypeFormatOptions != null)
            {
                units.SetFormatOptions(forgeTypeIdCurrent, CurrentTypeFormatOptions);
            }

            using (var transaction = new Transaction(document))
            {
                transaction.Start(StringTable.SetUnits());
                document.SetUnits(units);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Set the <see cref="Document"/> to Revit Electrical to be Enabled.
        /// </summary>
        /// <param name="document"></param>
        public static void EnableElectrical(this Document document)
        {
            var application = document.Application;
            if (application.IsElectricalEnabled)
                return;

            application.IsElectricalEnabled = true;
        }
    }
}
