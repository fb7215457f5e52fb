/*
 * Defines the text global parameter "WireData - Separator" with default "..".
 * GlobalSettingConfig.WireData.GetSeparator reads it and removes any spaces from it.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireDataSeparator : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireData - Separator",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = ".."
        };
    }
}
