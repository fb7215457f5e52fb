/*
 * Declares a Yes/No type parameter over the categories that WireTypeParameters returns, with a
 * default of true; it keeps the base Get, so values are looked up by Guid, unlike FCA and FCT.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public class SharedShareGroundConductor : AbstractSharedParameter<bool>
    {
        public override SharedParameterSetting Setting
        {
            get
            {
                return new SharedParameterSetting()
                {
                    Name = "Wire Conduit Share",
                    Description = "Share Equipments Ground and Conductors",
                    Guid = new Guid("6b9c4d20-73ae-4e43-ac99-bc8c80a31c2b"),
                    Type = ForgeParameterTypeId.Boolean.YesNo,
                    Categories = WireTypeParameters.GetBuiltInCategories(),
                    Group = ForgeGroupTypeId.ElectricalLoads,
                    Instance = false,
                    UserModifiable = true,
                };
            }
        }

        public override bool DefaultValue => true;
    }
}
