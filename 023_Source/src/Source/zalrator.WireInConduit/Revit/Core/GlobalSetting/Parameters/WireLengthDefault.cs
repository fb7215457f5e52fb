/*
 * Describes a text Electrical global parameter with a string-table default. It is marked Obsolete
 * and ParameterInitializer does not create it, so Get returns that default unless the document
 * already holds the parameter.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;
using System;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    [Obsolete("Removed on last version")]
    public class WireLengthDefault : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new()
        {
            Name = StringTable.@do(),
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = StringTable.dP(),
        };
    }
}
