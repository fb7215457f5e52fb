/*
 * Declares a type-level Yes/No shared parameter on the Wire category, in the Electrical Loads
 * group. Unlike the equipment and electrical fixture flags, its default is false. Its name is the
 * class name with "Shared" removed, passed through SeparateCamelCase. Get finds it by its fixed
 * GUID.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundLightingDevices : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting => new SharedParameterSetting()
        {
            Name = nameof(SharedGroundLightingDevices).Replace("Shared", "").SeparateCamelCase(),
            Description = "Include Ground Wire on Lighting Devices",
            Guid = new Guid("5FD98BDE-4854-4294-9866-4BAD0292FD06"),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true
        };
        public override bool DefaultValue => false;
    }
}
