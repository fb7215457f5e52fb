/*
 * Wraps one Revit element as a node for a cost-ranked path search over electrical routes. The
 * constructor gathers the element's neighbours into ElementXYZs: electrical connector elements,
 * lighting switches and sub-elements. It then assigns a category-based penalty, so conduits and
 * cable trays cost nothing while equipment, pipes, ducts and wires cost far more. The cost fields
 * gCost and hCost, the parent link and the heap index are read and written by outside search code,
 * which ranks nodes through CompareTo. Neighbour lists are cached on first request, so ElementXYZs
 * should be complete before GetNeighbourElements, GetNeighbourElementIds or
 * FindNearElementsNotUsed is first called.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// IHeapItem needs CompareTo and HeapIndex, which let a heap order these nodes and find one
    /// again by its slot.
    /// </summary>
    public class SuperNode : IHeapItem<SuperNode>
    {
        public ElementXYZ elementXYZ { get; set; }
        public Element Element { get => elementXYZ.Element; }
        /// <summary>
        /// The initializer's empty list is replaced in GenerateConnectors, and later steps append
        /// to the list that replaces it.
        /// </summary>
        public List<ElementXYZ> ElementXYZs { get; set; } = new List<ElementXYZ>();
        /// <summary>
        /// Outside code sets gCost and hCost; here they are only read by fCost, CompareTo and
        /// ClearCost.
        /// </summary>
        public double gCost;
        public double hCost;
        /// <summary>
        /// Set from the element's category at construction; AddPenalty can raise it only for
        /// conduit and cable-tray categories.
        /// </summary>
        public double penalty { get; set; }
        /// <summary>
        /// A separate accumulator that ClearPenaltyTemp zeroes, so per-pass additions stay apart
        /// from the fixed penalty.
        /// </summary>
        public double penaltyTemp { get; set; }
        public double fCost { get { return gCost + hCost; } }

        /// <summary>
        /// Written by outside search code; nothing in this class reads it.
        /// </summary>
        public SuperNode parent;
        private int heapIndex;

        /// <summary>
        /// Connectors must be gathered before the penalty is set. Both steps dereference the
        /// element, so a null element fails here.
        /// </summary>
        public SuperNode(Element e)
        {
            elementXYZ = new ElementXYZ(e);
            GenerateConnectors(e);
            SetPenaltyByType();
        }

        private void GenerateConnectors(Element element)
        {
            // Assignment rather than Add, so this must run first; the switch and sub-element steps
            // below append to this list.
            ElementXYZs = element.GetConnectorElectricalElementXYZ();

            // Switch
            AddSwitchElement(element);

            // Internal element
            var subSuperElements = element.GetSubSuperElements();
            // Each sub-element becomes a neighbour at its own position, after any switch
            // neighbours.
            foreach (var subElement in subSuperElements)
            {
                ElementXYZs.Add(new ElementXYZ(subElement));
            }
        }

        /// <summary>
        /// A lighting device gets at most one switch neighbour, placed at the device's location
        /// rather than the switch's. A switch-system category element adds each of its switch
        /// elements, but only when it really is an MEPSystem.
        /// </summary>
        private void AddSwitchElement(Element element)
        {
            if (element.IsCategoryLightingDevices())
            {
                var switchElement = element.GetLightingSwitchElement();
                if (switchElement != null)
                    ElementXYZs.Add(new ElementXYZ(switchElement, element.GetLocation()));
            }

            if (element.IsCategorySwitchSystem())
            {
                var switchSystem = element as MEPSystem;
                if (switchSystem != null)
                {
                    var switchElements = switchSystem.GetLightingSwitchElements();
                    foreach (var switchElement in switchElements)
                    {
                        ElementXYZs.Add(new ElementXYZ(switchElement));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the host of a family instance when the host counts as a face element. If this
        /// element itself counts, it also adds each dependent family instance whose Host id equals
        /// this element's id.
        /// </summary>
        private void AddFaceElement(Element element)
        {
            // Host
            var faceFamilyInstance = element as FamilyInstance;
            if (faceFamilyInstance != null)
            {
                var host = faceFamilyInstance.Host;
                if (host != null && IsValidFaceElement(host))
                {
                    ElementXYZs.Add(new ElementXYZ(host));
                }
            }

            // Hosted
            if (IsValidFaceElement(element))
            {
                var hostedElements = element.GetDependentElements(new ElementClassFilter(typeof(FamilyInstance)));
                foreach (var id in hostedElements)
                {
                    var hostedFamilyInstance = element.Document.GetElement(id) as FamilyInstance;
                    var hostElement = hostedFamilyInstance.Host;
                    if (hostElement != null && hostElement.Id == element.Id)
                    {
                        Console.WriteLine(hostedFamilyInstance);
                        ElementXYZs.Add(new ElementXYZ(hostedFamilyInstance));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the host only when this node's element is a family instance hosted on a family
        /// instance, conduit or cable tray; otherwise null.
        /// </summary>
        public Element HasFaceElement()
        {
            var faceFamilyInstance = elementXYZ.Element as FamilyInstance;
            if (faceFamilyInstance != null)
            {
                var host = faceFamilyInstance.Host;
                if (host != null && IsValidFaceElement(host))
                {
                    return host;
                }
            }
            return null;
        }

        /// <summary>
        /// Any FamilyInstance qualifies whatever its category; other elements qualify only as
        /// conduit or cable tray.
        /// </summary>
        private bool IsValidFaceElement(Element element)
        {
            if (element is FamilyInstance) return true;
            if (element.Category.Id == new ElementId(BuiltInCategory.OST_Conduit)) return true;
            if (element.Category.Id == new ElementId(BuiltInCategory.OST_CableTray)) return true;
            return false;
        }

        /// <summary>
        /// A parameterless overload that asks whether this node's own element sits on such a host.
        /// </summary>
        public bool IsValidFaceElement()
        {
            return HasFaceElement() != null;
        }

        /// <summary>
        /// True only for top-level electrical family instances that are not face-hosted, when they
        /// are electrical equipment or have no conduit or cable-tray neighbour. A light fixture
        /// with no conduit neighbour gives true. The same fixture with a conduit neighbour gives
        /// false. Electrical equipment gives true even with conduit neighbours.
        /// </summary>
        public bool NeedNearElement()
        {
            var element = elementXYZ.Element;

            var familyInstance = element as FamilyInstance;

            if (familyInstance != null && IsElectricalComponent())
            {
                if (familyInstance.SuperComponent != null)
                    return false;

                // Cehck if Face Element
                if (IsValidFaceElement())
                    return false;

                if (element.IsCategoryElectricalEquipment())
                    return true;

                if (!ElementXYZs.Where(e => e.Element.IsCategoryConduit() || e.Element.IsCategoryCableTray()).Any())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Devices and fixtures on the first list, and speciality, mechanical and electrical
        /// equipment on the second, all return true; a null category returns false.
        /// </summary>
        private bool IsElectricalComponent()
        {
            var category = elementXYZ.Element.Category;
            if (category != null)
            {
                switch (category.Id.GetBuiltInCategory())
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
                }
            }
            return false;
        }

        /// <summary>
        /// Covers the same four categories as CanPenalty, the routing elements whose GetPenalty is
        /// zero.
        /// </summary>
        public bool IsCableTrayConduit()
        {
            var category = elementXYZ.Element.Category;
            if (category != null)
            {
                switch (category.Id.GetBuiltInCategory())
                {
                    case BuiltInCategory.OST_CableTray:
                    case BuiltInCategory.OST_CableTrayFitting:
                    case BuiltInCategory.OST_Conduit:
                    case BuiltInCategory.OST_ConduitFitting:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the element's plan position and takes the height from its model bounding box. For
        /// example, position (10, 5, 0) with a box spanning Z 2 to 4 gives (10, 5, 3). Without a
        /// bounding box the position is returned unchanged.
        /// </summary>
        public XYZ PositionBox()
        {
            var element = elementXYZ.Element;
            var position = elementXYZ.XYZ;
            var boundingBox = element.get_BoundingBox(null);
            if (boundingBox != null)
            {
                // Get the middle point of the bounding box
                XYZ middlePoint = boundingBox.Middle();
                // Create a new location with the X and Y coordinates from the original location and the calculated Z coordinate
                return new XYZ(position.X, position.Y, middlePoint.Z);
            }

            return position;
        }

        /// <summary>
        /// Appends every conduit instance whose box meets this element's box within a 0.1
        /// tolerance, including the element itself if it is a conduit.
        /// </summary>
        private void AddConduit(Element element)
        {
            var boundingBox = element.get_BoundingBox(null);
            if (boundingBox != null)
            {
                var doc = element.Document;
                var categoryFilterConduit = new ElementCategoryFilter(BuiltInCategory.OST_Conduit);
                var filterBoundingBox = new BoundingBoxIntersectsFilter(new Outline(boundingBox.Min, boundingBox.Max), 0.1); // increase the Outline a little (0.1)
                FilteredElementCollector elements = new FilteredElementCollector(doc);
                var elementsConduit = elements.WhereElementIsNotElementType().WherePasses(categoryFilterConduit).WherePasses(filterBoundingBox).ToElements().ToList();
                foreach (var elementConduit in elementsConduit)
                {
                    ElementXYZs.Add(new ElementXYZ(elementConduit));
                }
            }
        }

        /// <summary>
        /// Same search as AddConduit but for data-device instances.
        /// </summary>
        private void AddFamily(Element element)
        {
            var boundingBox = element.get_BoundingBox(null);
            if (boundingBox != null)
            {
                var doc = element.Document;
                var categoryFilterFamily = new ElementCategoryFilter(BuiltInCategory.OST_DataDevices);
                var filterBoundingBox = new BoundingBoxIntersectsFilter(new Outline(boundingBox.Min, boundingBox.Max), 0.1); // increase the Outline a little (0.1)
                FilteredElementCollector elements = new FilteredElementCollector(doc);
                var elementsFamily = elements.WhereElementIsNotElementType().WherePasses(categoryFilterFamily).WherePasses(filterBoundingBox).ToElements().ToList();
                foreach (var elementFamily in elementsFamily)
                {
                    ElementXYZs.Add(new ElementXYZ(elementFamily));
                }
            }
        }

        /// <summary>
        /// Unlike AddConduit, no tolerance is given, so only boxes that meet count; with no
        /// bounding box the result is an empty list.
        /// </summary>
        private List<Element> ElementsIntersectsBoundingBox(Document doc, Element element, BuiltInCategory builtInCategory)
        {
            var results = new List<Element>();
            var boundingBox = element.get_BoundingBox(null);
            if (boundingBox != null)
            {
                var category = new ElementCategoryFilter(builtInCategory);
                var filterBoundingBox = new BoundingBoxIntersectsFilter(new Outline(boundingBox.Min, boundingBox.Max));
                FilteredElementCollector elements = new FilteredElementCollector(doc);
                results = elements.WhereElementIsNotElementType().WherePasses(category).WherePasses(filterBoundingBox).ToElements().ToList();
            }
            return results;
        }

        /// <summary>
        /// The node's own ElementXYZ, a tab, then the ids of all neighbours separated by spaces.
        /// </summary>
        public override string ToString()
        {
            return $"{elementXYZ} \t {string.Join(" ", ElementXYZs.Select(e => e.Element.Id))}";
        }

        /// <summary>
        /// One two-point segment per neighbour, from this node's point to the neighbour's, both
        /// shifted in X. The shift is 50 for ordinary elements and 100 for MEP systems, so a system
        /// at (0,0,0) with a neighbour at (5,0,0) yields (100,0,0) to (105,0,0).
        /// </summary>
        public List<List<XYZ>> Lines()
        {
            var lines = new List<List<XYZ>>();
            XYZ addX = new XYZ(50, 0, 0);

            if (elementXYZ.Element is MEPSystem)
                addX = new XYZ(100, 0, 0);

            foreach (var e in ElementXYZs)
            {
                var line = new List<XYZ>();
                line.Add(elementXYZ.XYZ + addX);
                line.Add(e.XYZ + addX);
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// Overwrites penalty, discarding anything added earlier through AddPenalty.
        /// </summary>
        public void SetPenaltyByType()
        {
            penalty = GetPenalty();
        }

        /// <summary>
        /// Ignored for elements outside the conduit and cable-tray categories, so other nodes'
        /// penaltyTemp stays at zero unless set directly.
        /// </summary>
        public void AddPenaltyTemp(double value)
        {
            if (CanPenalty())
            {
                penaltyTemp += value;
            }
        }

        public void ClearPenaltyTemp()
        {
            penaltyTemp = 0;
        }

        public void AddPenalty(double value)
        {
            if (CanPenalty())
            {
                penalty += value;
            }
        }

        /// <summary>
        /// Finds conduits and cable trays whose box meets this element's box, dropping the element
        /// itself and anything already a neighbour. The neighbour ids come from the cache, so
        /// neighbours added after it was built are not excluded.
        /// </summary>
        public List<Element> FindNearElementsNotUsed()
        {
            var element = elementXYZ.Element;
            var used = GetNeighbourElementIds();
            return ElementsIntersectsBoundingBox(element.Document, element, BuiltInCategory.OST_Conduit)
                .Concat(ElementsIntersectsBoundingBox(element.Document, element, BuiltInCategory.OST_CableTray))
                .Where(e => e.Id != element.Id && !used.Contains(e.Id)).ToList();
        }

        public bool CanPenalty()
        {
            var category = elementXYZ.Element.Category;
            if (category != null)
            {
                switch (category.Id.GetBuiltInCategory())
                {
                    case BuiltInCategory.OST_CableTray:
                    case BuiltInCategory.OST_CableTrayFitting:
                    case BuiltInCategory.OST_Conduit:
                    case BuiltInCategory.OST_ConduitFitting:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tiers by category: 0 for conduit and cable-tray runs and fittings, 0.1 for devices and
        /// fixtures, 1E7 for generic models, and 1E8 for equipment, pipes, ducts and sprinklers.
        /// Unlisted or missing categories get 1E18, and wires get 2E18.
        /// </summary>
        private double GetPenalty()
        {
            var element = elementXYZ.Element;

            double VeryStrongPenalty = 1E9;

            var category = element.Category;
            if (category != null)
            {
                switch (category.Id.GetBuiltInCategory())
                {
                    // Possible paths for conduits and cable trays
                    case BuiltInCategory.OST_CableTray:
                    case BuiltInCategory.OST_Conduit:

                    // Connectors
                    case BuiltInCategory.OST_CableTrayFitting:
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

                    // 1E9 / 100 = 1E7, the cheapest of the large penalties.
                    case BuiltInCategory.OST_GenericModel:
                        return VeryStrongPenalty / 100;

                    case BuiltInCategory.OST_SpecialityEquipment:
                    case BuiltInCategory.OST_MechanicalEquipment:
                    case BuiltInCategory.OST_ElectricalEquipment:
                        return VeryStrongPenalty / 10;

                    case BuiltInCategory.OST_Sprinklers:
                    case BuiltInCategory.OST_PipeFitting:
                    case BuiltInCategory.OST_PipeCurves:
                    case BuiltInCategory.OST_DuctTerminal:
                    case BuiltInCategory.OST_DuctFitting:
                    case BuiltInCategory.OST_DuctCurves:
                        return VeryStrongPenalty / 10;

                    case BuiltInCategory.OST_Wire:
                        // Doubled so a wire costs more than even an unlisted category, which keeps
                        // it the least preferred choice.
                        return VeryStrongPenalty * VeryStrongPenalty * 2; // Last Option
                }
            }

            // Reached both for unlisted categories and when the element has no category.
            return VeryStrongPenalty * VeryStrongPenalty;
        }

        /// <summary>
        /// The sign is flipped, so a lower fCost compares as greater. With A at fCost 10 and B at
        /// 12, the raw result is -1 and A.CompareTo(B) returns 1. Equal fCost falls back to hCost
        /// with the same reversal.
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

        public int HeapIndex { get => this.heapIndex; set => this.heapIndex = value; }

        /// <summary>
        /// Resets search costs and the heap slot but leaves parent, penalty and penaltyTemp
        /// untouched.
        /// </summary>
        public void ClearCost()
        {
            gCost = 0;
            hCost = 0;
            HeapIndex = 0;
        }

        public bool IsElectrical => this.elementXYZ.Element is ElectricalSystem || this.elementXYZ.Element is MEPSystem;
        public bool IsFamily => this.elementXYZ.Element is FamilyInstance;

        /// <summary>
        /// The same test NeedNearElement uses to decide whether a component lacks a conduit or
        /// cable-tray neighbour.
        /// </summary>
        public bool HasConnectionConduitCableTray => ElementXYZs.Where(e => e.Element.IsCategoryConduit() || e.Element.IsCategoryCableTray()).Any();
        public bool IsSubComponent => (this.elementXYZ.Element as FamilyInstance)?.SuperComponent != null;
        public bool IsElectricalEquipment => this.elementXYZ.Element.Category.Id.Equals(new ElementId(BuiltInCategory.OST_ElectricalEquipment));


        public ElementId Id => elementXYZ.Element.Id;
        public Document Document => elementXYZ.Element.Document;

        /// <summary>
        /// Both caches are built lazily on first request and never cleared.
        /// </summary>
        private List<Element> NeighbourElements { get; set; }
        private List<ElementId> NeighbourElementIds { get; set; }

        public List<Element> GetNeighbourElements()
        {
            if (NeighbourElements == null)
            {
                NeighbourElements = ElementXYZs.Select(e => e.Element).ToList();
            }
            return NeighbourElements;
        }

        /// <summary>
        /// Get the Element Ids of the neighbouring Elements and cache for optimized performance
        /// </summary>
        /// <returns>List of Ids</returns>
        public List<ElementId> GetNeighbourElementIds()
        {
            // Once built, ids of neighbours appended to ElementXYZs later are not included.
            if (NeighbourElementIds == null)
            {
                NeighbourElementIds = ElementXYZs.Select(e => e.Element.Id).ToList();
            }
            return NeighbourElementIds;
        }
    }
}
