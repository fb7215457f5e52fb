/*
 * Creates circuits, finds panel instances, connects a circuit to a panel and takes elements out of
 * circuits, all inside a caller's open transaction. Panels are Electrical Equipment family
 * instances, optionally narrowed by part type or by the circuit's system type. Connection and
 * reconnection failures are swallowed, so a circuit can be left without a panel.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.ElectricalUtils.Extensions;

namespace zalrator.ElectricalUtils.Services
{
    public partial class CircuitService
    {
        public ElectricalSystem CreateCircuit(Document document, IEnumerable<Element> elements, ElectricalSystemType systemType)
        {
            return ElectricalSystem.Create(document, elements.Select(e => e.Id).ToList(), systemType);
        }

        public IEnumerable<FamilyInstance> GetPanels(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .OfType<FamilyInstance>();
        }

        /// <summary>
        /// Power circuits use GetElectricalPanels, undefined systems accept every equipment
        /// instance, and every other type uses OtherPanel instances.
        /// </summary>
        public IEnumerable<FamilyInstance> GetPanels(Document document, ElectricalSystemType electricalSystemType)
        {
            switch (electricalSystemType)
            {
                case ElectricalSystemType.PowerCircuit:
                    return GetElectricalPanels(document);
                case ElectricalSystemType.UndefinedSystemType:
                    return GetPanels(document);
                default:
                    return GetDataPanels(document);
            }
        }

        /// <summary>
        /// Keeps the instances whose GetFamilyPartType value is in partTypes; an empty array yields
        /// nothing.
        /// </summary>
        public IEnumerable<FamilyInstance> GetPanels(Document document, PartType[] partTypes)
        {
            return GetPanels(document).Where(f => partTypes.Contains(f.GetFamilyPartType()));
        }

        public IEnumerable<FamilyInstance> GetDataPanels(Document document)
        {
            var partTypes = new[] { PartType.OtherPanel };
            return GetPanels(document, partTypes);
        }

        /// <summary>
        /// A null input is returned unchanged. Otherwise the first panel from the collector is
        /// used, so which panel is chosen depends on collector order.
        /// </summary>
        public ElectricalSystem? ConnectPanel(ElectricalSystem? electricalSystem)
        {
            if (electricalSystem == null)
                return electricalSystem;
            var document = electricalSystem!.Document;
            var systemType = electricalSystem!.SystemType;
            FamilyInstance? panel = null;
            if (systemType == ElectricalSystemType.PowerCircuit)
            {
                panel = GetElectricalPanels(document).FirstOrDefault();
            }
            else
            {
                panel = GetDataPanels(document).FirstOrDefault();
            }
            try
            {
                if (panel != null)
                    electricalSystem!.SelectPanel(panel);
            }
            catch { }

            return electricalSystem;
        }

        /// <summary>
        /// The panel is disconnected before RemoveFromCircuit and then reselected. If the circuit
        /// ends up with no elements, it is deleted; failures in either step are ignored.
        /// </summary>
        public void RemoveElementFromCircuit(Document document, Element element, ElectricalSystem electricalSystem)
        {
            var newSet = document.Application.Create.NewElementSet();

            newSet.Insert(element);

            var panel = electricalSystem.BaseEquipment;
            if (panel != null)
            {
                electricalSystem.DisconnectPanel();
            }

            electricalSystem.RemoveFromCircuit(newSet);

            try
            {
                if (panel != null)
                    electricalSystem!.SelectPanel(panel);
            }
            catch { }

            try
            {
                if (electricalSystem.Elements.IsEmpty)
                    document.Delete(electricalSystem.Id);
            }
            catch { }

        }

        /// <summary>
        /// Deletes the whole system if it contains the element, and does nothing otherwise.
        /// </summary>
        public void RemoveElementFromCircuit(Document doc, Element element, MEPSystem mepSystem)
        {
            var elementSet = mepSystem.Elements;

            if (elementSet != null && elementSet.Contains(element))
            {
                doc.Delete(new List<ElementId>() { mepSystem.Id });
            }
        }
    }
}
