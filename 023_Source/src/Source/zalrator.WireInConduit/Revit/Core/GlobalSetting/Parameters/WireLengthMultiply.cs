/*
 * Describes a numeric Electrical global parameter that defaults to 1.0; LengthMultiplierAccess
 * clamps its value to the range 0.5 to 1.5 and writes the clamped value back.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireLengthMultiply : AbstractGlobalParameter<double>
    {
        public override GlobalParameterSetting Setting => new()
        {
            Name = StringTable.dO(),
            Type = ForgeParameterTypeId.Number,
            Group = ForgeGroupTypeId.Electrical,
            Value = 1.0,
        };
    }
}
