/*
 * Describes a yes/no Electrical global parameter that reads as false when the document lacks it;
 * it is read through TagSettingAccess.IsReturnJoin.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireTagReturnJoin : AbstractGlobalParameter<bool>
    {
        public override GlobalParameterSetting Setting => new()
        {
            Name = StringTable.dW(),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Group = ForgeGroupTypeId.Electrical,
            Value = false,
        };
    }
}
