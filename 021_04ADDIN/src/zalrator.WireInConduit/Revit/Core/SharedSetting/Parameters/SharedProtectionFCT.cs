/*
 * Declares the instance number parameter "FCT" on electrical circuits, with default 1.
 * ProtectionFactorsController creates and initialises it in step with FCA.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedProtectionFCT : AbstractSharedParameter<double>
    {
        public override SharedParameterSetting Setting => new SharedParameterSetting()
        {
            Name = "FCT",
            Description = "",
            Guid = new Guid("9D461E39-498B-469B-8262-69DC107B028B"),
            Type = ForgeParameterTypeId.Number,
            Categories = new BuiltInCategory[] { BuiltInCategory.OST_ElectricalCircuit },
            Group = ForgeGroupTypeId.ElectricalLoads,
            Instance = true,
            UserModifiable = true
        };
        public override double DefaultValue => 1;
        /// <summary>
        /// Matches the parameter by the name "FCT", not by Setting.Guid, so GetValue and SetDefault
        /// also use the name.
        /// </summary>
        public override ParameterFactory<double> Get(Element element)
        {
            return new ParameterFactory<double>(element, Setting.Name);
        }
    }
}
