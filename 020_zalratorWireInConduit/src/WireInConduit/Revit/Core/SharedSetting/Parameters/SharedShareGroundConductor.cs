/*
 * Yes/No type parameter on the wire category whose description says the ground conductor is shared
 * on the cable type. It is stored on the type and grouped under electrical loads.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedShareGroundConductor : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting => new SharedParameterSetting()
        {
            Name = $"Share Ground Conductor",
            Description = $"Share Ground Conductor on Cable Type",
            Guid = new System.Guid("5C366C07-D7C3-451F-B79C-B84E75911657"),
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Categories = WireTypeParameters.GetBuiltInCategories(),
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = false,
            UserModifiable = true
        };

        /// <summary>
        /// GetValue returns true when nothing is stored, so sharing is on unless a value says
        /// otherwise.
        /// </summary>
        public override bool DefaultValue => true;
    }
}
