/*
 * Declares a user-editable yes/no shared parameter, bound as a type parameter to the wire category
 * in the Electrical Loads group, with a default value of true. Its GUID is parsed from a table
 * string, and new Guid throws FormatException if that string is not a valid GUID.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundElectricalEquipment : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting => new()
        {
            Name = StringTable.di(),
            Description = StringTable.dJ(),
            Guid = new Guid(StringTable.dj()),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true,
        };

        public override bool DefaultValue => true;

    }
}
