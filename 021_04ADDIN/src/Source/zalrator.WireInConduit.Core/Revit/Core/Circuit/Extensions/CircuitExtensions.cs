/*
 * Exposes each diagram parameter of an electrical circuit as an extension method on
 * ElectricalSystem. Each method passes the circuit to the Factory method of the static definition
 * with the same name and returns the resulting accessor. No state is kept here, so every call
 * builds a fresh accessor for that circuit.
 */
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions.Parameters;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;

namespace zalrator.WireInConduit.Revit.Core.Circuit.Extensions
{
    /// <summary>
    /// Members are grouped by prefix (DI, DR, DR_DI, DPS), with the generic argument matching each
    /// value's type: double for currents and voltage, int for group and poles, string for types.
    /// </summary>
    internal static class CircuitExtensions
    {
        /// <summary>
        /// Callers read and write through the returned accessor, using Value, IsValueClear,
        /// ValueClear and ValueDefault.
        /// </summary>
        public static UnitParameterFactory<double> DI_Current(this ElectricalSystem electricalSystem) => Parameters.DI_Current.Factory(electricalSystem);
        public static UnitParameterFactory<double> DI_Short_Circuit(this ElectricalSystem electricalSystem) => Parameters.DI_Short_Circuit.Factory(electricalSystem);
        public static UnitParameterFactory<string> DI_Type(this ElectricalSystem electricalSystem) => Parameters.DI_Type.Factory(electricalSystem);

        public static UnitParameterFactory<double> DR_Current(this ElectricalSystem electricalSystem) => Parameters.DR_Current.Factory(electricalSystem);
        public static UnitParameterFactory<int> DR_Group(this ElectricalSystem electricalSystem) => Parameters.DR_Group.Factory(electricalSystem);
        public static UnitParameterFactory<int> DR_Poles(this ElectricalSystem electricalSystem) => Parameters.DR_Poles.Factory(electricalSystem);
        public static UnitParameterFactory<double> DR_Protection(this ElectricalSystem electricalSystem) => Parameters.DR_Protection.Factory(electricalSystem);
        public static UnitParameterFactory<string> DR_Type(this ElectricalSystem electricalSystem) => Parameters.DR_Type.Factory(electricalSystem);

        /// <summary>
        /// The DR_DI set holds values that are shared across a whole DR group by
        /// Parameters.UpdateElectricalSystems.
        /// </summary>
        public static UnitParameterFactory<double> DR_DI_Current(this ElectricalSystem electricalSystem) => Parameters.DR_DI_Current.Factory(electricalSystem);
        public static UnitParameterFactory<double> DR_DI_Short_Circuit(this ElectricalSystem electricalSystem) => Parameters.DR_DI_Short_Circuit.Factory(electricalSystem);
        public static UnitParameterFactory<string> DR_DI_Type(this ElectricalSystem electricalSystem) => Parameters.DR_DI_Type.Factory(electricalSystem);

        public static UnitParameterFactory<double> DPS_Current(this ElectricalSystem electricalSystem) => Parameters.DPS_Current.Factory(electricalSystem);
        public static UnitParameterFactory<string> DPS_Type(this ElectricalSystem electricalSystem) => Parameters.DPS_Type.Factory(electricalSystem);
        public static UnitParameterFactory<double> DPS_Voltage(this ElectricalSystem electricalSystem) => Parameters.DPS_Voltage.Factory(electricalSystem);
    }
}
