/*
 * Declares a type-level Yes/No shared parameter on the Wire category, in the Electrical Loads
 * group, with default true. Its name is the class name with "Shared" removed, passed through
 * SeparateCamelCase. The fixed GUID is what Get uses to find the parameter on a wire type.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundElectricalEquipment : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting => new SharedParameterSetting()
        {
            Name = nameof(SharedGroundElectricalEquipment).Replace("Shared", "").SeparateCamelCase(),
            Description = "Include Ground Wire on Electrical Equipment",
            Guid = new Guid("589A0A55-7DD8-4C83-81F9-3BF42EBC95E4"),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true
        };
        public override bool DefaultValue => true;
    }
}
