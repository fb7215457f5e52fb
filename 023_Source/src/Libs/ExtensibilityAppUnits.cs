/*
 * Reads the project's display units to get conversion factors and labels from Revit's internal
 * units, and applies preset unit formats to FormatOptions and schedule fields. The factor helpers
 * look up the FormatOptions the document uses for a spec and convert one internal unit into that
 * display unit. Each TheUnit preset bundles a spec, a unit, a symbol and a rounding accuracy.
 * SetTheUnit on a ScheduleField reads the field's options, applies a preset through the
 * FormatOptions overload and writes the options back.
 */
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Extensions
{
    public static class UtilUnits
    {
        /// <summary>
        /// Returns how many project length units equal one internal unit, so internal values are
        /// multiplied by it for display; with the project set to meters the factor is 0.3048,
        /// turning an internal 10 into 3.048.
        /// </summary>
        public static double UnitsConvertFactorLength(this Document document)
        {
            Units projectUnit = document.GetUnits();
            ForgeTypeId spec = SpecTypeId.Length;
            ForgeTypeId unitTypeId = projectUnit.GetFormatOptions(spec).GetUnitTypeId();
            return UnitUtils.ConvertFromInternalUnits(1, unitTypeId);
        }

        /// <summary>
        /// Same factor for any parameter: the definition's data type picks which format options are
        /// read, so a current parameter gets the project's current unit instead of length.
        /// </summary>
        public static double UnitsConvertFactor(Document document, Definition definition)
        {
            Units projectUnit = document.GetUnits();
            ForgeTypeId spec = definition.GetDataType();
            ForgeTypeId unitTypeId = projectUnit.GetFormatOptions(spec).GetUnitTypeId();
            return UnitUtils.ConvertFromInternalUnits(1, unitTypeId);
        }

        /// <summary>
        /// Returns the label of the symbol the project shows for this parameter's spec, not the
        /// name of the unit.
        /// </summary>
        public static string UnitsConvertLabel(Document document, Definition definition)
        {
            Units projectUnit = document.GetUnits();
            ForgeTypeId spec = definition.GetDataType();
            var format = projectUnit.GetFormatOptions(spec);
            ForgeTypeId unitTypeId = format.GetUnitTypeId();
            return LabelUtils.GetLabelForSymbol(format.GetSymbolTypeId());
        }
        
        /// <summary>
        /// Applies a preset only when the options accept its spec. Any exception is swallowed, so a
        /// failure on the symbol or accuracy keeps the unit that was already set and the caller is
        /// not told.
        /// </summary>
        public static void SetTheUnit(this FormatOptions format, TheUnit theUnit)
        {
            try
            {
                if (format.IsValidForSpec(theUnit.Spec))
                {
                    // SetUnitTypeId is only accepted once UseDefault is false, so this switch has
                    // to come before it.
                    if (format.UseDefault) // UseDefault can't set
                    {
                        format.UseDefault = false;
                    }
                    format.SetUnitTypeId(theUnit.Unit);
                    format.SetSymbolTypeId(theUnit.Symbol);
                    format.Accuracy = theUnit.Accuracy;
                }

            }
            catch { }
        }

        /// <summary>
        /// A null preset leaves the field untouched. The edited options are written back with
        /// SetFormatOptions so the change reaches the field, and the field is returned for
        /// chaining.
        /// </summary>
        public static ScheduleField SetTheUnit(this ScheduleField scheduleField, TheUnit theUnit)
        {
            if (theUnit != null)
            {
                var format = scheduleField.GetFormatOptions();
                SetTheUnit(format, theUnit);
                scheduleField.SetFormatOptions(format);
            }
            return scheduleField;
        }

        /// <summary>
        /// Meters rounded to 0.01, so 12.347 m shows as 12.35 m; Meter_M below rounds to whole
        /// meters.
        /// </summary>
        public static TheUnit Meter_M02 = new TheUnit()
        {
            Spec = SpecTypeId.Length,
            Unit = UnitTypeId.Meters,
            Symbol = SymbolTypeId.Meter,
            Accuracy = 0.01,
        };
        public static TheUnit Meter_M = new TheUnit
        {
            Spec = SpecTypeId.Length,
            Unit = UnitTypeId.Meters,
            Symbol = SymbolTypeId.Meter,
            Accuracy = 1.0,
        };

        public static TheUnit Current_mA = new TheUnit
        {
            Spec = SpecTypeId.Current,
            Unit = UnitTypeId.Milliamperes,
            Symbol = SymbolTypeId.MA,
            Accuracy = 1.0,
        };

        public static TheUnit Current_A = new TheUnit
        {
            Spec = SpecTypeId.Current,
            Unit = UnitTypeId.Amperes,
            Symbol = SymbolTypeId.Ampere,
            Accuracy = 1.0,
        };


        public static TheUnit Current_A02 = new TheUnit
        {
            Spec = SpecTypeId.Current,
            Unit = UnitTypeId.Amperes,
            Symbol = SymbolTypeId.Ampere,
            Accuracy = 0.01,
        };

        public static TheUnit Current_kA = new TheUnit
        {
            Spec = SpecTypeId.Current,
            Unit = UnitTypeId.Kiloamperes,
            Symbol = SymbolTypeId.KA,
            Accuracy = 1.0,
        };

        /// <summary>
        /// No Accuracy is given, so the TheUnit default of 1.0 applies; the same holds for
        /// Voltage_V and ElectricalTemperature.
        /// </summary>
        public static TheUnit Voltage_kV = new TheUnit
        {
            Spec = SpecTypeId.ElectricalPotential,
            Unit = UnitTypeId.Kilovolts,
            Symbol = SymbolTypeId.KV,
        };

        public static TheUnit Voltage_V = new TheUnit
        {
            Spec = SpecTypeId.ElectricalPotential,
            Unit = UnitTypeId.Volts,
            Symbol = SymbolTypeId.Volt,
        };

        public static TheUnit ElectricalTemperature = new TheUnit
        {
            Spec = SpecTypeId.ElectricalTemperature,
            Unit = UnitTypeId.Celsius,
            Symbol = SymbolTypeId.DegreeC,
        };


        /// <summary>
        /// Holder for one unit preset; Unit and Symbol start as null and Accuracy as 1.0 until they
        /// are set.
        /// </summary>
        public class TheUnit
        {
            public ForgeTypeId Spec { get; set; }
            public ForgeTypeId Unit { get; set; } = null;
            public ForgeTypeId Symbol { get; set; } = null;
            public double Accuracy { get; set; } = 1.0;
        }
    }
}
