/*
 * Declares a Yes/No shared parameter on the Wire category, with Isntance false, for including a
 * ground wire on electrical fixtures. The base class creates it by GUID, and GetValue falls back
 * to the default below.
 */
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedGroundElectricalFixtures : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting
        {
            get
            {
                return new SharedParameterSetting()
                {
                    Name = "Ground Electrical Fixtures",
                    Description = "Include Ground Wire on Electrical Fixtures",
                    Guid = new System.Guid("594A3706-658E-4D65-AA19-817324B834AA"),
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
