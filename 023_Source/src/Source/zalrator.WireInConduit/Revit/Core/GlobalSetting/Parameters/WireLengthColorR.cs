/*
 * Describes a text Electrical global parameter with a string-table default;
 * WireColorAccess.GetReturnColor reads it and gets that default when the parameter is missing.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireLengthColorR : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new()
        {
            Name = StringTable.du(),
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = StringTable.dV(),
        };
    }
}
