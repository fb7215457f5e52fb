/*
 * Queries electrical systems in a Revit document and relates circuits to the equipment they
 * connect. Results start from every ElectricalSystem element and can be narrowed by built-in
 * category or grouped by the panel that supplies them. Per-element lookups read the systems on an
 * instance's MEPModel. They separate circuits that supply the element from circuits the element
 * itself supplies, and that split drives the branch/feeder test and the recursive walk down the
 * equipment tree.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ElectricalSystemService
    {
        public IEnumerable<ElectricalSystem> Select(Document document)
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(ElectricalSystem)).OfType<ElectricalSystem>();
        }

        public IEnumerable<ElectricalSystem> SelectElectricalCircuit(Document document)
        {
            return Select(document, BuiltInCategory.OST_ElectricalCircuit);
        }

        public IEnumerable<ElectricalSystem> SelectElectricalInternalCircuits(Document document)
        {
            return Select(document, BuiltInCategory.OST_ElectricalInternalCircuits);
        }


        /// <summary>
        /// GroupBy keeps groups in order of first appearance, so sorting by base equipment name
        /// first puts groups in panel-name order. A system with no base equipment sorts as "Z" and
        /// is keyed by InvalidElementId. Inside each group the circuits are listed by ascending
        /// StartSlot.
        /// </summary>
        public Dictionary<ElementId, List<ElectricalSystem>> GroupByBaseEquipament(IEnumerable<ElectricalSystem> electricalSystems)
        {
            return electricalSystems
                .OrderBy(e => e.BaseEquipment is not null ? e.BaseEquipment.Name : "Z")
                .GroupBy(e => e.BaseEquipment is not null ? e.BaseEquipment.Id : ElementId.InvalidElementId)
            .ToDictionary(e => e.Key, e => e.OrderBy(a => a.StartSlot).ToList());
        }

        public IEnumerable<ElectricalSystem> Select(Document document, BuiltInCategory builtInCategory)
        {
            return Select(document).
                    Where(e => e.Category.Id.GetBuiltInCategory() == builtInCategory);
        }
        public ICollection<FamilyInstance> GetElectricalEquipments(ElectricalSystem electricalSystem)
        {
            return GetElements(electricalSystem)
                .OfType<FamilyInstance>()
                .Where(e => e.MEPModel is ElectricalEquipment)
                .ToList();
        }

        public ICollection<Element> GetElements(ElectricalSystem electricalSystem)
        {
            var elements = electricalSystem.Elements;
            // Elements can be null, and an empty list is returned then so callers can enumerate
            // without checking.
            return elements?.OfType<Element>().ToList() ?? new List<Element>();
        }

        /// <summary>
        /// A system is a branch when none of its member elements has assigned electrical systems of
        /// its own, meaning it feeds no further equipment. The loop stops at the first member that
        /// does, and a system with no members counts as a branch.
        /// </summary>
        public bool IsBranch(ElectricalSystem electricalSystem)
        {
            foreach (Element item in electricalSystem?.Elements)
            {
                var assigned = GetAssignedElectricalSystems(item);
                if (assigned.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsFeeder(ElectricalSystem electricalSystem)
        {
            return !IsBranch(electricalSystem);
        }

        /// <summary>
        /// Maps this instance to the circuit that supplies it, then recurses into every electrical
        /// equipment fed by the circuits it supplies and merges each sub-tree into the result.
        /// Example: panel P supplies circuit C, whose member is panel Q, so the result holds P and
        /// Q, each with its supplying circuit.
        /// </summary>
        public Dictionary<FamilyInstance, ElectricalSystem> GetTreeBaseEquipaments(FamilyInstance familyInstance)
        {
            Dictionary<FamilyInstance, ElectricalSystem> treeBaseEquipments = new Dictionary<FamilyInstance, ElectricalSystem>();

            var baseElectricalSystem = GetElectricalSystems(familyInstance).FirstOrDefault(e => e.BaseEquipment?.Id != familyInstance.Id);
            treeBaseEquipments.Add(familyInstance, baseElectricalSystem);

            foreach (var es in GetAssignedElectricalSystems(familyInstance).SelectMany(GetElectricalEquipments))
            {
                treeBaseEquipments =
                    treeBaseEquipments.Union(GetTreeBaseEquipaments(es))
                    .ToDictionary(pair => pair.Key, pair => pair.Value);
            }
            return treeBaseEquipments;
        }

        public ElectricalSystem GetBaseElectricalSystem(Element element)
        {
            // Takes the first system whose BaseEquipment id differs from the element's own id, so
            // circuits the element supplies are skipped. A system without base equipment also
            // passes this test.
            return GetElectricalSystems(element).FirstOrDefault(e => e.BaseEquipment?.Id != element.Id);
        }

        public ICollection<ElectricalSystem> GetElectricalSystems(Element element)
        {
            if (element is FamilyInstance familyInstance)
            {
                var electricalSystems = familyInstance.MEPModel?.GetElectricalSystems();
                return electricalSystems?.ToList();
            }
            return new List<ElectricalSystem>();
        }
        public ICollection<ElectricalSystem> GetAssignedElectricalSystems(Element element)
        {
            if (element is FamilyInstance familyInstance)
            {
                var electricalSystems = familyInstance.MEPModel?.GetAssignedElectricalSystems();
                return electricalSystems?.ToList();
            }
            return new List<ElectricalSystem>();
        }

    }
}
