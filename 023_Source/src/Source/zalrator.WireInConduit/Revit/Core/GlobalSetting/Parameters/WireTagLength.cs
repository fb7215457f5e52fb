/*
 * Describes a length Electrical global parameter whose default is 300 passed through
 * UnitConversion.ToFeet, since Revit stores lengths in feet; TagSettingAccess.GetTagLength turns
 * negative values into zero.
 */
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireTagLength : AbstractGlobalParameter<double>
    {
        public override GlobalParameterSetting Setting => new()
        {
            Name = StringTable.dv(),
            Type = ForgeParameterTypeId.Length,
            Group = ForgeGroupTypeId.Electrical,
            Value = UnitConversion.ToFeet(300.0),
        };
    }
}
