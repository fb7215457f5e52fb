/*
 * Declares the FCT shared parameter, a Number instance parameter on electrical circuits in the
 * Electrical Loads group, with a default of 1.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using Resources;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedProtectionFCT : AbstractSharedParameter<double>
    {
        /// <summary>
        /// Each read of Setting builds a new setting object, so changes made by a caller to one
        /// result do not carry over to the next read.
        /// </summary>
        public override SharedParameterSetting Setting
        {
            get
            {
                return new SharedParameterSetting()
                {
                    Name = "FCT",
                    Description = StringTable.Text9(),
                    Guid = new Guid("98E72B94-48E5-490A-9D32-55B57F0E4498"),
                    Type = ForgeParameterTypeId.Number,
                    Categories = new[] { BuiltInCategory.OST_ElectricalCircuit},
                    Group = ForgeGroupTypeId.ElectricalLoads,
                    Instance = true,
                    UserModifiable = true,
                };
            }
        }

        public override double DefaultValue => 1;

        /// <summary>
        /// Finds the parameter by its name "FCT" instead of the Guid that the base uses, so
        /// GetValue and SetDefault also look it up by name; the Guid still goes into the setting
        /// passed to Create.
        /// </summary>
        public override ParameterFactory<double> Get(Element element)
        {
            return new ParameterFactory<double>(element, this.Setting.Name);
        }
    }
}
