/*
 * Declares a user-editable text type shared parameter for wires in the Electrical Loads group,
 * whose default is a table string. Its name, description and GUID also come from the table, and
 * the GUID text must parse or new Guid throws FormatException.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedTagMaterialName : AbstractSharedParameter<string>
    {
        public override SharedParameterSetting Setting => new()
        {
            Name = StringTable.Text372(),
            Description = StringTable.Text373(),
            Guid = new Guid(StringTable.Text374()),
            Type = ForgeParameterTypeId.String.Text,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true,
        };

        public override string DefaultValue => StringTable.Text9();

    }
}
