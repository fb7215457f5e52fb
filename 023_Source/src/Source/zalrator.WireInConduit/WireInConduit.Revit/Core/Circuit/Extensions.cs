/*
 * Gives each power-circuit diagram parameter a short extension method on ElectricalSystem. Each
 * method passes the circuit to the Factory method of the matching definition in
 * Circuit.Extensions.Parameters and returns the UnitParameterFactory that Parameters.cs uses to
 * read, set, clear or default that circuit's value. The definitions fall into four families (DI,
 * DR, DR_DI and DPS), and each family's methods sit together under its own heading. Every call
 * builds a fresh factory for the given circuit, so it holds no state between calls.
 */
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions.Parameters;
using CircuitExtensions = zalrator.WireInConduit.Revit.Core.Circuit.Extensions;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// The generic argument of each return type gives the value type: double for currents,
    /// short-circuit and voltage values, string for types, and int for group and pole counts.
    /// </summary>
    internal static class ParameterFactoryExtensions
    {
        // DI_*

        public static UnitParameterFactory<double> DiCurrentFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DI_Current.Factory(value); }
        public static UnitParameterFactory<double> DiShortCircuitFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DI_Short_Circuit.Factory(value); }
        public static UnitParameterFactory<string> DiTypeFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DI_Type.Factory(value); }

        // DR_*

        public static UnitParameterFactory<double> DrCurrentFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DR_Current.Factory(value); }
        /// <summary>
        /// The group number read here decides which circuits Parameters.GetGroupNumber places in
        /// one shared DR group; zero or negative means the circuit is ungrouped.
        /// </summary>
        public static UnitParameterFactory<int> DrGroupFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DR_Group.Factory(value); }
        /// <summary>
        /// The pole count is written back by Parameters.UpdateElectricalSystems as one neutral pole
        /// plus one pole per phase that carries current.
        /// </summary>
        public static UnitParameterFactory<int> DrPolesFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DR_Poles.Factory(value); }
        public static UnitParameterFactory<double> DrProtectionFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DR_Protection.Factory(value); }
        public static UnitParameterFactory<string> DrTypeFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DR_Type.Factory(value); }

        // DR_DI_*

        public static UnitParameterFactory<double> DrDiCurrentFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DR_DI_Current.Factory(value); }
        public static UnitParameterFactory<double> DrDiShortCircuitFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DR_DI_Short_Circuit.Factory(value); }
        public static UnitParameterFactory<string> DrDiTypeFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DR_DI_Type.Factory(value); }

        // DPS_*
        public static UnitParameterFactory<double> DpsCurrentFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DPS_Current.Factory(value); }
        /// <summary>
        /// A positive DPS_Current value is what Parameters.IsDPS tests, while the DPS type and
        /// voltage are kept only when that current is positive.
        /// </summary>
        public static UnitParameterFactory<string> DpsTypeFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DPS_Type.Factory(value); }
        public static UnitParameterFactory<double> DpsVoltageFactory(this ElectricalSystem value) { return CircuitExtensions.Parameters.DPS_Voltage.Factory(value); }
    }
}
