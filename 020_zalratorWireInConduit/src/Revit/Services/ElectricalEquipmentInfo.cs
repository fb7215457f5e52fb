/*
 * Wraps a family instance that models electrical equipment and reads or repairs its panel
 * settings. Numeric values are read through ParameterFactory from the instance or its family and
 * cast to Revit enums. Each of the two update methods returns whether it changed anything.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.WireInConduit.Revit.Extensions;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public static class ElectricalEquipmentInfoExtension
    {
        public static ElectricalEquipmentInfo GetElectricalEquipmentInfo(this FamilyInstance familyInstance)
        {
            return new ElectricalEquipmentInfo(familyInstance);
        }
    }
    public class ElectricalEquipmentInfo
    {

        public ElectricalEquipmentInfo(FamilyInstance instance)
        {
            this.Instance = instance;
        }

        public FamilyInstance Instance { get; }

        public string Name { get => Instance.Name; set => Instance.Name = value; }

        public int NumPhases => new ParameterFactory<int>(this.Instance, BuiltInParameter.RBS_ELEC_PANEL_NUMPHASES_PARAM).Value;
        public PartType PartType => (PartType)new ParameterFactory<int>(Instance.Symbol.Family, BuiltInParameter.FAMILY_CONTENT_PART_TYPE).Value;
        public PanelConfiguration PanelConfiguration => (PanelConfiguration)new ParameterFactory<int>(Instance.Symbol.Family, BuiltInParameter.RBS_ELEC_PANEL_CIRCUIT_BASED_DISTRIBUTION).Value;

        public ElectricalEquipment ElectricalEquipment => Instance.MEPModel as ElectricalEquipment;

        public bool UpdateDistributionSystem()
        {
            // Equipment that already has a distribution system is left untouched.
            if (this.ElectricalEquipment.DistributionSystem != default)
                return false;

            var distributionSysTypes = Instance.Document.Settings.ElectricalSetting.DistributionSysTypes;
            // Each distribution system type in the document is tried in turn, and a type whose
            // assignment throws is skipped. The first accepted type ends the loop with true, and
            // false means no type was accepted.
            foreach (DistributionSysType distributionSysType in distributionSysTypes.OfType<DistributionSysType>())
            {
                try
                {
                    this.ElectricalEquipment.DistributionSystem = distributionSysType;
                    return true;
                }
                catch
                {

                }
            }

            return false;
        }

        public bool UpdateMonitoringPanel()
        {
            var instance = this.Instance;
            // Only instances accepted by IsMonitoringLinkElement are handled, and every other
            // instance returns false.
            if (!instance.IsMonitoringLinkElement())
                return false;

            // The instance's own document is the host. The linked element id names a
            // RevitLinkInstance in it, and that link's document holds the matching family
            // instance.
            var link = instance.Document;
            var linkElementId = instance.GetLinkedElementId();

            if (linkElementId is null)
            {
                System.Console.WriteLine($"LinkedElementId not found for the element [{instance.Id}]:{instance.Name}");
                return false;
            }

            var revitLinkInstance = link.GetElement(linkElementId.LinkInstanceId) as RevitLinkInstance;
            var linkedDocument = revitLinkInstance?.GetLinkDocument();
            if (linkedDocument is null)
                return false;
            var linkedFamilyInstance = linkedDocument.GetElement(linkElementId.LinkedElementId) as FamilyInstance;

            // Loads are updated from the linked instance before UpdatePanelWhenEmpty runs on the
            // host instance.
            var service = new PanelScheduleTemplateService();
            service.UpdatePanelApparentLoads(instance, linkedFamilyInstance);
            service.UpdatePanelWhenEmpty(instance);

            return true;
        }
    }
}
