/*
 * Declares a type-level Yes/No shared parameter on the Wire category, in the Electrical Loads
 * group, with default true. Its name is the class name with "Shared" removed, passed through
 * SeparateCamelCase. Lookups by Get match on the fixed GUID, not the name.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundElectricalFixtures : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting => new SharedParameterSetting()
        {
            Name = nameof(SharedGroundElectricalFixtures).Replace("Shared", "").SeparateCamelCase(),
            Description = "Include Ground Wire on Electrical Fixtures",
            Guid = new Guid("594A3706-658E-4D65-AA19-817324B834AA"),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true
        };
        public override bool DefaultValue => true;
    }
}
