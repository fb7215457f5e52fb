/*
 * Gathers conduits and cable trays from the active Revit selection, either directly or through the
 * hosts of selected electrical fixture tags whose family name is in a given list, then reduces
 * them for tagging. Select must run first, because it fills the instance lists that Filter and
 * FilterSelectFirst read and then reassign. Both filter methods keep, for a run with several
 * members, the visible member with the widest extent in the view plane. They append trays to the
 * conduit list and apply the minimum length from the global wire-tag setting. Nothing clears the
 * lists, so repeated Select calls on one instance add to what earlier calls gathered.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Db;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Core.GlobalSetting;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Data
{
    internal class DataSelectionService : AppApplicationCommand
    {
        /// <summary>
        /// Conduits from the selection or from tag hosts; after a filter call this list also holds
        /// the cable trays appended to it.
        /// </summary>
        private List<Element> elements = new List<Element>();
        private List<Element> elementCables = new List<Element>();
        /// <summary>
        /// Selected fixture tags whose family name matched one of the requested names.
        /// </summary>
        private List<Element> elementTags = new List<Element>();
        /// <summary>
        /// Ids of tag hosts, which FilterLengthElements keeps whatever their length or extent.
        /// </summary>
        private List<ElementId> elementIdTags = new List<ElementId>();
        private List<string> tag_names = new List<string>();

        public DataSelectionService(UIApplication uiapp) : base(uiapp)
        {
        }

        /// <summary>
        /// Wraps a single tag name in a list and delegates to the list overload.
        /// </summary>
        public bool Select(string tag_name)
        {
            return Select(new List<string>() { tag_name });
        }

        public bool Select(List<string> tag_names)
        {
            var uiapp = GetUIApplication();
            var doc = GetDocument();

            this.tag_names = tag_names;

            UtilElectricalTag.CollectorIndependentTag.Start(doc, BuiltInCategory.OST_ElectricalFixtureTags, tag_names);

            // Each selected element is sorted by built-in category, and elements of any other
            // category, or with no category, are ignored.
            foreach (var elementId in uiapp.ActiveUIDocument.Selection.GetElementIds())
            {
                var element = doc.GetElement(elementId);
                var category = element.Category;
                if (category != null)
                {
                    var builtIn = category.Id.GetBuiltInCategory();
                    if (builtIn == BuiltInCategory.OST_Conduit)
                    {
                        elements.Add(element);
                        continue;
                    }
                    if (builtIn == BuiltInCategory.OST_CableTray)
                    {
                        elementCables.Add(element);
                        continue;
                    }
                    if (builtIn == BuiltInCategory.OST_ElectricalFixtureTags)
                    {
                        string tag_name = element.GetFamilyName();
                        // List.Contains compares names exactly and is case-sensitive, so a tag
                        // whose family name differs only in case is left out.
                        if (tag_names.Contains(tag_name))
                        {
                            elementTags.Add(element);
                        }
                        continue;
                    }
                }
            }

            // Tag hosts are used only when the selection holds no conduit or tray directly;
            // selecting a conduit together with a tag ignores that tag's host.
            if (elements.Count == 0 && elementCables.Count == 0 && elementTags.Any())
            {
                try
                {
                    // The `as` cast yields null for an element that is not an IndependentTag. Any
                    // exception in this block, including one from such a null, ends the loop
                    // silently and keeps the hosts already added.
                    List<IndependentTag> tags = elementTags.Select(e => e as IndependentTag).ToList();
                    if (tags.Any())
                    {
                        foreach (var tag in tags)
                        {
                            var host = tag.GetHostElement();
                            if (host != null)
                            {
                                var builtIn = host.Category.Id.GetBuiltInCategory();
                                if (builtIn == BuiltInCategory.OST_Conduit)
                                {
                                    elements.Add(host);
                                }
                                else if (builtIn == BuiltInCategory.OST_CableTray)
                                {
                                    elementCables.Add(host);
                                }
                                // The host id is recorded even when the host is neither a conduit
                                // nor a tray.
                                elementIdTags.Add(host.Id);
                            }
                        }
                    }
                }
                catch { }
            }

            // Returns true exactly when at least one conduit or tray was gathered.
            if (elements.Count == 0 && elementCables.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces each selected element that belongs to a run with more than one member by the
        /// widest visible member of the whole run, queried from the document. If no run member is
        /// visible, the element is dropped. Elements whose RunId is invalid, or whose run has one
        /// member, are kept as they are.
        /// </summary>
        public List<Element> Filter()
        {
            var doc = GetDocument();
            var view = doc.ActiveView;

            List<Conduit> conduits = new List<Conduit>();

            foreach (var conduit in elements.Cast<Conduit>().ToList())
            {
                if (conduit.RunId.IsValid())
                {
                    var conduitRuns = GetConduitRun(doc, conduit).ToList();
                    if (conduitRuns.Count > 1)
                    {
                        // The sort runs before the visibility filter and OrderByDescending is
                        // stable, so First is the widest visible member.
                        conduitRuns = conduitRuns.OrderByDescending((x) => GetBoundingBoxDistance(doc, view, x.Id)).Where((x) => x.IsElementVisibleInView()).ToList();
                        if (conduitRuns.Any())
                        {
                            conduits.Add(conduitRuns.First());
                        }
                    }
                    else
                    {
                        conduits.Add(conduit);
                    }
                }
                else
                {
                    conduits.Add(conduit);
                }
            }

            // Two selected conduits of the same run map to the same representative, so duplicates
            // are removed by Id.
            elements = conduits.GroupBy(x => x.Id).Select(g => g.First()).Cast<Element>().ToList();

            List<CableTray> cableTrays = new List<CableTray>();

            foreach (var cableTray in elementCables.Cast<CableTray>().ToList())
            {
                if (cableTray.RunId.IsValid())
                {
                    var cableTrayRuns = GetCableTrayRun(doc, cableTray).ToList();
                    if (cableTrayRuns.Count > 1)
                    {
                        cableTrayRuns = cableTrayRuns.OrderByDescending((x) => GetBoundingBoxDistance(doc, view, x.Id)).Where((x) => x.IsElementVisibleInView()).ToList();
                        if (cableTrayRuns.Any())
                        {
                            cableTrays.Add(cableTrayRuns.First());
                        }
                    }
                    else
                    {
                        cableTrays.Add(cableTray);
                    }
                }
                else
                {
                    cableTrays.Add(cableTray);
                }
            }

            elementCables = cableTrays.GroupBy(x => x.Id).Select(g => g.First()).Cast<Element>().ToList();

            elements.AddRange(elementCables);

            // A minimum of zero or less turns off length filtering entirely.
            double lengthMin = GlobalSettingConfig.WireTag.Length(doc);

            if (lengthMin > 0)
            {
                // Two stages: first the run length parameter must exceed the minimum, then the
                // in-view extent must too. For example, with a minimum of 1000 and elements of
                // length 1500 and 800, only the first passes; if its extent is 900, the second
                // stage is empty and the first-stage list is returned.
                var elementsLengthMin = elements
                    .Where(e => e.GetElementRunParameterLength() > lengthMin)
                    .ToList();

                if (elementsLengthMin.Any())
                {
                    var elementsWhere = elementsLengthMin
                        .Where(e => GetBoundingBoxDistance(doc, view, e.Id) > lengthMin)
                        .ToList();
                    if (elementsWhere.Any())
                        return elementsWhere;

                    return elementsLengthMin;
                }
            }

            // Also reached when no element passes the length test, so the caller never receives an
            // empty list merely because of length.
            return elements;
        }

        /// <summary>
        /// Unlike Filter, this groups only the selected elements by RunId, so only members the user
        /// selected compete. A null RunId is mapped to InvalidElementId, and all members of that
        /// group are kept. In a group of several, the widest visible member wins; if none is
        /// visible, the group's first element is kept rather than dropped.
        /// </summary>
        public List<Element> FilterSelectFirst()
        {
            var doc = GetDocument();
            var view = doc.ActiveView;

            List<Conduit> conduits = new List<Conduit>();

            foreach (var group in elements.Cast<Conduit>().GroupBy(c => c.RunId == null ? ElementId.InvalidElementId : c.RunId).ToDictionary(f => f.Key, f => f.ToList()))
            {
                var elementId = group.Key;
                var list = group.Value;
                if (elementId.Equals(ElementId.InvalidElementId))
                {
                    conduits.AddRange(list);
                    continue;
                }

                var conduit = list.First();

                if (list.Count > 1)
                {
                    var conduitRuns = FilterElementsVisibleOnTheView(doc, view, list);
                    if (conduitRuns.Any()) conduit = conduitRuns.First();
                }
                conduits.Add(conduit);
            }

            elements = conduits.GroupBy(x => x.Id).Select(g => g.First()).Cast<Element>().ToList();

            List<CableTray> cableTrays = new List<CableTray>();

            foreach (var group in elementCables.Cast<CableTray>().GroupBy(c => c.RunId == null ? ElementId.InvalidElementId : c.RunId).ToDictionary(f => f.Key, f => f.ToList()))
            {
                var elementId = group.Key;
                var list = group.Value;
                if (elementId.Equals(ElementId.InvalidElementId))
                {
                    cableTrays.AddRange(list);
                    continue;
                }

                var cableTray = list.First();

                if (list.Count > 1)
                {
                    var cableTrayRuns = FilterElementsVisibleOnTheView(doc, view, list);
                    if (cableTrayRuns.Any()) cableTray = cableTrayRuns.First();
                }
                cableTrays.Add(cableTray);
            }

            elementCables = cableTrays.GroupBy(x => x.Id).Select(g => g.First()).Cast<Element>().ToList();

            elements.AddRange(elementCables);

            // Uses FilterLengthElements, which exempts tag hosts from the minimum-length rules.
            return FilterLengthElements(doc, elements);
        }

        /// <summary>
        /// Same two-stage length test as in Filter, except that ids in elementIdTags pass both
        /// stages regardless of length or extent.
        /// </summary>
        private List<Element> FilterLengthElements(Document doc, List<Element> elements)
        {
            var view = doc.ActiveView;

            double lengthMin = GlobalSettingConfig.WireTag.Length(doc);

            if (lengthMin > 0)
            {
                var elementsLengthMin = elements
                    .Where(e => e.GetElementRunParameterLength() > lengthMin || elementIdTags.Contains(e.Id))
                    .ToList();

                if (elementsLengthMin.Any())
                {
                    var elementsWhere = elementsLengthMin
                        .Where(e => GetBoundingBoxDistance(doc, view, e.Id) > lengthMin || elementIdTags.Contains(e.Id))
                        .ToList();
                    if (elementsWhere.Any())
                        return elementsWhere;

                    return elementsLengthMin;
                }
            }

            return elements;
        }

        /// <summary>
        /// Orders by descending plan extent and then removes elements not visible in the view; the
        /// result may be empty.
        /// </summary>
        private IList<T> FilterElementsVisibleOnTheView<T>(Document doc, View view, IList<T> elements) where T : Element
        {
            return elements
                .OrderByDescending((x) => GetBoundingBoxDistance(doc, view, x.Id))
                .Where((x) => x.IsElementVisibleInView())
                .ToList();
        }

        /// <summary>
        /// Moves the bounding box corners into the crop box's coordinate system and drops their
        /// view-depth Z. It returns the diagonal in the view plane, so corners (0,0,5) and (3,4,9)
        /// give 5. An element with no bounding box in the view returns 0, sorts last and never
        /// passes a positive minimum.
        /// </summary>
        private double GetBoundingBoxDistance(Document doc, View view, ElementId id)
        {
            var transform = view.CropBox.Transform;
            var bbox = doc.GetElement(id).get_BoundingBox(view);
            if (bbox == null)
                return 0;
            var min = transform.Inverse.OfPoint(bbox.Min);
            var max = transform.Inverse.OfPoint(bbox.Max);

            min -= min.Z * XYZ.BasisZ;
            max -= max.Z * XYZ.BasisZ;

            return min.DistanceTo(max);
        }

        private IEnumerable<Conduit> GetConduitRun(Document doc, Element element)
        {
            var conduit = element as Conduit;
            return GetConduitRun(doc, conduit);
        }

        /// <summary>
        /// Reads the conduit's RunId and collects the run by that id.
        /// </summary>
        private IEnumerable<Conduit> GetConduitRun(Document doc, Conduit conduit)
        {
            ElementId runId = conduit.RunId;
            var run = doc.GetElement(runId);
            return GetConduitRun(doc, runId);
        }

        /// <summary>
        /// Scans every conduit in the document for the same RunId. Conduits whose run id value is
        /// -1, the value of InvalidElementId, are excluded, so an invalid id matches nothing.
        /// </summary>
        private IEnumerable<Conduit> GetConduitRun(Document doc, ElementId runId)
        {
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_Conduit)
                .OfClass(typeof(Conduit))
                .Cast<Conduit>()
                .Where(x => x.RunId == runId && x.RunId.GetValue() != -1);
        }

        private IEnumerable<CableTray> GetCableTrayRun(Document doc, Element element)
        {
            var cableTray = element as CableTray;
            return GetCableTrayRun(doc, cableTray);
        }

        /// <summary>
        /// Reads the tray's RunId and collects the run by that id.
        /// </summary>
        private IEnumerable<CableTray> GetCableTrayRun(Document doc, CableTray cable)
        {
            ElementId runId = cable.RunId;
            var run = doc.GetElement(runId);
            return GetCableTrayRun(doc, runId);
        }

        /// <summary>
        /// Tray counterpart of the conduit run query; trays with run id value -1 are excluded in
        /// the same way.
        /// </summary>
        private IEnumerable<CableTray> GetCableTrayRun(Document doc, ElementId runId)
        {
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_CableTray)
                .OfClass(typeof(CableTray))
                .Cast<CableTray>()
                .Where(x => x.RunId == runId && x.RunId.GetValue() != -1);
        }
    }
}
