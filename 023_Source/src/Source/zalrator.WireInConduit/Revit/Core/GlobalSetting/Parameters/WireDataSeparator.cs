/*
 * Describes a text Electrical global parameter with a string-table default; DataSeparatorAccess
 * reads it and replaces one table string with another before returning it.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireDataSeparator : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new()
        {
            Name = StringTable.dn(),
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = StringTable.Text207(),
        };
    }
}
