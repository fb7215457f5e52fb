/*
 * Defines circuit parameters as typed UnitParameter descriptors. Each pairs a name, a Forge data
 * type, the Electrical Loads group, the electrical circuit category and a default value, and
 * measured values also get a unit symbol. Most entries are expression-bodied properties that set a
 * fixed GUID, so every read builds a new descriptor and no caller can alter another caller's
 * default. The two FC entries are static fields created once at type initialization, and they set
 * no GUID. Unit-bearing defaults are plain numbers stored beside their symbol; only the voltage
 * default is computed through a conversion helper.
 */
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using UnitSymbols = zalrator.WireInConduit.Extensions.UtilUnits;
using zalrator.WireInConduit.Extensions.Parameters;
using System;

namespace zalrator.WireInConduit.Revit.Core.Circuit.Extensions
{
    public class Parameters
    {
        #region Parameters

        /// <summary>
        /// Current parameter with a default of zero amps; DR_DI_Current has the same type, symbol
        /// and default under its own GUID.
        /// </summary>
        public static UnitParameter<Double> DI_Current => new UnitParameter<Double>
        {
            Name = "DI_Current",
            Guid = new Guid("9D0E2093-F5B6-4624-8674-CC8936F9FE39"),
            Type = ForgeParameterTypeId.Current,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 0.00,
            UnitSymbol = UnitSymbols.Current_A
        };

        /// <summary>
        /// A text parameter, so it has no unit symbol. Its default, the literal 1000VI, is the same
        /// as that of DR_DI_Type.
        /// </summary>
        public static UnitParameter<String> DI_Type => new UnitParameter<String>
        {
            Name = "DI_Type",
            Guid = new Guid("BCC53FD8-354D-41C3-9C7D-79DC14E83E7D"),
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = "1000VI"
        };

        /// <summary>
        /// The default 3000 is stored as written. The kA symbol is kept beside it and is not
        /// applied to the number here.
        /// </summary>
        public static UnitParameter<double> DI_Short_Circuit => new UnitParameter<double>
        {
            Name = "DI_Short_Circuit",
            Guid = new Guid("56B37CE9-0D34-4006-9266-D89B72B586EE"),
            Type = ForgeParameterTypeId.Current,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 3000,
            UnitSymbol = UnitSymbols.Current_kA
        };

        /// <summary>
        /// Same current type and kA symbol as DI_Short_Circuit, with a default of 20000.0 stored as
        /// written.
        /// </summary>
        public static UnitParameter<double> DPS_Current => new UnitParameter<double>
        {
            Name = "DPS_Current",
            Guid = new Guid("AB53E91D-635D-41B7-9CF7-6DEDD7AA3B13"),
            Type = ForgeParameterTypeId.Current,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 20000.0,
            UnitSymbol = UnitSymbols.Current_kA
        };

        /// <summary>
        /// Electrical potential parameter shown with the V symbol. Unlike the other numeric
        /// defaults, its value is computed by a conversion helper from 275 instead of being written
        /// directly.
        /// </summary>
        public static UnitParameter<double> DPS_Voltage => new UnitParameter<double>
        {
            Name = "DPS_Voltage",
            Guid = new Guid("8301D533-4398-44E7-B600-E8623D90390C"),
            Type = ForgeParameterTypeId.ElectricalPotential,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = UnitConversion.ToSquareFeet(275d),
            UnitSymbol = UnitSymbols.Voltage_V
        };

        /// <summary>
        /// Text parameter with default Iclass_II and no unit symbol.
        /// </summary>
        public static UnitParameter<String> DPS_Type => new UnitParameter<String>
        {
            Name = "DPS_Type",
            Guid = new Guid("D840B6E9-2A47-4B5B-8DBC-F078ED1DE830"),
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = "Iclass_II"
        };

        /// <summary>
        /// Current parameter with a default of 25 and the A symbol.
        /// </summary>
        public static UnitParameter<double> DR_Current => new UnitParameter<double>
        {
            Name = "DR_Current",
            Guid = new Guid("C482DD2C-C19E-4CE8-A1F4-C4E269D85E44"),
            Type = ForgeParameterTypeId.Current,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 25,
            UnitSymbol = UnitSymbols.Current_A
        };

        /// <summary>
        /// Integer parameter defaulting to 0 with no unit symbol; DR_Poles has the same shape with
        /// a different GUID.
        /// </summary>
        public static UnitParameter<int> DR_Group => new UnitParameter<int>
        {
            Name = "DR_Group",
            Guid = new Guid("2BC79F9A-C9A5-47C1-876B-65A1190BFFB6"),
            Type = ForgeParameterTypeId.Int.Integer,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 0
        };

        /// <summary>
        /// The text default contains a non-ASCII character, so the file's encoding must be
        /// preserved when it is edited.
        /// </summary>
        public static UnitParameter<string> DR_Type => new UnitParameter<string>
        {
            Name = "DR_Type",
            Guid = new Guid("AA3765D0-B2A2-418A-9D59-3B73F8792C14"),
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = "Electromagnético"
        };

        /// <summary>
        /// The default 0.030 is paired with the mA symbol and stored as written, with no
        /// conversion.
        /// </summary>
        public static UnitParameter<double> DR_Protection => new UnitParameter<double>
        {
            Name = "DR_Protection",
            Guid = new Guid("8815FBF6-2C58-4F09-87DD-BAB7E7FB1549"),
            Type = ForgeParameterTypeId.Current,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 0.030,
            UnitSymbol = UnitSymbols.Current_mA
        };

        /// <summary>
        /// Integer parameter defaulting to 0, matching DR_Group in type and default.
        /// </summary>
        public static UnitParameter<int> DR_Poles => new UnitParameter<int>
        {
            Name = "DR_Poles",
            Guid = new Guid("B2546422-8F12-4A88-B54E-60CA5F2D74FE"),
            Type = ForgeParameterTypeId.Int.Integer,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 0
        };

        /// <summary>
        /// Current parameter defaulting to zero with the A symbol; only its name and GUID differ
        /// from DI_Current.
        /// </summary>
        public static UnitParameter<double> DR_DI_Current => new UnitParameter<double>
        {
            Name = "DR_DI_Current",
            Guid = new Guid("731004B6-96D0-4C0F-8B5B-AF21C7878FAD"),
            Type = ForgeParameterTypeId.Current,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 0.00,
            UnitSymbol = UnitSymbols.Current_A
        };

        /// <summary>
        /// Text parameter with the same 1000VI default as DI_Type under a separate GUID.
        /// </summary>
        public static UnitParameter<String> DR_DI_Type => new UnitParameter<String>
        {
            Name = "DR_DI_Type",
            Guid = new Guid("F2CF90A9-59D2-43A9-B374-40F47DCC0A19"),
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = "1000VI"
        };

        /// <summary>
        /// Same type, kA symbol and default of 3000 as DI_Short_Circuit under a separate GUID.
        /// </summary>
        public static UnitParameter<double> DR_DI_Short_Circuit => new UnitParameter<double>
        {
            Name = "DR_DI_Short_Circuit",
            Guid = new Guid("263623FC-CE31-40BA-8BB3-C2CF4586FBCF"),
            Type = ForgeParameterTypeId.Current,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 3000,
            UnitSymbol = UnitSymbols.Current_kA
        };

        /// <summary>
        /// A static field, not a property, so it is initialized once instead of on every read. Its
        /// Name FC_Ambient differs from the member name P_FCA, it sets no Guid, and its unitless
        /// Number type defaults to 1.
        /// </summary>
        public static UnitParameter<double> P_FCA = new UnitParameter<double>
        {
            Name = "FC_Ambient",
            Type = ForgeParameterTypeId.Number,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 1
        };

        /// <summary>
        /// Same shape as P_FCA: a static field with the unitless Number type, a default of 1, the
        /// Name FC_Temperature and no Guid set.
        /// </summary>
        public static UnitParameter<double> P_FCT = new UnitParameter<double>
        {
            Name = "FC_Temperature",
            Type = ForgeParameterTypeId.Number,
            Group = ForgeGroupTypeId.ElectricalLoads,
            Category = BuiltInCategory.OST_ElectricalCircuit,
            Value = 1
        };

        #endregion Parameters
    }
}
