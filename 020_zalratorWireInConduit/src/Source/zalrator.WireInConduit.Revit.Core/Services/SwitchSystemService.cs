/*
 * Reads the switch systems in a document and groups them by the electrical system each one maps
 * to, keeping one system per switch ID. The remaining methods gather the elements attached to a
 * single system: its members, its lighting switch elements and its base equipment.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions.Electricals;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class SwitchSystemService
    {
        public IEnumerable<MEPSystem> Select(Document document)
        {
            var systems = new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_SwitchSystem);
            return systems.OfType<MEPSystem>();
        }

        public Dictionary<ElementId, List<MEPSystem>> SelectElectricalSystemIdWithSwitchSystems(Document document)
        {
            return Select(document)
                .GroupBy(e => e.GetMEPSystemToElectricalSystem()?.Id ?? ElementId.InvalidElementId)
                .ToDictionary(
                e => e.Key,
                e => RemoveSimilarSwitchId(e).ToList());
        }

        public IEnumerable<MEPSystem> RemoveSimilarSwitchId(IEnumerable<MEPSystem> switchSystems)
        {
            // Among systems that share a switch ID string, only the first in collector order is
            // kept; a null ID forms its own group. The systems that remain are then sorted by
            // name.
            return switchSystems.GroupBy(p => p.get_Parameter(BuiltInParameter.RBS_ELEC_SWITCH_ID_PARAM).AsString())
                                .Select(g => g.First())
                                .OrderBy(e => e.Name);
        }

        private ICollection<FamilyInstance> GetLightingSwitchElements(MEPSystem mepSystem)
        {
            return mepSystem.GetLightingSwitchElements();
        }

        public ICollection<Element> GetBaseEquipaments(MEPSystem mepSystem)
        {
            var elements = new List<Element>();
            var intances = GetLightingSwitchElements(mepSystem);
            elements.AddRange(intances);
            if (mepSystem.BaseEquipment != null)
            {
                elements.Add(mepSystem.BaseEquipment);
            }
            return elements;
        }

        public ICollection<Element> GetElements(MEPSystem mepSystem)
        {
            var elements = mepSystem.Elements;
            // A null Elements set yields an empty list rather than null.
            return elements?.OfType<Element>().ToList() ?? new List<Element>();
        }

        public ICollection<Element> GetAllElements(MEPSystem mepSystem)
        {
            var elements = new List<Element>();
            elements.AddRange(GetElements(mepSystem));
            // Members, then switches, then base equipment are appended in that order, and
            // duplicates are not removed.
            elements.AddRange(GetBaseEquipaments(mepSystem));
            return elements;
        }
    }
}
