// Part of the stand-in for Autodesk Revit: document units, format options, conversion to and from internal units
// (feet, amperes, volts), formatting and parsing of values. The catalog of specs, units and symbols is the stand-in's own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum UnitSystem { Metric }

    /// <summary>The stand-in's own: which units a spec may show, how many of each make one internal unit, and their symbols.</summary>
    internal static class UnitCatalog
    {
        internal class Unit { internal ForgeTypeId Id; internal double PerInternal; internal ForgeTypeId[] Symbols; }

        static Unit U(ForgeTypeId id, double perInternal, params ForgeTypeId[] symbols) => new Unit { Id = id, PerInternal = perInternal, Symbols = symbols };

        static readonly Unit[] lengths =
        {
            U(UnitTypeId.Millimeters, 304.8, SymbolTypeId.Mm), U(UnitTypeId.Centimeters, 30.48, SymbolTypeId.Cm), U(UnitTypeId.Meters, 0.3048, SymbolTypeId.Meter),
            U(UnitTypeId.Feet, 1, SymbolTypeId.Ft), U(UnitTypeId.Inches, 12, SymbolTypeId.In),
        };

        internal static readonly Dictionary<ForgeTypeId, Unit[]> Specs = new Dictionary<ForgeTypeId, Unit[]>
        {
            [SpecTypeId.Number] = new[] { U(UnitTypeId.General, 1), U(UnitTypeId.Fixed, 1) },
            [SpecTypeId.Length] = lengths,
            [SpecTypeId.WireDiameter] = lengths,
            [SpecTypeId.ConduitSize] = lengths,
            [SpecTypeId.Current] = new[] { U(UnitTypeId.Amperes, 1, SymbolTypeId.Ampere), U(UnitTypeId.Kiloamperes, 0.001, SymbolTypeId.KA), U(UnitTypeId.Milliamperes, 1000, SymbolTypeId.MA) },
            [SpecTypeId.ElectricalPotential] = new[] { U(UnitTypeId.Volts, 1, SymbolTypeId.Volt), U(UnitTypeId.Kilovolts, 0.001, SymbolTypeId.KV) },
            [SpecTypeId.ElectricalTemperature] = new[] { U(UnitTypeId.Celsius, 1, SymbolTypeId.DegreeC) }, // kept as given, no conversion
        };

        internal static readonly Dictionary<ForgeTypeId, string> Labels = new Dictionary<ForgeTypeId, string>
        {
            [SymbolTypeId.Mm] = "mm", [SymbolTypeId.Cm] = "cm", [SymbolTypeId.Meter] = "m", [SymbolTypeId.Ft] = "ft", [SymbolTypeId.In] = "in",
            [SymbolTypeId.Ampere] = "A", [SymbolTypeId.KA] = "kA", [SymbolTypeId.MA] = "mA", [SymbolTypeId.Volt] = "V", [SymbolTypeId.KV] = "kV",
        };

        /// <summary>The metric defaults of a new document: unit, symbol, accuracy.</summary>
        internal static FormatOptions Default(ForgeTypeId spec)
        {
            if (spec == SpecTypeId.Length) return new FormatOptions(UnitTypeId.Millimeters) { Accuracy = 1 };
            if (spec == SpecTypeId.WireDiameter) return new FormatOptions(UnitTypeId.Millimeters, SymbolTypeId.Mm) { Accuracy = 0.01 };
            if (spec == SpecTypeId.ConduitSize) return new FormatOptions(UnitTypeId.Millimeters, SymbolTypeId.Mm) { Accuracy = 1 };
            if (spec == SpecTypeId.Current) return new FormatOptions(UnitTypeId.Amperes, SymbolTypeId.Ampere) { Accuracy = 0.01 };
            if (spec == SpecTypeId.ElectricalPotential) return new FormatOptions(UnitTypeId.Volts, SymbolTypeId.Volt) { Accuracy = 1 };
            if (spec == SpecTypeId.ElectricalTemperature) return new FormatOptions(UnitTypeId.Celsius, SymbolTypeId.DegreeC) { Accuracy = 1 };
            return new FormatOptions(UnitTypeId.General) { Accuracy = 0.01 };
        }

        internal static Unit[] UnitsOf(ForgeTypeId spec) =>
            spec != null && Specs.TryGetValue(spec, out var units) ? units : throw new Exceptions.ArgumentException($"{spec} is not a measurable spec.");

        internal static Unit Find(ForgeTypeId unit) =>
            Specs.Values.SelectMany(u => u).FirstOrDefault(u => u.Id == unit) ?? throw new Exceptions.ArgumentException($"{unit} is not a unit.");
    }

    public partial class FormatOptions
    {
        ForgeTypeId unit, symbol;
        double accuracy = 0.01;

        public FormatOptions() { UseDefault = true; unit = UnitTypeId.General; symbol = new ForgeTypeId(); }
        public FormatOptions(ForgeTypeId unitTypeId) : this(unitTypeId, new ForgeTypeId()) { }
        public FormatOptions(ForgeTypeId unitTypeId, ForgeTypeId symbolTypeId) { SetUnitTypeId(unitTypeId); SetSymbolTypeId(symbolTypeId); }

        public bool UseDefault { get; set; }
        public double Accuracy
        {
            get => accuracy;
            set { if (!(value > 0)) throw new Exceptions.ArgumentException("The accuracy must be positive."); accuracy = value; }
        }

        public ForgeTypeId GetUnitTypeId() => unit;
        public ForgeTypeId GetSymbolTypeId() => symbol;
        public void SetUnitTypeId(ForgeTypeId unitTypeId) { UnitCatalog.Find(unitTypeId); unit = unitTypeId; symbol = new ForgeTypeId(); }
        public void SetSymbolTypeId(ForgeTypeId symbolTypeId)
        {
            if (!GetValidSymbols(unit).Contains(symbolTypeId ?? new ForgeTypeId())) throw new Exceptions.ArgumentException($"{symbolTypeId} is not a symbol of {unit}.");
            symbol = symbolTypeId ?? new ForgeTypeId();
        }

        /// <summary>The symbols a unit may show; the first, empty one stands for no symbol.</summary>
        public static IList<ForgeTypeId> GetValidSymbols(ForgeTypeId unitTypeId) =>
            new[] { new ForgeTypeId() }.Concat(UnitCatalog.Find(unitTypeId).Symbols).ToList();

        internal FormatOptions Copy() => new FormatOptions { UseDefault = UseDefault, unit = unit, symbol = symbol, accuracy = accuracy };
    }

    public partial class Units
    {
        readonly Dictionary<ForgeTypeId, FormatOptions> options = new Dictionary<ForgeTypeId, FormatOptions>();

        public Units(UnitSystem unitSystem) { }

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId)
        {
            UnitCatalog.UnitsOf(specTypeId);
            return options.TryGetValue(specTypeId, out var o) ? o.Copy() : UnitCatalog.Default(specTypeId);
        }

        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions formatOptions)
        {
            if (!UnitCatalog.UnitsOf(specTypeId).Any(u => u.Id == formatOptions.GetUnitTypeId()))
                throw new Exceptions.ArgumentException($"{formatOptions.GetUnitTypeId()} is not a unit of {specTypeId}.");
            options[specTypeId] = formatOptions.Copy();
        }
    }

    public static partial class UnitUtils
    {
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / UnitCatalog.Find(unitTypeId).PerInternal;
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * UnitCatalog.Find(unitTypeId).PerInternal;
        public static IList<ForgeTypeId> GetValidUnits(ForgeTypeId specTypeId) => UnitCatalog.UnitsOf(specTypeId).Select(u => u.Id).ToList();
    }

    public static partial class LabelUtils
    {
        public static string GetLabelForSymbol(ForgeTypeId symbolTypeId) =>
            UnitCatalog.Labels.TryGetValue(symbolTypeId, out var label) ? label : throw new Exceptions.ArgumentException($"{symbolTypeId} is not a symbol.");
    }

    public static partial class UnitFormatUtils
    {
        /// <summary>Converts from internal units, rounds to the accuracy and adds the symbol of the spec's format options.</summary>
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing)
        {
            var options = units.GetFormatOptions(specTypeId);
            var shown = UnitUtils.ConvertFromInternalUnits(value, options.GetUnitTypeId());
            var digits = Math.Max(0, (int)Math.Ceiling(-Math.Log10(options.Accuracy) - 1e-9));
            shown = Math.Round(shown / options.Accuracy) * options.Accuracy;
            var text = options.GetUnitTypeId() == UnitTypeId.General
                ? Math.Round(shown, digits).ToString("0.##########", CultureInfo.InvariantCulture)
                : shown.ToString("F" + digits, CultureInfo.InvariantCulture);
            return options.GetSymbolTypeId().Empty() ? text : text + " " + LabelUtils.GetLabelForSymbol(options.GetSymbolTypeId());
        }

        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value) =>
            TryParse(units, specTypeId, stringToParse, out value, out _);

        /// <summary>Reads a number, with or without the symbol of one of the spec's units, into internal units.</summary>
        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value, out string message)
        {
            value = 0;
            message = null;
            var text = (stringToParse ?? "").Trim();
            var unit = units.GetFormatOptions(specTypeId).GetUnitTypeId();
            foreach (var candidate in UnitCatalog.UnitsOf(specTypeId))
                foreach (var symbol in candidate.Symbols)
                {
                    var label = UnitCatalog.Labels[symbol];
                    if (text.EndsWith(label, StringComparison.Ordinal) && double.TryParse(text.Substring(0, text.Length - label.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                    {
                        text = text.Substring(0, text.Length - label.Length).Trim();
                        unit = candidate.Id;
                    }
                }
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                message = $"\"{stringToParse}\" is not a valid value.";
                return false;
            }
            value = UnitUtils.ConvertToInternalUnits(number, unit);
            return true;
        }
    }

    public partial class Document
    {
        Units units;

        public Units GetUnits() => units ?? (units = new Units(UnitSystem.Metric));
    }
}
