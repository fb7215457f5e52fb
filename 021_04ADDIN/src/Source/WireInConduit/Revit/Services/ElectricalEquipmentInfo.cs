/*
 * Wraps an electrical equipment family instance to read its panel parameters and to fill in
 * missing data. It can assign a distribution system and copy load values from a panel in a linked
 * model. The extension method is the usual entry point. Every property reads the live instance, so
 * each call reflects the model at that moment.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.WireInConduit.Revit.Extensions;
using System;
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
            Instance = instance;
        }
        public FamilyInstance Instance { get; }
        public string Name
        {
            get
            {
                return Instance.Name;
            }
            set
            {
                Instance.Name = value;
            }
        }
        public int NumPhases
        {
            get
            {
                // Read from the instance itself, whereas PartType and PanelConfiguration below are
                // read from its family and cast to Revit enums.
                var ParameterFactory = new ParameterFactory<int>(Instance, BuiltInParameter.RBS_ELEC_PANEL_NUMPHASES_PARAM);
                return ParameterFactory.Value;
            }
        }
        public PartType PartType
        {
            get
            {
                var value = new ParameterFactory<int>(Instance.Symbol.Family, BuiltInParameter.FAMILY_CONTENT_PART_TYPE).Value;
                return (PartType)value;
            }
        }
        public PanelConfiguration PanelConfiguration
        {
            get
            {
                var value = new ParameterFactory<int>(Instance.Symbol.Family, BuiltInParameter.RBS_FAMILY_CONTENT_PANEL_CONFIGURATION).Value;
                return (PanelConfiguration)value;
            }
        }
        /// <summary>
        /// Null when the instance's MEP model is not electrical equipment; UpdateDistributionSystem
        /// relies on it being set.
        /// </summary>
        public ElectricalEquipment ElectricalEquipment
        {
            get
            {
                return Instance.MEPModel as ElectricalEquipment;
            }
        }
        /// <summary>
        /// An existing distribution system is left alone and false is returned. Otherwise each
        /// distribution system type in the document's electrical settings is tried in order,
        /// rejections are swallowed, and the first one Revit accepts is kept. False means none was
        /// accepted.
        /// </summary>
        public bool UpdateDistributionSystem()
        {
            if (ElectricalEquipment.DistributionSystem != null)
                return false;

            bool result = false;
            var distributionSysTypes = Instance.Document.Settings.ElectricalSetting.DistributionSysTypes.OfType<DistributionSysType>();
            foreach (var item in distributionSysTypes)
            {
                try
                {
                    ElectricalEquipment.DistributionSystem = item;
                    result = true;
                    break;
                }
                catch { }
            }

            return result;
        }
        /// <summary>
        /// Works only for instances that monitor a linked element. It finds the linked document and
        /// the panel there, copies apparent loads through PanelScheduleTemplateService and then
        /// applies that service's empty-panel update. It returns false for a non-monitoring
        /// instance, a missing link id (logged to the console) or an unloaded link.
        /// </summary>
        public bool UpdateMonitoringPanel()
        {
            if (this.Instance.IsMonitoringLinkElement() == false)
                return false;

            var document = Instance.Document;
            var linkedElementId = Instance.GetLinkedElementId();
            if (linkedElementId is null) {
                Console.WriteLine($"LinkedElementId not found for the element [{this.Instance.Id}]:{this.Instance.Name}");
                return false;
            }
            var linkInstance = document.GetElement(linkedElementId.LinkInstanceId) as RevitLinkInstance;
            var linkDocument = linkInstance?.GetLinkDocument();
            if (linkDocument is null)
                return false;
            var linkedElement = linkDocument.GetElement(linkedElementId.LinkedElementId);

            // Stays null if the linked element is not a family instance, and is passed on as is.
            var panelInstance = linkedElement as FamilyInstance;

            PanelScheduleTemplateService panelScheduleTemplateService = new PanelScheduleTemplateService();
            panelScheduleTemplateService.UpdatePanelApparentLoads(this.Instance, panelInstance);

            panelScheduleTemplateService.UpdatePanelWhenEmpty(this.Instance);

            return true;
        }
    }
}
