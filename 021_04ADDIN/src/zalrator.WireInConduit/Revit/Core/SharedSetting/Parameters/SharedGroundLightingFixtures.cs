/*
 * Declares a type-level Yes/No shared parameter on the Wire category, in the Electrical Loads
 * group, with default false. Its name is the class name with "Shared" removed, passed through
 * SeparateCamelCase. The fixed GUID identifies it when Get reads a wire type.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundLightingFixtures : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting => new SharedParameterSetting()
        {
            Name = nameof(SharedGroundLightingFixtures).Replace("Shared", "").SeparateCamelCase(),
            Description = "Include Ground Wire on Lighting Fixtures",
            Guid = new Guid("58554139-1065-42C3-B6AF-414BA96B9331"),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true
        };
        public override bool DefaultValue => false;
    }
}
