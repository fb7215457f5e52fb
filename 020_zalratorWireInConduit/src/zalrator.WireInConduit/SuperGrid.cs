/*
 * Builds a graph of Revit elements as SuperNodes keyed by ElementId and finds routes through it.
 * AddElements adds each element and, recursively, the neighbours each node reports. It then links
 * each node to the element its HasFaceElement returns, and links nodes that need a near element to
 * nearby cable tray or conduit nodes. Links are stored on both nodes' ElementXYZs lists, and
 * GetNeighbours resolves them back to nodes. PathElements runs an A*-style search over these
 * links, adding per-node penalties to step costs and recording explored ids in NodesClosed. Costs
 * and parents live on the shared nodes, so searches on one grid have to run one at a time.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.Mvvm;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    public class SuperGrid
    {
        public SuperGrid(Document document)
        {
            this.document = document;
        }
        /// <summary>
        /// Adds the given nodes as they are and keeps the first node for each id. Unlike
        /// AddElements, it does not pull in neighbours or create any links.
        /// </summary>
        public SuperGrid(Document document, List<SuperNode> superNodes)
        {
            this.document = document;
            this.AddSuperNodes(superNodes);
        }

        /// <summary>
        /// Reports only the node count, for example "42" for a grid of 42 nodes.
        /// </summary>
        public override string ToString()
        {
            return $"{Nodes.Count}";
        }
        /// <summary>
        /// Holds every node in the grid. Every lookup, neighbour resolution and path search goes
        /// through it, so a node missing from here is invisible to routing even if another node
        /// links to it.
        /// </summary>
        private Dictionary<ElementId, SuperNode> NodesDictionary { get; set; } = new Dictionary<ElementId, SuperNode>();
        /// <summary>
        /// Holds the ids of every node closed by the searches of the last PathElements call. It is
        /// cleared at the start of each call and each successful search appends to it.
        /// </summary>
        public List<ElementId> NodesClosed { get; set; } = new List<ElementId>();
        private readonly Document document;
        public Document Document => document;

        /// <summary>
        /// Builds a new list on each read, so changes to the returned list don't touch the grid.
        /// </summary>
        public List<SuperNode> Nodes => NodesDictionary.Values.ToList();
        private void AddSuperNodes(List<SuperNode> superNodes)
        {
            foreach (var item in superNodes)
            {
                if (!NodesDictionary.ContainsKey(item.Id))
                {
                    NodesDictionary.Add(item.Id, item);
                }
            }
        }
        /// <summary>
        /// Links two nodes in both directions so that either can reach the other through
        /// GetNeighbours. If either node is null, it returns false and changes nothing.
        /// </summary>
        private bool Join(SuperNode node, SuperNode otherNode)
        {
            if (node == null) return false;
            if (otherNode == null) return false;

            node.ElementXYZs.Add(otherNode.elementXYZ);
            otherNode.ElementXYZs.Add(node.elementXYZ);

            return true;
        }
        /// <summary>
        /// Joins only nodes already in the grid; an element with no node makes this return false.
        /// </summary>
        private bool Join(Element element, Element elementOther)
        {
            return Join(Select(element.Id), Select(elementOther.Id));
        }
        /// <summary>
        /// Creates a node for any element not yet in the grid before joining, which also pulls in
        /// that element's neighbours through Add. This way the join always has two nodes.
        /// </summary>
        private bool JoinAdd(Element element, Element elementOther)
        {
            var node = Select(element.Id);
            if (node == null)
                node = Add(element);

            var nodeOther = Select(elementOther.Id);
            if (nodeOther == null)
                nodeOther = Add(elementOther);

            return Join(node, nodeOther);
        }
        /// <summary>
        /// Scales the heap capacity in PathSuperNode. It is doubled on each
        /// IndexOutOfRangeException and kept for later searches, so it only grows.
        /// </summary>
        private int HeapMultiplay = 1;
        /// <summary>
        /// The order matters: the face and near passes look over every node stored so far, so they
        /// must run after all elements and their neighbours have been added.
        /// </summary>
        public void AddElements(IList<Element> elements)
        {
            using var updater = new UpdaterDisposable("Wire..", elements.Count);

            foreach (var element in elements)
            {
                Add(element);
            }

            AddFaceElements();
            AddNearNeighbourVersion2();
        }
        /// <summary>
        /// If a node with the same id is already stored, the new node is returned but not stored,
        /// so callers check Select first, as JoinAdd does.
        /// </summary>
        private SuperNode Add(Element element)
        {
            var node = new SuperNode(element);
            Add(node);
            return node;
        }
        /// <summary>
        /// Walks neighbour ids depth-first, and the ContainsKey check stops revisits, so cycles in
        /// the element network end the recursion. When updater.Update() returns true, the node is
        /// not added and its neighbours are not walked.
        /// </summary>
        private void Add(SuperNode node)
        {
            using var updater = new UpdaterDisposable("Add");
            if(updater.Update())
                return;

            if (!NodesDictionary.ContainsKey(node.Id))
            {
                NodesDictionary.Add(node.Id, node);

                var document = node.Document;
                var elementIds = node.GetNeighbourElementIds();
                foreach (var elementId in elementIds)
                {
                    var newNode = new SuperNode(document.GetElement(elementId));
                    Add(newNode);
                }
            }

        }
        /// <summary>
        /// Links each stored route element to the node of the element id that
        /// StorageElementRoutesService loads for it. Ids with no node are skipped.
        /// </summary>
        private void AddElementsRoutes(Document document)
        {
            var service = new StorageElementRoutesService();
            var elements = service.Select(document);
            var targetNodes = GetTargetNodes(elements.ToList());

            foreach (var targetNode in targetNodes)
            {
                var sourceElement = targetNode.elementXYZ.Element;
                var routeElementId = service.Load(sourceElement);
                var routeNode = Select(routeElementId);
                if (routeNode != null)
                {
                    targetNode.ElementXYZs.Add(routeNode.elementXYZ);
                    routeNode.ElementXYZs.Add(targetNode.elementXYZ);
                }
            }
        }
        /// <summary>
        /// Removes the links AddElementsRoutes makes, using the same lookup.
        /// </summary>
        private void RemoveElementsRoutes(Document document)
        {
            var service = new StorageElementRoutesService();
            var elements = service.Select(document);
            var targetNodes = GetTargetNodes(elements.ToList());

            foreach (var targetNode in targetNodes)
            {
                var sourceElement = targetNode.elementXYZ.Element;
                var routeElementId = service.Load(sourceElement);
                var routeNode = Select(routeElementId);
                if (routeNode != null)
                {
                    targetNode.ElementXYZs.Remove(routeNode.elementXYZ);
                    routeNode.ElementXYZs.Remove(targetNode.elementXYZ);
                }
            }
        }
        /// <summary>
        /// Pairs each node's element with the element HasFaceElement returns and joins the two,
        /// creating nodes for elements not yet in the grid.
        /// </summary>
        private void AddFaceElements()
        {
            var faceNodes = NodesDictionary.Values.Where(e => e.HasFaceElement() != null);
            if (!faceNodes.Any()) return;

            // The pairs are collected first because JoinAdd can add nodes to NodesDictionary,
            // which the lazy faceNodes query enumerates.
            Dictionary<Element, Element> faceElements = new Dictionary<Element, Element>();

            foreach (var faceNode in faceNodes.ToList())
            {
                faceElements.Add(faceNode.Element, faceNode.HasFaceElement());
            }

            using var updater = new UpdaterDisposable("Join");
            if (updater.Update())
                return;

            foreach (var item in faceElements)
            {
                JoinAdd(item.Key, item.Value);
            }
        }
        /// <summary>
        /// Gives each node for which NeedNearElement is true a link to one cable tray or conduit
        /// node. The radius is 500 mm, tripled to 1500 mm for lighting fixtures. Electrical
        /// equipment is instead joined to unconnected cable tray fitting connectors found within 5
        /// mm.
        /// </summary>
        private void AddNearNeighbourVersion2()
        {
            var familyService = new FamilyService();
            var factory = new ElementIntersectsFactory();

            // 500 mm to Near Element
            var nearDistance = UtilDouble.MmToFoot(500);
            var nearMultiple = 3;

            var nearSuperNodes = NodesDictionary.Values.Where(e => e.NeedNearElement()).ToList();
            if (!nearSuperNodes.Any()) return;

            // This query is lazy, so it is evaluated again for each near node and also sees nodes
            // that JoinAdd added earlier in the loop.
            var electricalsNodes = NodesDictionary.Values.Where(e => e.IsCableTrayConduit());
            if (!electricalsNodes.Any()) return;

            using var updater = new UpdaterDisposable("Near", nearSuperNodes.Count);
            foreach (var node in nearSuperNodes)
            {
                // When Update() returns true, the whole method ends, not just the work on this
                // node.
                if (updater.Update())
                    return;

                var element = node.elementXYZ.Element;
                var elementXYZFrom = node.elementXYZ.XYZ;

                // Orders candidates nearest first and excludes nodes whose element's super
                // component is the current element, that is, the element's own nested parts.
                var closeNodes = electricalsNodes
                    .OrderBy(n => n.elementXYZ.XYZ.DistanceTo(elementXYZFrom))
                    .Where(e => !e.elementXYZ.Element.GetSuperComponentId().Equals(element.Id))
                    ;

                var distance = nearDistance;
                if (element.IsCategoryLightingFixtures())
                    distance *= nearMultiple;

                // Electrical equipment is linked only through the connector search, and continue
                // skips the radius rules below for it.
                if (element.IsCategoryElectricalEquipment())
                {
                    // 5 mm to Near ElectricalEquipment
                    var distanceElectricalEquipment = UtilDouble.MmToFoot(5);
                    var builtInCategories = new BuiltInCategory[] { BuiltInCategory.OST_CableTrayFitting };
                    var notConnectedCableTrayConduitConnectors = factory.NotConnectedCableTrayConduitConnectors(element, builtInCategories, distanceElectricalEquipment);
                    foreach (var item in notConnectedCableTrayConduitConnectors)
                    {
                        JoinAdd(element, item);
                    }
                    continue;
                }

                // Keeps the nearest-first order of closeNodes, because Where preserves order.
                var validNodes = closeNodes
                    .Where(e => !e.IsSubComponent)
                    .Where(e => e.elementXYZ.XYZ.DistanceTo(elementXYZFrom) < distance);

                if (!validNodes.Any()) continue;

                SuperNode closeNode;

                if (element.IsCategoryElectricalEquipment())
                {
                    var cableTrayFittingNodes = validNodes
                        .Where(e => e.elementXYZ.Element.IsCategoryCableTrayFitting());

                    if (cableTrayFittingNodes.Any())
                    {
                        foreach (var cableTrayFittingNode in cableTrayFittingNodes)
                        {
                            var connectorFitting = cableTrayFittingNode.elementXYZ.Element.GetConnectorNotConnectedCableTrayConduit();
                            if (connectorFitting.Count == 0) continue;

                            node.ElementXYZs.Add(cableTrayFittingNode.elementXYZ);
                            cableTrayFittingNode.ElementXYZs.Add(node.elementXYZ);
                        }
                    }
                }
                else
                {
                    closeNode = validNodes.FirstOrDefault();
                    // If the nearest candidate lies beyond a third of the radius, candidates are
                    // re-ranked so that conduit fittings whose part type is not BreaksInto come
                    // first. That threshold is about 167 mm for 500 mm, or 500 mm for a lighting
                    // fixture's 1500 mm. OrderByDescending is stable, so each group stays nearest
                    // first; otherwise the nearest candidate wins.
                    if (closeNode.elementXYZ.XYZ.DistanceTo(elementXYZFrom) > distance / nearMultiple)
                    {
                        validNodes = validNodes
                            .OrderByDescending(n =>
                            {
                                var result = 0;
                                var el = n.elementXYZ.Element;
                                if (el.IsCategoryConduitFitting())
                                {
                                    result = 1;
                                    if (familyService.GetFamilyPartType(el).Equals(PartType.BreaksInto))
                                        result = 0;
                                }

                                return result;
                            });
                    }
                    // closeNode cannot be null here, because validNodes was checked to be
                    // non-empty and re-ranking keeps the same set.
                    closeNode = validNodes.FirstOrDefault();
                    node.ElementXYZs.Add(closeNode.elementXYZ);
                    closeNode.ElementXYZs.Add(node.elementXYZ);
                }
            }
        }

        /// <summary>
        /// Links each node to the nearest of its FindNearElementsNotUsed elements that has a node
        /// in the grid.
        /// </summary>
        private void AddNearNeighbour()
        {
            foreach (var item in NodesDictionary)
            {
                var node = item.Value;
                var elementXYZ = node.elementXYZ;
                var findNearElements = node.FindNearElementsNotUsed();

                if (findNearElements.Any())
                {
                    var elementXYZFrom = node.elementXYZ.XYZ;
                    var elementClose = findNearElements.Select(e => Select(e.Id)).Where(s => s != null).OrderBy(n => n.elementXYZ.XYZ.DistanceTo(elementXYZFrom)).First();
                    if (Contains(elementXYZ.Element.Id))
                    {
                        elementClose.ElementXYZs.Add(elementXYZ);
                        node.ElementXYZs.Add(elementClose.elementXYZ);
                    }
                }
            }
        }
        public bool Contains(ElementId id)
        {
            return NodesDictionary.ContainsKey(id);
        }
        /// <summary>
        /// Returns null for ids not in the grid, and callers filter this out or check for it.
        /// </summary>
        public SuperNode Select(ElementId id)
        {
            SuperNode node = null;
            NodesDictionary.TryGetValue(id, out node);
            return node;
        }
        /// <summary>
        /// Ids with no node are ignored. PathSuperNode adds each node's penalty and penaltyTemp to
        /// the cost of stepping onto that node.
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
        public void AddPenalty(ElementId id, double penalty)
        {
            SuperNode node = null;
            if (NodesDictionary.TryGetValue(id, out node))
            {
                node.AddPenalty(penalty);
            }
        }
        /// <summary>
        /// Ids with no node are skipped. ClearPenaltyTemp calls each node's ClearPenaltyTemp,
        /// either for all nodes or only for the listed ids.
        /// </summary>
        public void AddPenaltyTemp(IEnumerable<ElementId> ids, double penalty)
        {
            foreach (var item in ids)
            {
                SuperNode node = null;
                if (NodesDictionary.TryGetValue(item, out node))
                {
                    node.AddPenaltyTemp(penalty);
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
                SuperNode node = null;
                if (NodesDictionary.TryGetValue(item, out node))
                {
                    node.ClearPenaltyTemp();
                }
            }
        }

        /// <summary>
        /// Works like PathElements but on ids; unknown ids are dropped before routing.
        /// </summary>
        private List<ElementId> PathElementIds(IList<ElementId> elementIds)
        {
            var targetNodes = GetTargetNodesWithElementId(elementIds);
            var nodePath = PathElements(targetNodes);
            var ids = nodePath.Select(e => e.elementXYZ.Element.Id).ToList();
            return ids;
        }
        private List<SuperNode> GetTargetNodesWithElementId(IList<ElementId> elements)
        {
            return elements.Select(e => Select(e)).Where(e => e != null).ToList();
        }

        public IList<Element> PathElements(IList<Element> elements)
        {
            var targetNodes = GetTargetNodes(elements);
            var nodePath = PathElements(targetNodes);
            var result = nodePath.Select(e => e.elementXYZ.Element).ToList();
            return result;
        }

        /// <summary>
        /// Elements with no node are dropped silently, so fewer targets may reach the search than
        /// were passed in.
        /// </summary>
        public List<SuperNode> GetTargetNodes(IList<Element> elements)
        {
            return elements.Select(e => Select(e.Id)).Where(e => e != null).ToList();
        }

        /// <summary>
        /// Routes between targets in two stages. A first search runs from the first target to
        /// whichever other target it closes first. Then a search runs from each target toward any
        /// node already in path, and its result is appended. Segments can share end nodes, so the
        /// result can list a node more than once.
        /// </summary>
        private List<SuperNode> PathElements(List<SuperNode> targetNodes)
        {
            var path = new List<SuperNode>();

            // Fewer than two targets give an empty path.
            if (targetNodes.Count <= 1) return path;

            // Clear Closed
            NodesClosed.Clear();

            // Sort by Distance
            targetNodes = targetNodes.OrderBy(n => n.elementXYZ.XYZ.GetLength()).ToList();
            // Targets are first ordered by distance from the model origin. If any target is
            // electrical equipment, the list is re-ordered by distance from the first such node,
            // which puts it first at distance 0 and makes it the start of the first search.
            var elecNode = targetNodes.Where(n => n.IsElectricalEquipment).FirstOrDefault();
            if (elecNode != null)
            {
                targetNodes = OrderBySuperNode(elecNode, targetNodes);
            }

            // Clear Cost
            foreach (var targetNode in targetNodes)
            {
                // Only targets have their costs cleared; other nodes keep values from earlier
                // searches. PathSuperNode overwrites those values the first time it reaches such a
                // node, because the node is not yet in its open set.
                targetNode.ClearCost();
            }

            var newPath = PathSuperNode(targetNodes);
            if (newPath != null)
            {
                path.AddRange(newPath);
            }

            foreach (var targetNode in targetNodes.ToList())
            {
                // path itself is passed as the target list, so each search ends on a node already
                // routed. PathSuperNode removes targetNode from path before it searches.
                var newPathNode = TryPathSuperNode(targetNode, path);

                if (newPathNode != null)
                {
                    path.AddRange(newPathNode);
                }
            }

            return path;
        }

        private List<SuperNode> PathSuperNode(List<SuperNode> targetNodes)
        {
            return TryPathSuperNode(targetNodes.First(), targetNodes);
        }

        private List<SuperNode> OrderBySuperNode(SuperNode startNode, List<SuperNode> targetNodes)
        {
            var xyzNode = startNode.elementXYZ.XYZ;
            targetNodes = targetNodes.OrderBy(n => n.elementXYZ.XYZ.DistanceTo(xyzNode)).ToList();
            return targetNodes;
        }

        /// <summary>
        /// If the Heap throws IndexOutOfRangeException, the capacity factor is doubled and the
        /// search retried, repeating until it fits. checked makes an overflowing factor throw
        /// OverflowException instead of wrapping.
        /// </summary>
        private List<SuperNode> TryPathSuperNode(SuperNode startNode, List<SuperNode> targetNodes)
        {
            List<SuperNode> newPathNode = null;
            try
            {
                newPathNode = PathSuperNode(startNode, targetNodes);
            }
            catch (IndexOutOfRangeException)
            {
                HeapMultiplay = checked(HeapMultiplay * 2);
                newPathNode = TryPathSuperNode(startNode, targetNodes);
            }

            return newPathNode;
        }
        /// <summary>
        /// Runs an A*-style search from startNode that stops at the first target node it closes.
        /// The step cost is the Manhattan distance plus the entered node's penalty and penaltyTemp.
        /// The estimate is the Manhattan distance to the target nearest startNode in a straight
        /// line, even if another target ends the search. It returns null when no targets remain or
        /// none is reachable.
        /// </summary>
        private List<SuperNode> PathSuperNode(SuperNode startNode, List<SuperNode> targetNodes)
        {
            var openSet = new Heap<SuperNode>(NodesDictionary.Count * HeapMultiplay);
            var closedSet = new HashSet<SuperNode>();

            openSet.Add(startNode);
            // This removes startNode from the caller's own list. The reordering below works on a
            // new list, so later removals don't reach the caller.
            targetNodes.Remove(startNode);

            if (targetNodes.Count == 0) return null;

            targetNodes = OrderBySuperNode(startNode, targetNodes);

            var targetFirst = targetNodes.First();

            while (openSet.Count > 0)
            {
                SuperNode node = openSet.RemoveFirst();
                closedSet.Add(node);

                // On success, the ids of all nodes closed in this search are appended to
                // NodesClosed.
                if (targetNodes.Contains(node))
                {
                    NodesClosed.AddRange(closedSet.Select(e => e.elementXYZ.Element.Id).ToList());
                    targetNodes.Remove(node);
                    return RetracePath(startNode, node);
                }

                foreach (SuperNode neighbour in GetNeighbours(node))
                {
                    if (closedSet.Contains(neighbour))
                    {
                        continue;
                    }

                    double distance = GetDistance(node, neighbour);
                    double newMovementCostToNeighbour = node.gCost + distance + neighbour.penalty + neighbour.penaltyTemp;
                    // A node not yet in the open set always takes the new cost, so stale gCost
                    // values left by earlier searches are replaced. Example: a node at gCost 2
                    // stepping a Manhattan distance of 3 onto a neighbour with penalty 0.1 and
                    // penaltyTemp 0 gives 5.1.
                    if (newMovementCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                    {
                        neighbour.gCost = newMovementCostToNeighbour;
                        neighbour.hCost = GetDistance(neighbour, targetFirst);
                        neighbour.parent = node;

                        if (!openSet.Contains(neighbour))
                        {
                            openSet.Add(neighbour);
                        }
                        else
                        {
                            openSet.UpdateItem(neighbour);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the stored links back to grid nodes; links to elements with no node are
        /// dropped.
        /// </summary>
        public List<SuperNode> GetNeighbours(SuperNode node)
        {
            return node.ElementXYZs.Select(e => Select(e.Element.Id)).Where(e => e != null).ToList();
        }

        /// <summary>
        /// Follows parent links from the end node back to startNode and then reverses the list,
        /// giving start-to-end order. This relies on the parents set by the search just run.
        /// </summary>
        private List<SuperNode> RetracePath(SuperNode startNode, SuperNode endNode)
        {
            var path = new List<SuperNode>();
            var currentNode = endNode;

            while (currentNode != startNode)
            {
                path.Add(currentNode);
                currentNode = currentNode.parent;
            }
            path.Add(startNode);
            path.Reverse();

            return path;
        }

        /// <summary>
        /// Returns the Manhattan distance in model units: (1,2,3) to (4,0,3) gives 3 + 2 + 0 = 5.
        /// </summary>
        private double GetDistance(SuperNode nodeA, SuperNode nodeB)
        {
            var a = nodeA.elementXYZ.XYZ;
            var b = nodeB.elementXYZ.XYZ;
            var distance = a - b;
            return Math.Abs(distance.X) + Math.Abs(distance.Y) + Math.Abs(distance.Z);
        }
    }
}
