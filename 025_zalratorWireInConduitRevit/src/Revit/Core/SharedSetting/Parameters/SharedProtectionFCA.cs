/*
 * Describes the per-circuit FCA number as a shared parameter. Setting builds a fresh
 * SharedParameterSetting on every access, binding a Number parameter with Isntance true to
 * electrical circuits under Electrical Loads. DefaultValue of 1 is what the base class returns or
 * writes when a circuit has no value.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedProtectionFCA : AbstractSharedParameter<double>
    {
        public override SharedParameterSetting Setting
        {
            get
            {
                return new SharedParameterSetting()
                {
                    Name = "FCA",
                    Description = "",
                    Guid = new System.Guid("9D461E39-498B-469B-8262-69DC107B028A"),
                    Type = ForgeParameterTypeId.Number,
                    Categorys = new BuiltInCategory[]
                    {
                        BuiltInCategory.OST_ElectricalCircuit,
                    },
                    Group = ForgeGroupTypeId.ElectricalLoads,
                    Isntance = true,
                    UserModifiable = true,
                };
            }
        }

        public override double DefaultValue => 1d;

        /// <summary>
        /// Overrides the base lookup so the parameter is found by Setting.Name instead of
        /// Setting.Guid.
        /// </summary>
        public override zalrator.Revit.ExtensibleParameter.Parameters.ParameterFactory<double> Get(Element element)
        {
            return new zalrator.Revit.ExtensibleParameter.Parameters.ParameterFactory<double>(element, Setting.Name);
        }
    }
}
