/*
 * Declares a type-level Yes/No shared parameter on the Wire category, with default true. "Share"
 * does not contain "Shared", so the name passed to SeparateCamelCase is "ShareGroundConductor".
 * Get finds the parameter by its fixed GUID.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedShareGroundConductor : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting => new SharedParameterSetting()
        {
            Name = nameof(SharedShareGroundConductor).Replace("Shared", "").SeparateCamelCase(),
            Description = "Share Ground Conductor on Cable Type",
            Guid = new Guid("5C366C07-D7C3-451F-B79C-B84E75911657"),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true
        };
        public override bool DefaultValue => true;
    }
}
