/*
 * Declares a yes/no global parameter in the Electrical group, named from the string table; reads
 * return false when the document lacks it.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireColorBranch : AbstractGlobalParameter<bool>
    {
        public override GlobalParameterSetting Setting => new()
        {
            Name = StringTable.dm(),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Group = ForgeGroupTypeId.Electrical,
            Value = false,
        };
    }
}
