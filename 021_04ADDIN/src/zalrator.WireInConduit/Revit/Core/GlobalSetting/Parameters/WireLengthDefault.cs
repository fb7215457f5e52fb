/*
 * Describes the text global parameter "WireLength - Default" with default "#2.5". The Obsolete
 * attribute marks the type as removed.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    [Obsolete("Removed on last version")]
    public class WireLengthDefault : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireLength - Default",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = "#2.5",
        };
    }
}
