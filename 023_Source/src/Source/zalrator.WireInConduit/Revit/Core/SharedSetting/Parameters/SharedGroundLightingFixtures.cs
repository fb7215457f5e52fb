/*
 * Declares a user-editable yes/no type shared parameter for wires in the Electrical Loads group,
 * with a default value of false. Its name, description and GUID come from the string table, and an
 * unparsable GUID string makes new Guid throw FormatException.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundLightingFixtures : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting => new()
        {
            Name = StringTable.Text173(),
            Description = StringTable.dg(),
            Guid = new Guid(StringTable.dH()),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true,
        };

        public override bool DefaultValue => false;

    }
}
