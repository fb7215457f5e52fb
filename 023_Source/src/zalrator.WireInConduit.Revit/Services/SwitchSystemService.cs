/*
 * Reads switch systems from a document, groups them by the electrical system each belongs to, and
 * collapses systems within a group that share a switch id. The element getters return a system's
 * members and its equipment, which is the matching equipment instances plus the base equipment,
 * and GetAllElements joins both lists.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using App.ConnectorTools;

namespace zalrator.WireInConduit.Revit.Services
{
    public class SwitchSystemService
    {
        public IEnumerable<MEPSystem> Select(Document document)
        {
            // OfType filters in LINQ after the category filter, so elements of the category that
            // are not MEPSystem are skipped rather than cast.
            return new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_SwitchSystem)
                .OfType<MEPSystem>();
        }

        public Dictionary<ElementId, List<MEPSystem>> SelectElectricalSystemIdWithSwitchSystems(Document document)
        {
            return Select(document)
                .GroupBy(s => ElectricalSystemExtensions2.GetElectricalSystem(s)?.Id ?? ElementId.InvalidElementId)
                .ToDictionary(s => s.Key, ElectricalSystems);

            List<MEPSystem> ElectricalSystems(IGrouping<ElementId, MEPSystem> g) => RemoveSimilarSwitchId(g).ToList();
        }

        public IEnumerable<MEPSystem> RemoveSimilarSwitchId(IEnumerable<MEPSystem> switchSystems)
        {
            // Keeps the first system for each switch id value and sorts the survivors by name. For
            // example, ids "A", "A", "B" leave two systems. Systems with a null switch id form one
            // group of their own.
            return switchSystems
                .GroupBy(s => s.get_Parameter(BuiltInParameter.RBS_ELEC_SWITCH_ID_PARAM).AsString())
                .Select(g => g.First())
                .OrderBy(d => d.Name)
                ;
        }

        ICollection<FamilyInstance> GetPanelElectricalLoads(MEPSystem m) => ElectricalSystemExtensions2.GetMatchingEquipmentInstances(m);
        /// <summary>
        /// GetBaseEquipaments
        /// </summary>
        public ICollection<Element> GetBaseEquipaments(MEPSystem mepSystem)
        {
            var list = new List<Element>();
            var electricalLoads = GetPanelElectricalLoads(mepSystem);

            list.AddRange(electricalLoads.Select(e => (Element)e));

            // The base equipment is added only when present, with no check for whether it is
            // already among the loads.
            if (mepSystem.BaseEquipment is object)
                list.Add(mepSystem.BaseEquipment);

            return list;
        }

        public ICollection<Element> GetElements(MEPSystem mepSystem)
        {
            // A null Elements set yields an empty list rather than null.
            return mepSystem.Elements?.OfType<Element>()?.ToList() ?? new List<Element>();
        }

        public ICollection<Element> GetAllElements(MEPSystem mepSystem)
        {
            var list = new List<Element>();

            list.AddRange(GetElements(mepSystem));
            list.AddRange(GetBaseEquipaments(mepSystem));

            return list;
        }
    }
}
