/*
 * Declares the wire tag name as a text shared parameter on the Wire category with Isntance set to
 * false, which the base class creates, looks up by GUID and reads.
 */
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedTagMaterialName : AbstractSharedParameter<string>
    {
        public override SharedParameterSetting Setting
        {
            get
            {
                return new SharedParameterSetting()
                {
                    Name = "Tag Material Name",
                    Description = "Name to show on the Wire Tag",
                    Guid = new System.Guid("5048900F-EDD4-4684-902A-D692471FEFB7"),
                    Type = ForgeParameterTypeId.String.Text,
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
        /// An empty string is what the base GetValue returns when the parameter is absent or has no
        /// value, so an unset tag name and an empty one read the same.
        /// </summary>
        public override string DefaultValue => "";
    }
}
