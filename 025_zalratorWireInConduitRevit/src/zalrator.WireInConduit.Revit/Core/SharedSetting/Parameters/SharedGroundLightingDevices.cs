/*
 * Declares a Yes/No shared parameter on the Wire category, with Isntance false, for including a
 * ground wire on lighting devices. The base class creates it by GUID, and GetValue falls back to
 * the default below.
 */
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundLightingDevices : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting
        {
            get
            {
                return new SharedParameterSetting()
                {
                    Name = "Ground Lighting Devices",
                    Description = "Include Ground Wire on Lighting Devices",
                    Guid = new System.Guid("5FD98BDE-4854-4294-9866-4BAD0292FD06"),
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
