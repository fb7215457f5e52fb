/*
 * Describes a yes/no Electrical global parameter named from the string table; Get returns false
 * when it is absent, and ParameterInitializer creates it alongside WireColorBranch.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireColorFeeder : AbstractGlobalParameter<bool>
    {
        public override GlobalParameterSetting Setting => new()
        {
            Name = StringTable.dN(),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Group = ForgeGroupTypeId.Electrical,
            Value = false,
        };
    }
}
