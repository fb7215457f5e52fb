/*
 * Defines the unitless number parameter "WireLength - Multiply" with default 1.
 * GlobalSettingConfig.WireLength.Multiply keeps the stored value between 0.5 and 1.5.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireLengthMultiply : AbstractGlobalParameter<double>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireLength - Multiply",
            Type = ForgeParameterTypeId.Number,
            Group = ForgeGroupTypeId.Electrical,
            Value = 1d
        };
    }
}
