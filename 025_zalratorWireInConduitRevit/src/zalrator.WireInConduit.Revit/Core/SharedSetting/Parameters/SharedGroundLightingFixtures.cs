/*
 * Declares a Yes/No shared parameter on the Wire category, with Isntance false, for including a
 * ground wire on lighting fixtures. The base class creates it by GUID, and GetValue falls back to
 * the default below.
 */
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundLightingFixtures : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting
        {
            get
            {
                return new SharedParameterSetting()
                {
                    Name = "Ground Lighting Fixtures",
                    Description = "Include Ground Wire on Lighting Fixtures",
                    Guid = new System.Guid("58554139-1065-42C3-B6AF-414BA96B9331"),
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
        /// False, unlike the equipment and fixture settings, so GetValue reports false when the
        /// parameter is missing or unset.
        /// </summary>
        public override bool DefaultValue => false;
    }
}
