using Autodesk.Revit.DB.Electrical;

namespace zalrator.WireInConduit.Revit.Extensions
{
    public static class ElectricalSystemExtensions
    {
        /// <summary>
        /// Number of neutral conductors, zero when the circuit has none (Revit throws for circuits without neutral)
        /// </summary>
        public static int GetNeutralConductorsNumber(this ElectricalSystem electricalSystem)
        {
            try
            {
                return electricalSystem.NeutralConductorsNumber;
            }
            catch
            {
                return 0;
            }
        }
    }
}
