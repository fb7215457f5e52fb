/*
 * Defines the Yes/No global parameter "WireLength - Color Branch" in the Electrical group, with
 * default false. GlobalSettingConfig creates it in one transaction together with WireColorFeeder.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireColorBranch : AbstractGlobalParameter<bool>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireLength - Color Branch",
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Group = ForgeGroupTypeId.Electrical,
            Value = false,
        };
    }
}
