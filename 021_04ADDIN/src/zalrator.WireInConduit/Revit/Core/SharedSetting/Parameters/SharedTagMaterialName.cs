/*
 * Declares a type-level text shared parameter on the Wire category for the name shown on wire
 * tags. Its default is an empty string, which GetValue returns when the type has no value. Get
 * locates it by its fixed GUID.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedTagMaterialName : AbstractSharedParameter<string>
    {
        public override SharedParameterSetting Setting => new SharedParameterSetting()
        {
            Name = nameof(SharedTagMaterialName).Replace("Shared", "").SeparateCamelCase(),
            Description = "Name to show on the Wire Tag",
            Guid = new Guid("5048900F-EDD4-4684-902A-D692471FEFB7"),
            Type = ForgeParameterTypeId.String.Text,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true
        };
        public override string DefaultValue => "";
    }
}
