/*
 * Defines the length parameter "WireTag - Length". Its default is 300 mm converted to feet,
 * Revit's internal length unit. GlobalSettingConfig.WireTag.Length reports negative values as 0.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public class WireTagLength : AbstractGlobalParameter<double>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireTag - Length",
            Type = ForgeParameterTypeId.Length,
            Group = ForgeGroupTypeId.Electrical,
            Value = UtilDouble.MmToFoot(300),
        };
    }
}
