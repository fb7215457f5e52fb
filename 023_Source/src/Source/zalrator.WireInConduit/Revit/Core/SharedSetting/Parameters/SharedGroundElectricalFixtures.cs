/*
 * Declares a user-editable yes/no type shared parameter on the wire category in the Electrical
 * Loads group, with a default value of true. Its name, description and GUID come from the string
 * table, and the GUID text must parse or new Guid throws.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundElectricalFixtures : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting => new()
        {
            Name = StringTable.Text174(),
            Description = StringTable.dh(),
            Guid = new Guid(StringTable.dI()),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true,
        };

        public override bool DefaultValue => true;

    }
}
