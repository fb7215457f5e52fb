/*
 * Describes a text Electrical global parameter whose default is the same table string that
 * ParameterInitializer.ClearLegacySuffix writes when it resets the suffix.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireTagSuffix : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new()
        {
            Name = StringTable.dX(),
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = StringTable.Text9(),
        };
    }
}
