/*
 * Gives electrical systems typed accessors for the diagram parameters. Each extension method
 * passes the system to the Factory of the same-named entry in Parameters and returns the resulting
 * UnitParameterFactory. Parameters.cs calls these accessors again wherever it reads, clears,
 * defaults or writes a value. That keeps the typed definitions in one place, and the circuit logic
 * works only through Value, ValueClear, IsValueClear and ValueDefault.
 */
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions.Parameters;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;

namespace zalrator.WireInConduit.Revit.Core.Circuit.Extensions
{
    /// <summary>
    /// The return types set how callers treat each value: currents, short circuit, protection and
    /// voltage come back as double, group and poles as int, and the type entries as string.
    /// </summary>
    internal static class CircuitExtensions
    {

        #region Adiction

        /// <summary>
        /// DI_Current
        /// </summary>
        public static UnitParameterFactory<double> DI_Current(this ElectricalSystem electricalSystem)
        {
            // Parameters.cs reads this to decide whether a panel's DPS_Current gets a default; a
            // value above zero here keeps it from being defaulted.
            return Parameters.DI_Current.Factory(electricalSystem);
        }

        /// <summary>
        /// DI_Short_Circuit
        /// </summary>
        public static UnitParameterFactory<double> DI_Short_Circuit(this ElectricalSystem electricalSystem)
        {
            return Parameters.DI_Short_Circuit.Factory(electricalSystem);
        }

        /// <summary>
        /// DI_Type
        /// </summary>
        public static UnitParameterFactory<string> DI_Type(this ElectricalSystem electricalSystem)
        {
            return Parameters.DI_Type.Factory(electricalSystem);
        }

        #endregion

        #region Subtraction
        /// <summary>
        /// DR_Current
        /// </summary>
        public static UnitParameterFactory<double> DR_Current(this ElectricalSystem electricalSystem)
        {
            return Parameters.DR_Current.Factory(electricalSystem);
        }

        /// <summary>
        /// DR_Group
        /// </summary>
        public static UnitParameterFactory<int> DR_Group(this ElectricalSystem electricalSystem)
        {
            // Only a value above zero puts a circuit into a shared group in GroupDRs. Zero or less
            // leaves it keyed by its negated StartSlot, and DRUpdateElectricalSystem then clears
            // every DR and DR_DI entry.
            return Parameters.DR_Group.Factory(electricalSystem);
        }

        /// <summary>
        /// DR_Poles
        /// </summary>
        public static UnitParameterFactory<int> DR_Poles(this ElectricalSystem electricalSystem)
        {
            // UpdateElectricalSystems writes this as the neutral conductor count plus the number
            // of loaded phases, the same value for every circuit in a group.
            return Parameters.DR_Poles.Factory(electricalSystem);
        }

        /// <summary>
        /// DR_Protection
        /// </summary>
        public static UnitParameterFactory<double> DR_Protection(this ElectricalSystem electricalSystem)
        {
            return Parameters.DR_Protection.Factory(electricalSystem);
        }

        /// <summary>
        /// DR_Type
        /// </summary>
        public static UnitParameterFactory<string> DR_Type(this ElectricalSystem electricalSystem)
        {
            return Parameters.DR_Type.Factory(electricalSystem);
        }

        #endregion

        #region Addition

        /// <summary>
        /// DR_DI_Current
        /// </summary>
        public static UnitParameterFactory<double> DR_DI_Current(this ElectricalSystem electricalSystem)
        {
            // IsDIDR tests whether this value is above zero, and the circuit with the highest
            // value supplies the DR_DI entries copied across its group.
            return Parameters.DR_DI_Current.Factory(electricalSystem);
        }

        /// <summary>
        /// DR_DI_Short_Circuit
        /// </summary>
        public static UnitParameterFactory<double> DR_DI_Short_Circuit(this ElectricalSystem electricalSystem)
        {
            return Parameters.DR_DI_Short_Circuit.Factory(electricalSystem);
        }

        /// <summary>
        /// DR_DI_Type
        /// </summary>
        public static UnitParameterFactory<string> DR_DI_Type(this ElectricalSystem electricalSystem)
        {
            return Parameters.DR_DI_Type.Factory(electricalSystem);
        }

        #endregion

        #region Multiplication

        /// <summary>
        /// DPS_Current
        /// </summary>
        public static UnitParameterFactory<double> DPS_Current(this ElectricalSystem electricalSystem)
        {
            // IsDPS tests whether this value is above zero; at zero or less,
            // DPSUpdateElectricalSystem clears the current, type and voltage together.
            return Parameters.DPS_Current.Factory(electricalSystem);
        }

        /// <summary>
        /// DPS_Type
        /// </summary>
        public static UnitParameterFactory<string> DPS_Type(this ElectricalSystem electricalSystem)
        {
            return Parameters.DPS_Type.Factory(electricalSystem);
        }

        /// <summary>
        /// DPS_Voltage
        /// </summary>
        public static UnitParameterFactory<double> DPS_Voltage(this ElectricalSystem electricalSystem)
        {
            return Parameters.DPS_Voltage.Factory(electricalSystem);
        }

        #endregion
    }
}
