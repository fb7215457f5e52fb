/*
 * Declares a Yes/No shared parameter on the Wire category, with Isntance false, for including a
 * ground wire on electrical equipment. The base class creates it by GUID, and GetValue falls back
 * to the default below.
 */
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundElectricalEquipament : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting
        {
            get
            {
                return new SharedParameterSetting()
                {
                    Name = "Ground Electrical Equipament",
                    Description = "Include Ground Wire on Electrical Equipament",
                    Guid = new System.Guid("589A0A55-7DD8-4C83-81F9-3BF42EBC95E4"),
                    Type = ForgeParameterTypeId.Boolean.YesNo,
                    Categorys = new BuiltInCategory[]
                    {
                        BuiltInCategory.OST_Wire,
                    },
                    Group = ForgeGroupTypeId.ElectricalLoads,
                    Isntance = false,
                    UserModifiable = true,
                };
            }
        }

        /// <summary>
        /// GetValue reports true whenever the parameter is missing or has no value.
        /// </summary>
        public override bool DefaultValue => true;
    }
}
