/*
 * Wraps a Revit element as a search node. It holds path costs, a heap position and a parent link.
 * It also keeps a list of linked elements, built once in the constructor from connector locations,
 * category-specific host or equipment lookups and neighbouring elements. A per-category penalty is
 * also set at construction. Category predicates decide whether a node can take temporary penalties
 * and whether it still needs a nearby element to connect to. Callers reset the costs with
 * ClearCost and the temporary penalty with ClearPenaltyTemp between runs.
 */
using App.ConnectorTools;
using zalrator.WireInConduit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace zalrator.WireInConduit
{
    public class SuperNode : IHeapItem<SuperNode>, IComparable<SuperNode>
    {
        /// <summary>
        /// gCost and hCost are only ever combined through fCost, which drives CompareTo; ClearCost
        /// sets both back to zero.
        /// </summary>
        public double gCost;
        public double hCost;
        /// <summary>
        /// penalty is fixed by category in the constructor through GetPenalty; penaltyTemp grows
        /// only through AddPenaltyTemp and only for conduit and cable tray elements or their
        /// fittings.
        /// </summary>
        public double penalty { get; set; } = 0;
        public double penaltyTemp { get; set; } = 0;

        // Total cost
        public double fCost
        {
            get { return gCost + hCost; }
        }

        /// <summary>
        /// Position slot required by IHeapItem; ClearCost resets it to 0, so a heap must reassign
        /// it before relying on it.
        /// </summary>
        public int HeapIndex
        {
            get
            {
                return _HeapIndex;
            }
            set
            {
                _HeapIndex = value;
            }
        }

        /// <summary>
        /// Link to the node this one was reached from; ClearCost does not reset it.
        /// </summary>
        public SuperNode parent;
        private int _HeapIndex;

        /// <summary>
        /// The result is negated, so a lower fCost ranks higher. For example, with fCost 5 against
        /// 7, 5.CompareTo(7) gives -1 and the method returns 1. When fCost ties, the lower hCost
        /// ranks higher in the same way.
        /// </summary>
        public int CompareTo(SuperNode nodeToCompare)
        {
            int compare = fCost.CompareTo(nodeToCompare.fCost);
            if (compare == 0)
            {
                compare = hCost.CompareTo(nodeToCompare.hCost);
            }
            return -compare;
        }
        /// <summary>
        /// Leaves parent, penalty and penaltyTemp as they are, so those must be cleared separately
        /// if needed.
        /// </summary>
        public void ClearCost()
        {
            gCost = 0;
            hCost = 0;
            HeapIndex = 0;
        }

        /// <summary>
        /// elementXYZ is the node's own element and point, while ElementXYZs lists every element
        /// this node links to.
        /// </summary>
        public ElementXYZ elementXYZ { get; set; }
        public List<ElementXYZ> ElementXYZs { get; set; } = new List<ElementXYZ>();
        public Element Element { get { return elementXYZ.Element; } }

        /// <summary>
        /// ElementXYZs is filled before the penalty is set; GetPenalty reads only elementXYZ, so
        /// the order is not forced.
        /// </summary>
        public SuperNode(Element e)
        {
            this.elementXYZ = new ElementXYZ(e);

            // Initialize ElementXYZs with all constructors of Connector
            SetElementXYZs(e);
            SetPenaltyByType();
        }

        /// <summary>
        /// Replaces the default empty list with the connector-related locations, then appends host
        /// or equipment links and neighbour elements. Nothing removes duplicates, so the same
        /// element can appear more than once.
        /// </summary>
        private void SetElementXYZs(Element e)
        {
            // Initialize ElementXYZs with all constructors of Connector
            this.ElementXYZs = ConnectorExtensions.GetRelatedLocations(e);
            this.SetXComponentsXYZs(e);
            foreach (var item in PartTypeResolver.GetNeighbourElements(e))
            {
                this.ElementXYZs.Add(new ElementXYZ(item));
            }
        }

        /// <summary>
        /// The two category tests are independent, so an element passing both gets both kinds of
        /// link. For category eight, the matched element is placed at e's own centre point rather
        /// than at the matched element's location.
        /// </summary>
        private void SetXComponentsXYZs(Element e)
        {
            if (CategoryChecks.IsCategoryEight(e))
            {
                var host = ElectricalSystemExtensions2.FindMatchingElement(e);
                if (host != null)
                {
                    this.ElementXYZs.Add(new ElementXYZ(host, ElementPlacement.GetCenterPoint(e)));
                }
            }
            if (CategoryChecks.IsCategoryNine(e))
            {
                if (e is MEPSystem mepSystem)
                {
                    foreach (var item in ElectricalSystemExtensions2.GetMatchingEquipmentInstances(mepSystem))
                    {
                        this.ElementXYZs.Add(new ElementXYZ(item));
                    }
                }
            }
        }

        /// <summary>
        /// Works in two directions. It links a family instance to its host when that host
        /// qualifies. It also links a qualifying element to every dependent family instance whose
        /// Host is that element.
        /// </summary>
        private void CurrentFamilyHosted(Element e)
        {
            if (e is FamilyInstance family)
            {
                var element = family.Host;
                if (element != null && IsCableTrayConduit(element))
                {
                    this.ElementXYZs.Add(new ElementXYZ(element));
                }
            }
            if (IsCableTrayConduit(e))
            {
                var familyInstances = e.GetDependentElements(new ElementClassFilter(typeof(FamilyInstance)));
                foreach (var elementId in familyInstances)
                {
                    var family = e.Document.GetElement(elementId) as FamilyInstance;
                    var element = family.Host;
                    if (element != null && element.Id == e.Id)
                    {
                        Console.WriteLine(family);
                        this.ElementXYZs.Add(new ElementXYZ(family));
                    }
                }
            }
        }
        /// <summary>
        /// Returns the host of this node's family instance when the private IsCableTrayConduit
        /// accepts that host; otherwise it returns null.
        /// </summary>
        public Element HasFaceElement()
        {
            if (elementXYZ.Element is FamilyInstance family)
            {
                var element = family.Host;
                if (element != null && IsCableTrayConduit(element))
                {
                    return element;
                }
            }
            return null;
        }
        /// <summary>
        /// Unlike the public parameterless overload, this one accepts any FamilyInstance and does
        /// not list conduit or cable tray fittings.
        /// </summary>
        private bool IsCableTrayConduit(Element e)
        {
            if (e is FamilyInstance)
                return true;
            if (e.Category.Id == new ElementId(BuiltInCategory.OST_Conduit))
                return true;
            if (e.Category.Id == new ElementId(BuiltInCategory.OST_CableTray))
                return true;
            return false;
        }
        public bool IsValidFaceElement()
        {
            return HasFaceElement() != null;
        }
        // if is Family && Not Connected
        public bool NeedNearElement()
        {
            var element = elementXYZ.Element;
            if (element is FamilyInstance familyInstance && IsValidCategory())
            {
                return NeedNearElement(element, familyInstance);
            }
            return false;
        }
        /// <summary>
        /// Checks run in order. A nested sub-component returns false, and so does a family with a
        /// qualifying host. Category five returns true. Anything else returns true only when no
        /// linked element is in category one or three.
        /// </summary>
        bool NeedNearElement(Element element, FamilyInstance familyInstance)
        {
            if (familyInstance.SuperComponent != null)
                return false;

            if (IsValidFaceElement())
                return false;

            if (CategoryChecks.IsCategoryFive(element))
                return true;

            if (!ElementXYZs.Where(e => CategoryChecks.IsCategoryOne(e.Element) || CategoryChecks.IsCategoryThree(e.Element)).Any())
                return true;

            return false;
        }
        /// <summary>
        /// A null category switches on null and falls to the default, giving false. The accepted
        /// categories are the ones GetPenalty prices at 0.1 or at penalty / 10 for equipment.
        /// </summary>
        private bool IsValidCategory()
        {
            var builtInCategory = elementXYZ.Element.Category?.Id.GetBuiltInCategory();
            switch (builtInCategory)
            {
                case BuiltInCategory.OST_LightingDevices:
                case BuiltInCategory.OST_FireAlarmDevices:
                case BuiltInCategory.OST_DataDevices:
                case BuiltInCategory.OST_CommunicationDevices:
                case BuiltInCategory.OST_SecurityDevices:
                case BuiltInCategory.OST_NurseCallDevices:
                case BuiltInCategory.OST_TelephoneDevices:
                case BuiltInCategory.OST_LightingFixtures:
                case BuiltInCategory.OST_ElectricalFixtures:
                    return true;
                case BuiltInCategory.OST_SpecialityEquipment:
                case BuiltInCategory.OST_MechanicalEquipment:
                case BuiltInCategory.OST_ElectricalEquipment:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Uses the same category list as CanPenalty.
        /// </summary>
        public bool IsCableTrayConduit()
        {
            var builtInCategory = elementXYZ.Element.Category?.Id.GetBuiltInCategory();
            switch (builtInCategory)
            {
                case BuiltInCategory.OST_Conduit:
                case BuiltInCategory.OST_CableTray:
                case BuiltInCategory.OST_ConduitFitting:
                case BuiltInCategory.OST_CableTrayFitting:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Keeps the node's X and Y but takes Z from the centre of the element's model bounding
        /// box, because a null view is passed. When there is no box, the stored point is returned
        /// unchanged.
        /// </summary>
        public XYZ PositionBox()
        {
            var element = elementXYZ.Element;
            var xyz = elementXYZ.XYZ;
            var bb = element.get_BoundingBox(null);
            if (bb != null)
            {
                var bbCenter = BoundingBoxExtensions.GetCenter(bb);
                return new XYZ(xyz.X, xyz.Y, bbCenter.Z);
            }

            return xyz;
        }

        /// <summary>
        /// Appends every conduit instance whose bounding box meets e's box within a 0.1 tolerance
        /// in model units; e itself is included if it is a conduit.
        /// </summary>
        private void SetElementXYZsConduit(Element e)
        {
            var bb = e.get_BoundingBox(null);
            if (bb != null)
            {
                var document = e.Document;
                var catFilter = new ElementCategoryFilter(BuiltInCategory.OST_Conduit);
                var bbInterFilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max), 0.1);
                var collector = new FilteredElementCollector(document);
                foreach (var ee in collector.WhereElementIsNotElementType().WherePasses(catFilter).WherePasses(bbInterFilter).ToElements().ToList())
                {
                    this.ElementXYZs.Add(new ElementXYZ(ee));
                }
            }
        }

        /// <summary>
        /// Same search as the conduit version, but filtered to cable tray instances.
        /// </summary>
        private void SetElementXYZsCableTray(Element e)
        {
            var bb = e.get_BoundingBox(null);
            if (bb != null)
            {
                var document = e.Document;
                var catFilter = new ElementCategoryFilter(BuiltInCategory.OST_CableTray);
                var bbInterFilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max), 0.1);
                var collector = new FilteredElementCollector(document);
                foreach (var ee in collector.WhereElementIsNotElementType().WherePasses(catFilter).WherePasses(bbInterFilter).ToElements().ToList())
                {
                    this.ElementXYZs.Add(new ElementXYZ(ee));
                }
            }
        }

        /// <summary>
        /// Unlike the two methods above, this uses no tolerance and returns the matches instead of
        /// appending them; it returns an empty list when e has no bounding box.
        /// </summary>
        private List<Element> GetElements(Document document, Element e, BuiltInCategory category)
        {
            List<Element> elements = new List<Element>();
            var bb = e.get_BoundingBox(null);
            if (bb != null)
            {
                var catFilter = new ElementCategoryFilter(category);
                var bbInterFilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));
                var collector = new FilteredElementCollector(document);
                elements = collector.WhereElementIsNotElementType().WherePasses(catFilter).WherePasses(bbInterFilter).ToElements().ToList();
            }
            return elements;
        }

        // ToString

        public override string ToString()
        {
            // Gives the node's own text, a dash, then the comma-joined ids of all linked elements.
            return $"{elementXYZ}-" + string.Join(",", ElementXYZs.Select(e => e.Element.Id));
        }

        /// <summary>
        /// Builds one two-point segment from this node to each linked element. Both ends are
        /// shifted +50 along X, or +100 when the node is an MEPSystem.
        /// </summary>
        public List<List<XYZ>> Lines()
        {
            var lines = new List<List<XYZ>>();
            var lift = new XYZ(50, 0, 0);
            if (elementXYZ.Element is MEPSystem)
                lift = new XYZ(100, 0, 0);
            foreach (var item in ElementXYZs)
            {
                var line = new List<XYZ>();
                line.Add(elementXYZ.XYZ + lift);
                line.Add(item.XYZ + lift);
                lines.Add(line);
            }
            return lines;
        }

        public void SetPenaltyByType()
        {
            penalty = GetPenalty();
        }
        /// <summary>
        /// Ignored for nodes outside the conduit and cable tray categories, so other nodes keep
        /// penaltyTemp at zero.
        /// </summary>
        public void AddPenaltyTemp(double value)
        {
            if (CanPenalty())
                penaltyTemp += value;
        }
        public void ClearPenaltyTemp()
        {
            penaltyTemp = 0;
        }
        public bool CanPenalty()
        {
            var builtInCategory = elementXYZ.Element.Category?.Id.GetBuiltInCategory();
            switch (builtInCategory)
            {
                case BuiltInCategory.OST_Conduit:
                case BuiltInCategory.OST_CableTray:
                case BuiltInCategory.OST_ConduitFitting:
                case BuiltInCategory.OST_CableTrayFitting:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// With a base of 1e9, conduit, cable tray and their fittings cost 0 and devices or
        /// fixtures cost 0.1. Generic models cost 1e7, while equipment, pipe and duct categories
        /// cost 1e8. Wire costs 2e18, and every other category, including a null one, costs 1e18.
        /// </summary>
        private double GetPenalty()
        {
            var element = elementXYZ.Element;
            var penalty = 1e9;
            switch (element.Category?.Id.GetBuiltInCategory())
            {
                case BuiltInCategory.OST_CableTray:
                case BuiltInCategory.OST_CableTrayFitting:
                    return 0;
                case BuiltInCategory.OST_Conduit:
                case BuiltInCategory.OST_ConduitFitting:
                    return 0;
                case BuiltInCategory.OST_LightingDevices:
                case BuiltInCategory.OST_FireAlarmDevices:
                case BuiltInCategory.OST_DataDevices:
                case BuiltInCategory.OST_CommunicationDevices:
                case BuiltInCategory.OST_SecurityDevices:
                case BuiltInCategory.OST_NurseCallDevices:
                case BuiltInCategory.OST_TelephoneDevices:
                case BuiltInCategory.OST_LightingFixtures:
                case BuiltInCategory.OST_ElectricalFixtures:
                    return 0.1;
                case BuiltInCategory.OST_GenericModel:
                    return penalty / 100;
                case BuiltInCategory.OST_SpecialityEquipment:
                case BuiltInCategory.OST_MechanicalEquipment:
                case BuiltInCategory.OST_ElectricalEquipment:
                    return penalty / 10;
                case BuiltInCategory.OST_Sprinklers:
                case BuiltInCategory.OST_PipeFitting:
                case BuiltInCategory.OST_PipeCurves:
                case BuiltInCategory.OST_DuctTerminal:
                case BuiltInCategory.OST_DuctFitting:
                case BuiltInCategory.OST_DuctCurves:
                    return penalty / 10;
                case BuiltInCategory.OST_Wire:
                    return penalty * penalty * 2.0;
            }
            return penalty * penalty;
        }

        /// <summary>
        /// ElectricalSystem derives from MEPSystem in the Revit API, so the MEPSystem test alone
        /// decides the result.
        /// </summary>
        public bool IsElectrical { get { return elementXYZ.Element is ElectricalSystem || elementXYZ.Element is MEPSystem; } }
        public bool IsFamily { get { return elementXYZ.Element is FamilyInstance; } }
        /// <summary>
        /// Same predicate as the final check in the private NeedNearElement.
        /// </summary>
        public bool HasConnectionConduitCableTray { get { return ElementXYZs.Where(e => CategoryChecks.IsCategoryOne(e.Element) || CategoryChecks.IsCategoryThree(e.Element)).Any(); } }
        public bool IsSubComponent
        {
            get
            {
                if (elementXYZ.Element is FamilyInstance familyInstance && familyInstance.SuperComponent != null)
                    return true;
                return false;
            }
        }
        public bool IsElectricalEquipment
        {
            get
            {
                return elementXYZ.Element.Category.Id.Equals(new ElementId(BuiltInCategory.OST_ElectricalEquipment));
            }
        }

        public ElementId Id { get { return elementXYZ.Element.Id; } }
        public Document Document { get { return elementXYZ.Element.Document; } }

        // Stored values for GetNeighbourElementIds
        private List<Element> _neighbourElements = null;
        private List<ElementId> _neighbourElementIds = null;

        public List<Element> GetNeighbourElements()
        {
            if (_neighbourElements == null)
                _neighbourElements = ElementXYZs.Select(ee => ee.Element).ToList();
            return _neighbourElements;
        }

        public List<ElementId> GetNeighbourElementIds()
        {
            if (_neighbourElementIds == null)
                _neighbourElementIds = ElementXYZs.Select(ee => ee.Element.Id).ToList();
            return _neighbourElementIds;
        }
    }
}
