using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;

namespace zalrator.WireInConduit.Revit.Core.Circuit
{
    public partial class Parameters
    {
        /// <summary>
        /// The breaker of a circuit without one: the standard breaker for its rating; type and short circuit by default
        /// </summary>
        private static void DIUpdateElectricalSystem(ElectricalSystem electricalSystem)
        {
            var paramDI_Current = electricalSystem.DI_Current();
            var paramDI_Type = electricalSystem.DI_Type();
            var paramDI_Short_Circuit = electricalSystem.DI_Short_Circuit();

            if (IsDIElectricalSystem(electricalSystem))
                paramDI_Current.Value = disjuntorFind(electricalSystem.Rating);

            if (paramDI_Current.Value <= 0)
            {
                paramDI_Current.ValueClear();
                paramDI_Type.ValueClear();
                paramDI_Short_Circuit.ValueClear();
            }
            else
            {
                if (paramDI_Type.IsValueClear()) paramDI_Type.ValueDefault();
                if (paramDI_Short_Circuit.IsValueClear()) paramDI_Short_Circuit.ValueDefault();
            }
        }
    }
}
