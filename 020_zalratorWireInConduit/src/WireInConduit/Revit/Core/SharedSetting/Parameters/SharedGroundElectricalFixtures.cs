/*
 * Yes/No type parameter on the wire category whose description says whether electrical fixtures
 * get a ground wire. It is non-instance and user-modifiable, and it is grouped under electrical
 * loads.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundElectricalFixtures : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting => new SharedParameterSetting()
        {
            Name = $"Ground Electrical Fixtures",
            Description = $"Include Ground Wire on Electrical Fixtures",
            Guid = new System.Guid("594A3706-658E-4D65-AA19-817324B834AA"),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true
        };

        /// <summary>
        /// GetValue returns true when nothing is stored, the same as for equipment.
        /// </summary>
        public override bool DefaultValue => true;
    }
}
