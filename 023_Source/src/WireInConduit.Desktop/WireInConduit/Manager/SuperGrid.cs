/*
 * Builds an undirected graph of SuperNode objects keyed by Revit ElementId and searches it for
 * routes that join a set of target elements. AddElements(IList<Element>) has to run first. It
 * walks each element's neighbours recursively, links face elements, and then links equipment to
 * nearby cable tray or conduit nodes. Links are kept in each node's ElementXYZs and are always
 * added to both ends. Route search is A*-style over Heap<SuperNode>: the step cost is Manhattan
 * distance plus each node's permanent and temporary penalties, and the gCost, hCost and parent
 * fields written on the nodes stay set after a search.
 */
using App.ConnectorTools;
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using Resources;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    public class SuperGrid
    {
        private readonly Document m_document;
        /// <summary>
        /// Multiplier on the heap capacity, which is node count times this value. It is doubled
        /// each time a search overflows the heap and keeps that value for later searches.
        /// </summary>
        private int minHeapSizePenalty = 1;
        /// <summary>
        /// Holds one node per ElementId. Every add path checks the key first, so the first node
        /// stored for an id is the one kept.
        /// </summary>
        private Dictionary<ElementId, SuperNode> NodeDictionary { get; set; } = new Dictionary<ElementId, SuperNode>();
        /// <summary>
        /// Ids of the nodes expanded by each successful search. They are appended per search and
        /// cleared when FindPathSuperNodes starts a run with more than one target.
        /// </summary>
        public List<ElementId> NodesClosed { get; set; } = new List<ElementId>();
        public Document Document => m_document;

        public SuperGrid(Document document)
        {
            m_document = document;
        }

        public SuperGrid(Document document, List<SuperNode> superNodes)
        {
            m_document = document;
            AddNodes(superNodes);
        }

        public override string ToString() => $"{Nodes.Count}";

        /// <summary>
        /// Builds a new list on each call, so changes to the returned list do not reach the
        /// dictionary.
        /// </summary>
        public List<SuperNode> Nodes => NodeDictionary.Values.ToList();

        private void AddNodes(List<SuperNode> superNodes)
        {
            foreach (var item in superNodes)
            {
                // Nodes whose id is already present are skipped, so duplicate ids in the input are
                // dropped.
                if (!NodeDictionary.ContainsKey(item.Id))
                {
                    NodeDictionary.Add(item.Id, item);
                }
            }
        }

        private bool AddXYZ(SuperNode a, SuperNode b)
        {
            if (a is null) return false;
            if (b is null) return false;
            // The link is symmetric: each end gets the other's elementXYZ, and GetNeighbours later
            // resolves these back to nodes by element id.
            a.ElementXYZs.Add(b.elementXYZ);
            b.ElementXYZs.Add(a.elementXYZ);
            return true;
        }

        private bool AddXYZ(Element a, Element b) => AddXYZ(Select(a.Id), Select(b.Id));

        private bool AddMissingElements(Element a, Element b)
        {
            var na = Select(a.Id);
            // An end with no node gets one, and that node is expanded through its neighbours
            // before the two are linked.
            if (na == null) na = AddElements(a);

            var nb = Select(b.Id);
            if (nb == null) nb = AddElements(b);

            if (na == null) return false;
            if (nb == null) return false;

            return AddXYZ(na, nb);
        }

        public void AddElements(IList<Element> elements)
        {
            // Order matters here. All elements and their reachable neighbours are registered
            // first, because the face-element pass and the equipment pass pick their candidates by
            // scanning NodeDictionary.
            using (var progress = new ProgressDialog(StringTable.Text93(), elements.Count, false))
            {
                foreach (var item in elements)
                {
                    AddElements(item);
                }
                AddElements();
                AddElementsEquipmentSupport();
            }
        }

        private SuperNode AddElements(Element element)
        {
            var superNode = new SuperNode(element);
            AddElements(superNode);
            return superNode;
        }

        private void AddElements(SuperNode superNode)
        {
            using (var progress = new ProgressDialog(StringTable.Text94(), 0, false))
            {
                // When the user stops the dialog, this node is not registered and none of its
                // neighbours are visited.
                if (progress.Stop()) return;

                // This check ends the recursion: a neighbour whose id is already stored is not
                // expanded again, so cycles in the connection network terminate. Each neighbour
                // gets a fresh SuperNode, which is discarded when its id is already present.
                if (!NodeDictionary.ContainsKey(superNode.Id))
                {
                    NodeDictionary.Add(superNode.Id, superNode);

                    var document = superNode.Document;
                    foreach (var neighbourElementId in superNode.GetNeighbourElementIds())
                    {
                        var neighbourElement = document.GetElement(neighbourElementId);
                        var neighbourSuperNode = new SuperNode(neighbourElement);
                        AddElements(neighbourSuperNode);
                    }
                }
            }
        }

        private void AddElements(Document document)
        {
            // Reads stored route pairs. For each stored element that has a node, Load gives the id
            // of its partner, and the two nodes are linked both ways when the partner is also in
            // the grid.
            var stream = new StorageElementRoutesService();
            var neighbourElements = stream.Select(document);
            var neighbourElementsNodes = GetTargetNodes(neighbourElements.ToList());
            foreach (var superNode in neighbourElementsNodes)
            {
                var neighbourElement = superNode.elementXYZ.Element;
                var neighbourElementId = stream.Load(neighbourElement);
                var neighbourSuperNode = Select(neighbourElementId);
                if(neighbourSuperNode != null)
                {
                    superNode.ElementXYZs.Add(neighbourSuperNode.elementXYZ);
                    neighbourSuperNode.ElementXYZs.Add(superNode.elementXYZ);
                }
            }
        }


        private void RemoveElements(Document document)
        {
            // Walks the same stored pairs as AddElements(Document) but removes the two-way link
            // instead of adding it.
            var stream = new StorageElementRoutesService();
            var neighbourElements = stream.Select(document);
            var neighbourElementsNodes = GetTargetNodes(neighbourElements.ToList());
            foreach (var superNode in neighbourElementsNodes)
            {
                var neighbourElement = superNode.elementXYZ.Element;
                var neighbourElementId = stream.Load(neighbourElement);
                var neighbourSuperNode = Select(neighbourElementId);
                if (neighbourSuperNode != null)
                {
                    superNode.ElementXYZs.Remove(neighbourSuperNode.elementXYZ);
                    neighbourSuperNode.ElementXYZs.Remove(superNode.elementXYZ);
                }
            }
        }

        private void AddElements()
        {
            // Finds nodes whose HasFaceElement returns an element. Each one is joined to that
            // element, which first gets a node if it has none.
            var electricalNodes = NodeDictionary.Values
                .Where(e => e.HasFaceElement() != null);

            if (!electricalNodes.Any()) return;

            var faceElements = new Dictionary<Element, Element>();
            foreach (var item in electricalNodes.ToList())
            {
                faceElements.Add(item.Element, item.HasFaceElement());
            }

            using (var window = new ProgressDialog(StringTable.Text95(), 0, false))
            {
                if (window.Stop()) return;

                foreach (var item in faceElements)
                {
                    AddMissingElements(item.Key, item.Value);
                }
            }
        }

        private void AddElementsEquipmentSupport()
        {
            var familyService = new FamilyService();
            var elementIntersectsFactory = new ElementIntersectsFactory();

            // Search radius for equipment is 500 passed through UnitConversion.ToFeet. penalty
            // multiplies this radius for category-seven elements and later divides it to get the
            // near-enough threshold.
            var maxDistance = UnitConversion.ToFeet(500);
            var penalty = 3;
            var electricalNodes = NodeDictionary.Values
                .Where(e => e.NeedNearElement())
                .ToList();

            if (!electricalNodes.Any()) return;

            var neighbourNodes = NodeDictionary.Values
                .Where(e => e.IsCableTrayConduit());

            if (neighbourNodes.Any())
            {
                using (var window = new ProgressDialog(StringTable.Text96(), electricalNodes.Count, false))
                {
                    foreach (var item in electricalNodes)
                    {
                        if (window.Stop()) return;

                        var element = item.elementXYZ.Element;
                        var xyz = item.elementXYZ.XYZ;
                        // Candidates come nearest first, leaving out parts whose owner id is the
                        // equipment element itself. The query is lazy, so the sort runs again for
                        // every item.
                        var neighbours = neighbourNodes.OrderBy(e => e.elementXYZ.XYZ.DistanceTo(xyz))
                            .Where(e => !PartTypeResolver.GetOwnerId(e.elementXYZ.Element).Equals(element.Id));

                        double distanceTo = maxDistance;
                        // Example: with radius R, category-seven elements search within 3R and all
                        // others within R.
                        if (CategoryChecks.IsCategorySeven(element))
                        {
                            distanceTo = distanceTo * penalty;
                        }

                        IEnumerable<SuperNode> candidates;

                        // Category-five elements skip the radius logic. Instead they are joined to
                        // each element that NotConnectedCableTrayConduitConnectors returns for
                        // cable tray fittings within 5 converted to feet.
                        if (CategoryChecks.IsCategoryFive(element))
                        {
                            double connectorRange = UnitConversion.ToFeet(5);
                            var builtInCategories = new BuiltInCategory[]
                            {
                                BuiltInCategory.OST_CableTrayFitting
                            };
                            var results = elementIntersectsFactory.NotConnectedCableTrayConduitConnectors(element, builtInCategories, connectorRange);
                            foreach (var item1 in results)
                            {
                                AddMissingElements(element, item1);
                            }
                        }
                        else
                        {
                            // Sub-components are excluded, and Where keeps the nearest-first
                            // order.
                            candidates = neighbours.Where(e => !e.IsSubComponent)
                            .Where(e => e.elementXYZ.XYZ.DistanceTo(xyz) < distanceTo);

                            if (candidates.Any())
                            {
                                SuperNode nearestCableTray;
                                if (CategoryChecks.IsCategoryFive(element))
                                {
                                    var candidatesCableTray = candidates.Where(e => CategoryChecks.IsCategoryFour(e.elementXYZ.Element));

                                    if (candidatesCableTray.Any())
                                    {
                                        foreach (var item1 in candidatesCableTray)
                                        {
                                            var connector = ConnectorExtensions.GetFilteredConnectors(item1.elementXYZ.Element);
                                            if (connector.Count != 0)
                                            {
                                                item.ElementXYZs.Add(item1.elementXYZ);
                                                item1.ElementXYZs.Add(item.elementXYZ);
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // The default choice is the nearest candidate.
                                    nearestCableTray = candidates.FirstOrDefault();

                                    // If the nearest candidate is farther than a third of the
                                    // radius, candidates are re-ranked by FamilyRule.
                                    // OrderByDescending is stable, so within the same rank the
                                    // nearest still wins. Example: radius R, nearest at 0.5R,
                                    // which is more than R/3, so the nearest category-two element
                                    // within R that is not a junction box is taken if one exists.
                                    if (nearestCableTray.elementXYZ.XYZ.DistanceTo(xyz) > distanceTo / penalty)
                                    {
                                        candidates = candidates.OrderByDescending(FamilyRule);
                                        nearestCableTray = candidates.FirstOrDefault();
                                    }
                                    item.ElementXYZs.Add(nearestCableTray.elementXYZ);
                                    nearestCableTray.ElementXYZs.Add(item.elementXYZ);
                                }
                            }
                        }
                    }
                }
            }

            // Ranks category-two elements as 1, except junction boxes, which rank 0 like every
            // other element.
            int FamilyRule(SuperNode superNode)
            {
                int value = 0;
                var element = superNode.elementXYZ.Element;
                if (CategoryChecks.IsCategoryTwo(element))
                {
                    value = 1;
                    var partType = familyService.GetFamilyPartType(element);
                    if (partType.Equals(PartType.JunctionBox)) value = 0;
                }
                return value;
            }
        }

        private void AddDisconnectedNodes()
        {
            foreach (var node in NodeDictionary)
            {
                var superNode = node.Value;
                ElementXYZ elementXYZ = superNode.elementXYZ;
                var elements = superNode.FindNearElementsNotUsed();
                if (elements.Any())
                {
                    var xyz = superNode.elementXYZ.XYZ;
                    // Picks the nearest unused element that has a node. First needs at least one
                    // of the found elements to be in the grid; otherwise it throws
                    // InvalidOperationException.
                    var elementSelect = elements.Select(SelectSuperNode)
                        .Where(e => e != null)
                        .OrderBy(e => e.elementXYZ.XYZ.DistanceTo(xyz))
                        .First();

                    if (Contains(elementXYZ.Element.Id))
                    {
                        elementSelect.ElementXYZs.Add(elementXYZ);
                        superNode.ElementXYZs.Add(elementSelect.elementXYZ);
                    }
                }
            }
        }

        /// <summary>
        /// Check if contains element id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Contains(ElementId id)
        {
            return NodeDictionary.ContainsKey(id);
        }

        /// <summary>
        /// Select SuperNode by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SuperNode Select(ElementId id)
        {
            // Returns null when the id has no node.
            SuperNode superNode = null;
            NodeDictionary.TryGetValue(id, out superNode);
            return superNode;
        }

        /// <summary>
        /// The default penalty of 0.1 is applied to each element; ids without a node are ignored.
        /// </summary>
        public void AddPenalty(IList<Element> elements, double penalty = 0.1)
        {
            foreach (var item in elements)
            {
                AddPenalty(item.Id, penalty);
            }
        }

        public void AddPenalty(IList<ElementId> ids, double penalty = 0.1)
        {
            foreach (var item in ids)
            {
                AddPenalty(item, penalty);
            }
        }

        /// <summary>
        /// Permanent penalties are added to every step into the node during a search, so routes
        /// avoid the node without it being forbidden.
        /// </summary>
        public void AddPenalty(ElementId id, double penalty)
        {
            SuperNode superNode = null;
            if (NodeDictionary.TryGetValue(id, out superNode))
            {
                superNode.AddPenalty(penalty);
            }
        }

        /// <summary>
        /// Temporary penalties add to the same step cost, but ClearPenaltyTemp removes them without
        /// touching the permanent penalties.
        /// </summary>
        public void AddPenaltyTemp(IEnumerable<ElementId> ids, double penalty)
        {
            foreach (var item in ids)
            {
                SuperNode superNode = null;
                if (NodeDictionary.TryGetValue(item, out superNode))
                {
                    superNode.AddPenaltyTemp(penalty);
                }
            }
        }

        public void ClearPenaltyTemp()
        {
            foreach (var item in Nodes)
            {
                item.ClearPenaltyTemp();
            }
        }

        public void ClearPenaltyTemp(List<ElementId> ids)
        {
            foreach (var item in ids)
            {
                SuperNode superNode = null;
                if (NodeDictionary.TryGetValue(item, out superNode))
                {
                    superNode.ClearPenaltyTemp();
                }
            }
        }

        /// <summary>
        /// Ids without a node are dropped before searching.
        /// </summary>
        private List<ElementId> FindPathElements(IList<ElementId> elements)
        {
            var superNodesFind = FindPathSuperNodes(elements);
            return FindPathSuperNodes(superNodesFind).Select(e => e.elementXYZ.Element.Id).ToList();
        }

        private List<SuperNode> FindPathSuperNodes(IList<ElementId> elements)
        {
            return elements.Select(SelectSuperNode).Where(
                e => e != null).ToList();
        }

        /// <summary>
        /// Route elements come back in the order they were found. A node can appear more than once,
        /// because each connecting path ends on a node that is already in the result.
        /// </summary>
        public IList<Element> PathElements(IList<Element> elements)
        {
            var superNodesFind = GetTargetNodes(elements);
            return FindPathSuperNodes(superNodesFind).Select(e => e.elementXYZ.Element).ToList();
        }

        public List<SuperNode> GetTargetNodes(IList<Element> elements)
        {
            return elements.Select(SelectTargetNode).Where(
                e => e != null).ToList();
        }

        /// <summary>
        /// Needs at least two targets; with fewer it returns an empty list. It joins the targets
        /// into one route: first a path from the start target to its nearest target, then, for each
        /// target not yet reached, a path from that target to the route built so far.
        /// </summary>
        private List<SuperNode> FindPathSuperNodes(List<SuperNode> elementIds)
        {
            List<SuperNode> resultPath = new List<SuperNode>();
            if (elementIds.Count > 1)
            {
                this.NodesClosed.Clear();
                // Start choice: targets are sorted by distance from the origin. If any is
                // electrical equipment, the first such one in that order is taken and the list is
                // re-sorted by distance from it, which puts it first at distance zero.
                elementIds = elementIds.OrderBy(e => e.elementXYZ.XYZ.GetLength()).ToList();
                SuperNode superNodeVF = elementIds.Where(e => e.IsElectricalEquipment)
                    .FirstOrDefault();

                if (superNodeVF != null)
                {
                    elementIds = FindClosestList(superNodeVF, elementIds);
                }

                foreach (var item in elementIds)
                {
                    // Search costs are reset only on the targets; every other node is reset when a
                    // search first reaches it.
                    item.ClearCost();
                }

                // FindPath removes both the start and the target it reaches from elementIds, so
                // the loop below visits only targets that have not yet been joined.
                var firstPath = FindPath(elementIds);
                if (firstPath != null)
                {
                    resultPath.AddRange(firstPath);
                }

                foreach (var item in elementIds.ToList())
                {
                    // Searches from this target toward any node already on resultPath, so the path
                    // it returns ends on such a node.
                    var path = FindPath(item, resultPath);
                    if (path != null)
                    {
                        resultPath.AddRange(path);
                    }
                }
            }

            return resultPath;
        }

        private List<SuperNode> FindPath(List<SuperNode> elementIds)
        {
            return FindPath(elementIds.First(), elementIds);
        }

        private List<SuperNode> FindClosestList(SuperNode superNode, List<SuperNode> elementIds)
        {
            elementIds = elementIds.OrderBy(e => e.elementXYZ.XYZ.DistanceTo(superNode.elementXYZ.XYZ)).ToList();
            return elementIds;
        }

        private List<SuperNode> FindPath(SuperNode elementId, List<SuperNode> elementIds)
        {
            List<SuperNode> result = null;
            try
            {
                result = FindPathSuperNode(elementId, elementIds);
            }
            catch (IndexOutOfRangeException)
            {
                // The heap throws IndexOutOfRangeException when it is full. The capacity is then
                // doubled (200 nodes gives 200, then 400) and the search retried. checked makes an
                // int overflow throw OverflowException instead of wrapping.
                minHeapSizePenalty = checked(minHeapSizePenalty * 2);
                result = FindPath(elementId, elementIds);
            }
            return result;
        }

        private List<SuperNode> FindPathSuperNode(SuperNode elementId, List<SuperNode> elementIds)
        {
            Heap<SuperNode> openSet = new Heap<SuperNode>(NodeDictionary.Count * minHeapSizePenalty);
            HashSet<SuperNode> closedSet = new HashSet<SuperNode>();

            openSet.Add(elementId);
            // This changes the caller's list: the start is removed here and the reached target
            // below.
            elementIds.Remove(elementId);

            if (elementIds.Count == 0)
            {
                // Nothing is left to reach, so the method returns null.
                return null;
            }

            // The heuristic aims at the single nearest target by straight-line distance, but the
            // search stops at whichever target is expanded first.
            elementIds = FindClosestList(elementId, elementIds);
            SuperNode closestElementId = elementIds.First();

            while (openSet.Count > 0)
            {
                SuperNode node = openSet.RemoveFirst();
                closedSet.Add(node);

                if (elementIds.Contains(node))
                {
                    this.NodesClosed.AddRange(
                        closedSet.Select(e => e.elementXYZ.Element.Id).ToList());

                    elementIds.Remove(node);
                    return RetracePath(elementId, node);
                }

                foreach (SuperNode neighbour in GetNeighbours(node))
                {
                    if (closedSet.Contains(neighbour))
                    {
                        continue;
                    }

                    double newDistance = GetDistance(node, neighbour);
                    // Step cost is Manhattan distance plus the neighbour's penalties. Example:
                    // gCost 10, neighbour offset (2,-1,0), penalty 0.1 and no temporary penalty
                    // give 13.1.
                    double newMovementCostToNeighbour = node.gCost + newDistance + neighbour.penalty + neighbour.penaltyTemp;
                    // A node not in this heap is always reinitialised, so a gCost or parent left
                    // from an earlier search is overwritten.
                    if (newMovementCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                    {
                        neighbour.gCost = newMovementCostToNeighbour;
                        neighbour.hCost = GetDistance(neighbour, closestElementId);
                        neighbour.parent = node;

                        if (!openSet.Contains(neighbour))
                        {
                            openSet.Add(neighbour);
                        }
                        else
                        {
                            // The cost can only have fallen here, so moving the item toward the
                            // root is enough.
                            openSet.UpdateItem(neighbour);
                        }
                    }
                }
            }
            // The open set is exhausted, so no target is reachable from the start.
            return null;
        }

        /// <summary>
        /// Get Neighbours of node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public List<SuperNode> GetNeighbours(SuperNode node)
        {
            // Links to elements that have no node in the grid are dropped.
            var neighbourElements = node.ElementXYZs.Select(SelectSuperNode)
                .Where(e => e != null)
                .ToList();

            return neighbourElements;
        }

        private List<SuperNode> RetracePath(SuperNode startNode, SuperNode endNode)
        {
            List<SuperNode> path = new List<SuperNode>();
            SuperNode currentNode = endNode;

            // Relies on the parent chain set during the same search leading back to startNode.
            while (currentNode != startNode)
            {
                path.Add(currentNode);
                currentNode = currentNode.parent;
            }

            path.Add(startNode);
            // Reversed so that the path runs from start to end.
            path.Reverse();
            return path;
        }

        private double GetDistance(SuperNode nodeA, SuperNode nodeB)
        {
            var positionA = nodeA.elementXYZ.XYZ;
            var positionB = nodeB.elementXYZ.XYZ;

            var distance = positionA - positionB;

            // Manhattan distance: (0,0,0) to (3,-4,1) gives 8.
            return (Math.Abs(distance.X) + Math.Abs(distance.Y) + Math.Abs(distance.Z));
        }

        private SuperNode SelectSuperNode(Element element)
        {
            return Select(element.Id);
        }

        private SuperNode SelectSuperNode(ElementId element)
        {
            return Select(element);
        }

        private SuperNode SelectTargetNode(Element element)
        {
            return Select(element.Id);
        }

        private SuperNode SelectSuperNode(ElementXYZ element)
        {
            return Select(element.Element.Id);
        }
    }
}
