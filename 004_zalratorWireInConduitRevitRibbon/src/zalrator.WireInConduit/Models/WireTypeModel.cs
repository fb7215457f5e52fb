using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;

namespace zalrator.WireInConduit.Models
{
    /// <summary>
    /// A row of the wire configuration: a wire type and the values of its shared parameters (WireTypeParameters)
    /// </summary>
    public class WireTypeModel : BaseViewModel
    {
        private readonly WireType wireType;

        public WireTypeModel(WireType wireType)
        {
            this.wireType = wireType;
            Name = wireType.Name;
            TagMaterialName = new SharedTagMaterialName().GetValue(wireType);
            GroundElectricalEquipment = new SharedGroundElectricalEquipment().GetValue(wireType);
            GroundElectricalFixtures = new SharedGroundElectricalFixtures().GetValue(wireType);
            GroundLightingDevices = new SharedGroundLightingDevices().GetValue(wireType);
            GroundLightingFixtures = new SharedGroundLightingFixtures().GetValue(wireType);
        }

        public string Name { get; }
        public string TagMaterialName { get; set; }
        public bool GroundElectricalEquipment { get; set; }
        public bool GroundElectricalFixtures { get; set; }
        public bool GroundLightingDevices { get; set; }
        public bool GroundLightingFixtures { get; set; }

        /// <summary>
        /// Writes the values into the wire type's shared parameters (inside a transaction)
        /// </summary>
        public void Commit()
        {
            new SharedTagMaterialName().Get(wireType).SetValue(TagMaterialName);
            new SharedGroundElectricalEquipment().Get(wireType).SetValue(GroundElectricalEquipment);
            new SharedGroundElectricalFixtures().Get(wireType).SetValue(GroundElectricalFixtures);
            new SharedGroundLightingDevices().Get(wireType).SetValue(GroundLightingDevices);
            new SharedGroundLightingFixtures().Get(wireType).SetValue(GroundLightingFixtures);
        }
    }

    /// <summary>
    /// The column headers and title of the wire configuration window
    /// </summary>
    public static class WireTypeModelDescription
    {
        public static string[] Headers()
        {
            return new[] { "Name", "Tag Material Name", "Ground Electrical Equipment", "Ground Electrical Fixtures",
                "Ground Lighting Devices", "Ground Lighting Fixtures" };
        }

        public static string Title() => "Wire Configuration";
    }
}
