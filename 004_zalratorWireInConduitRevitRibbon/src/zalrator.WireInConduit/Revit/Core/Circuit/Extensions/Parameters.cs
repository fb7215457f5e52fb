using Autodesk.Revit.DB;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Parameters;

namespace zalrator.WireInConduit.Revit.Core.Circuit.Extensions
{
    /// <summary>
    /// The circuit parameters of the protective devices: breaker (DI), residual-current device (DR) with its
    /// breaker (DR_DI), surge protective device (DPS). Currents, voltages in Revit's internal units (A, V).
    /// </summary>
    public static class Parameters
    {
        public static readonly UnitParameter<double> DI_Current = new UnitParameter<double>("RI_DI_Current", "2C6A7595-8763-4DF6-93C7-E79AE09BDAF9", SpecTypeId.Current, UtilUnits.Current_A, 0);
        public static readonly UnitParameter<string> DI_Type = new UnitParameter<string>("RI_DI_Type", "78E49B87-A27A-40F8-B142-DADCD42D87AA", SpecTypeId.String.Text, null, "C");
        public static readonly UnitParameter<double> DI_Short_Circuit = new UnitParameter<double>("RI_DI_Short_Circuit", "C89B61A1-046C-4772-8D33-66023D30C99E", SpecTypeId.Current, UtilUnits.Current_kA, 3000);

        public static readonly UnitParameter<int> DR_Group = new UnitParameter<int>("RI_DR_Group", "2CD46580-ADF7-4F33-AC13-80BC0E61FDC9", SpecTypeId.Int.Integer, null, 0);
        public static readonly UnitParameter<double> DR_Current = new UnitParameter<double>("RI_DR_Current", "3C76B383-4254-4224-A21E-F74245387112", SpecTypeId.Current, UtilUnits.Current_A, 25);
        public static readonly UnitParameter<string> DR_Type = new UnitParameter<string>("RI_DR_Type", "2295C19A-92B4-4418-BF94-8F825DC509D2", SpecTypeId.String.Text, null, "AC");
        public static readonly UnitParameter<double> DR_Protection = new UnitParameter<double>("RI_DR_Protection", "F2AC6E94-7715-4F5B-B3B4-A8E4BA3DACBC", SpecTypeId.Current, UtilUnits.Current_mA, 0.03);
        public static readonly UnitParameter<int> DR_Poles = new UnitParameter<int>("RI_DR_Poles", "D7D625EA-6044-47C1-A1FD-59ED00258023", SpecTypeId.Int.Integer, null, 2);

        public static readonly UnitParameter<double> DR_DI_Current = new UnitParameter<double>("RI_DR_DI_Current", "784E37A8-F6EE-43F4-B44F-F4985B3C1F3A", SpecTypeId.Current, UtilUnits.Current_A, 0);
        public static readonly UnitParameter<string> DR_DI_Type = new UnitParameter<string>("RI_DR_DI_Type", "2ED6BC77-90C0-48A9-BE9E-44C611C254E7", SpecTypeId.String.Text, null, "C");
        public static readonly UnitParameter<double> DR_DI_Short_Circuit = new UnitParameter<double>("RI_DR_DI_Short_Circuit", "A32759A0-556C-4729-A310-CD587F42C696", SpecTypeId.Current, UtilUnits.Current_kA, 3000);

        public static readonly UnitParameter<double> DPS_Current = new UnitParameter<double>("RI_DPS_Current", "BF8ECD3B-5E1C-4168-9C02-7D915C693943", SpecTypeId.Current, UtilUnits.Current_kA, 20000);
        public static readonly UnitParameter<string> DPS_Type = new UnitParameter<string>("RI_DPS_Type", "BE2ED213-2D47-4F0F-A3B4-520AA4300912", SpecTypeId.String.Text, null, "II");
        public static readonly UnitParameter<double> DPS_Voltage = new UnitParameter<double>("RI_DPS_Voltage", "59477BA3-6AB9-4B57-BE02-DE1B04C4E9DE", SpecTypeId.ElectricalPotential, UtilUnits.Voltage_V, 275);
    }
}
