/*
 * Gathers the conduits and cable trays to be tagged from the current Revit selection, then reduces
 * them to one representative per run. Validate must run first: it fills the shared lists either
 * from directly selected conduits and trays or, failing that, from the elements that matching
 * selected multi-category tags point to. CollectElements or CollectGroupedElements then replaces
 * those lists with one element per run and returns conduits and trays together. The result is
 * narrowed by the configured wire tag length, using a parameter value and the element's extent in
 * the view plane computed by GetPlanDistance.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using zalrator.WireInConduit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB;
using App.ConnectorTools;
using CircuitParameterHelpers;
using zalrator.WireInConduit.Revit.Core.GlobalSetting;

namespace Commands
{
    /// <summary>
    /// Collects the conduits and cable trays of the current selection, either directly or through the tags that reference them.
    /// </summary>
    partial class ConduitSelectionCommand : AppApplicationCommand
    {
        /// <summary>
        /// Filled by Validate and then overwritten by the Collect methods, which also append the
        /// trays to it. After a Collect call it holds conduits and trays together.
        /// </summary>
        List<Element> conduits = new List<Element>();
        List<Element> trays = new List<Element>();
        /// <summary>
        /// Selected multi-category tags whose type name is in the requested list. They are only
        /// followed to their elements when nothing was selected directly.
        /// </summary>
        List<Element> tags = new List<Element>();
        /// <summary>
        /// Ids of elements reached through matched tags, whatever their category. FilterByClearance
        /// keeps these even when they fail the length tests.
        /// </summary>
        List<ElementId> tagIds = new List<ElementId>();
        List<String> tagTexts = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ConduitSelectionCommand"/> class.
        /// </summary>
        /// <param name="e">The UI application.</param>
        public ConduitSelectionCommand(UIApplication e) : base(e) { }

        /// <summary>
        /// Collects the selected conduits and cable trays using a single tag name.
        /// </summary>
        /// <param name="s">The tag name used to match selected tags.</param>
        /// <returns>true if any conduit or cable tray was collected; otherwise, false.</returns>
        public bool Validate(string s)
        {
            // Wraps the single name in a one-item list, so both overloads collect in the same way.
            return this.Validate(new List<string>() { s });
        }

        /// <summary>
        /// Collects the selected conduits and cable trays. When none is selected directly, the elements referenced by the
        /// selected tags whose name is in <paramref name="tags"/> are used instead.
        /// </summary>
        /// <param name="tags">The tag names used to match selected tags.</param>
        /// <returns><see langword="true"/> if any conduit or cable tray was collected; otherwise, <see langword="false"/>.</returns>
        public bool Validate(List<string> tags)
        {
            UIApplication uiapp = GetUIApplication();
            Document doc = GetDocument();

            // The lists are never cleared here, so calling Validate again on the same instance
            // adds to the earlier results.
            this.tagTexts = tags;
            TagCollector.TagRegistry.ReloadTags(doc, BuiltInCategory.OST_MultiCategoryTags, tags);

            foreach (var id in uiapp.ActiveUIDocument.Selection.GetElementIds())
            {
                var element = doc.GetElement(id);

                // Elements without a category cannot be classified by the checks below, so they
                // are skipped.
                var category = element.Category;
                if (category is null)
                    continue;

                var c = category.Id.GetBuiltInCategory();

                if (c == BuiltInCategory.OST_Conduit)
                {
                    conduits.Add(element);
                    continue;
                }

                if (c == BuiltInCategory.OST_CableTray)
                {
                    trays.Add(element);
                    continue;
                }

                // A tag counts only when the type name resolved by PartTypeResolver matches one of
                // the requested names exactly. Elements of any other category are ignored.
                if (c == BuiltInCategory.OST_MultiCategoryTags)
                {
                    var text = PartTypeResolver.GetTypeName(element);
                    if (tags.Contains(text))
                        this.tags.Add(element);
                    continue;
                }
            }

            // The tag fallback runs only when no conduit or tray was selected directly; a mixed
            // selection of runs and tags uses the runs alone.
            if (conduits.Count == 0 && trays.Count == 0 && this.tags.Any())
            {
                // Any exception thrown while following the tags ends the loop silently. Whatever
                // was added to the lists before it is kept, and the return value is then based on
                // that partial result.
                try
                {
                    var independentTags = this.tags.Select(w => w as IndependentTag).ToList();
                    if (independentTags.Any())
                    {
                        foreach (var independentTag in independentTags)
                        {
                            var relatedElement = independentTag.GetRelatedElement();
                            if (relatedElement is not null)
                            {
                                var c = relatedElement.Category.Id.GetBuiltInCategory();
                                if (c == BuiltInCategory.OST_Conduit)
                                {
                                    conduits.Add(relatedElement);
                                }

                                if (c == BuiltInCategory.OST_CableTray)
                                {
                                    trays.Add(relatedElement);
                                }
                                // The id is recorded even when the related element is neither a
                                // conduit nor a tray.
                                tagIds.Add(relatedElement.Id);
                            }
                        }
                    }
                }
                catch
                {

                }
            }

            // True when at least one conduit or tray was gathered, whether it came directly or
            // through tags.
            if (conduits.Count == 0 && trays.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Keeps one conduit or cable tray per run and narrows the result by the configured tag length.
        /// </summary>
        /// <returns>The collected conduits and cable trays.</returns>
        [Obsolete("IsValid looks incorrect")]
        public List<Element> CollectElements()
        {
            var doc = GetDocument();
            var view = doc.ActiveView;

            // Groups conduit
            List<Conduit> conduitsResult = new List<Conduit>();
            // The Cast relies on Validate having added only elements of the conduit category to
            // this list.
            var conduits = this.conduits.Cast<Conduit>().ToList();

            foreach (var conduit in conduits.ToList())
            {
                // Groups conduit, single per system
                if (conduit.RunId.IsValid())
                {
                    var conduitRun = conduit;
                    // Queries every conduit in the document that shares this run, not only the
                    // selected ones.
                    var relatedConduits = this.GetRunConduits(doc, conduitRun).ToList();
                    if (relatedConduits.Count > 1)
                    {
                        // Run members are sorted by their extent in the view plane, largest first,
                        // and only those visible in the view are kept, so the widest visible
                        // segment represents the run. If none is visible, nothing is added for
                        // this conduit.
                        relatedConduits = relatedConduits.OrderByDescending(o => GetPlanDistance(doc, view, o.Id)).Where(w => ElementPlacement.IsVisibleInView(w, null)).ToList();
                        if (relatedConduits.Any())
                            conduitsResult.Add(relatedConduits.First());
                    }
                    else
                        conduitsResult.Add(conduitRun);
                }
                else
                    conduitsResult.Add(conduit);
            }

            // Several selected conduits from one run resolve to the same representative; grouping
            // by Id keeps one copy of each.
            this.conduits = conduitsResult.Cast<Element>().GroupBy(o => o.Id).Select(s => s.First()).ToList();

            // Groups tray
            List<CableTray> traysResult = new List<CableTray>();
            var trays = this.trays.Cast<CableTray>().ToList();
            foreach (var tray in trays.ToList())
            {
                // Groups tray, single per system
                if (tray.RunId.IsValid())
                {
                    var trayRun = tray;
                    var relatedTrays = this.GetRunCableTrays(doc, trayRun).ToList();
                    if (relatedTrays.Count > 1)
                    {
                        // Same choice as for conduits: the widest visible tray of the run, or
                        // nothing when no member is visible.
                        relatedTrays = relatedTrays.OrderByDescending(o => GetPlanDistance(doc, view, o.Id)).Where(w => ElementPlacement.IsVisibleInView(w, null)).ToList();
                        if (relatedTrays.Any())
                            traysResult.Add(relatedTrays.First());
                    }
                    else
                        traysResult.Add(trayRun);
                }
                else
                    traysResult.Add(tray);
            }
            this.trays = traysResult.Cast<Element>().GroupBy(o => o.Id).Select(s => s.First()).ToList();

            this.conduits.AddRange(this.trays);

            // With a positive length, the parameter test is applied first and the plan-extent test
            // second, and each stage falls back to the previous result when it would empty the
            // list. Example: with a length of 2, parameter values 1, 3 and 5 leave the last two,
            // and plan extents of 1 and 4 for those leave only the second. If no element passed
            // the first test, the whole list is returned.
            double cropValue = GlobalSettingConfig.WireTag.Length(doc);
            if (cropValue > 0)
            {
                var result = this.conduits.Where(w => ConduitExtensions.ReadResolvedDoubleParameter(w) > cropValue).ToList();
                if (result.Any())
                {
                    var result2 = result.Where(w => GetPlanDistance(doc, view, w.Id) > cropValue).ToList();
                    if (result2.Any())
                        return result2;
                    return result;
                }
            }

            return this.conduits;
        }

        /// <summary>
        /// Groups the collected conduits and cable trays by run, keeps one element per run and narrows the result by
        /// the configured tag length.
        /// </summary>
        /// <returns>The collected conduits and cable trays.</returns>
        public List<Element> CollectGroupedElements()
        {
            var doc = GetDocument();
            var view = doc.ActiveView;

            List<Conduit> conduitsResult = new List<Conduit>();
            // Groups conduit, single per system
            foreach (var item in this.conduits.Cast<Conduit>().GroupBy(o => o.RunId == null ? ElementId.InvalidElementId : o.RunId).ToDictionary(s => s.Key, s => s.ToList()))
            {
                var runId = item.Key;
                var conduits = item.Value;
                // Conduits outside any run are all kept rather than reduced to one.
                if (runId.Equals(ElementId.InvalidElementId))
                {
                    conduitsResult.AddRange(conduits);
                    continue;
                }

                var conduit = conduits.First();
                // For a group of several, the first element FilterByView returns is used; when it
                // returns none, the first of the group stays.
                if (conduits.Count > 1)
                {
                    var filteredConduit = this.FilterByView(doc, view, conduits);
                    if (filteredConduit.Any())
                    {
                        conduit = filteredConduit.First();
                    }
                }

                conduitsResult.Add(conduit);
            }
            this.conduits = conduitsResult
                .GroupBy(o => o.Id)
                .Select(s => s.First())
                .Cast<Element>()
                .ToList();

            List<CableTray> traysResult = new List<CableTray>();
            // Groups tray, single per system
            foreach (var item in this.trays.Cast<CableTray>().GroupBy(o => o.RunId == null ? ElementId.InvalidElementId : o.RunId).ToDictionary(s => s.Key, s => s.ToList()))
            {
                var runId = item.Key;
                var trays = item.Value;
                if (runId.Equals(ElementId.InvalidElementId))
                {
                    traysResult.AddRange(trays);
                    continue;
                }

                var tray = trays.First();
                if (trays.Count > 1)
                {
                    var filteredTray = this.FilterByView(doc, view, trays);
                    if (filteredTray.Any())
                    {
                        tray = filteredTray.First();
                    }
                }
                traysResult.Add(tray);
            }
            this.trays = traysResult
                .GroupBy(o => o.Id)
                .Select(s => s.First())
                .Cast<Element>()
                .ToList();

            this.conduits.AddRange(this.trays);
            return this.FilterByClearance(doc, this.conduits);
        }

        /// <summary>
        /// Narrows the elements to those longer than the configured tag length, or referenced by a selected tag.
        /// </summary>
        /// <param name="doc">The Revit document.</param>
        /// <param name="element">The conduits and cable trays to filter.</param>
        /// <returns>The filtered elements, or the given elements when no filter applies.</returns>
        private List<Element> FilterByClearance(Document doc, List<Element> element)
        {
            var view = doc.ActiveView;
            var cropValue = GlobalSettingConfig.WireTag.Length(doc);
            if (cropValue > 0)
            {
                // Same two-stage narrowing as in CollectElements, except that elements reached
                // through a selected tag pass both stages whatever their values. Example: with a
                // length of 2, a tagged element with parameter value 1 is kept next to an untagged
                // one with value 3.
                var result = element.Where(w => ConduitExtensions.ReadResolvedDoubleParameter(w) > cropValue || this.tagIds.Contains(w.Id)).ToList();
                if (result.Any())
                {
                    var result2 = result.Where(w => GetPlanDistance(doc, view, w.Id) > cropValue || this.tagIds.Contains(w.Id)).ToList();
                    if (result2.Any())
                        return result2;
                    return result;
                }
            }
            return element;
        }

        /// <summary>
        /// Measures the diagonal of the element's view-specific bounding box in the view plane.
        /// Example: corners (0,0,1) and (3,4,5) in crop-box coordinates give 5, because Z is
        /// dropped. Returns 0 when the element has no bounding box in the view, so such elements
        /// sort last and fail any positive length test.
        /// </summary>
        private double GetPlanDistance(Document doc, View view, ElementId elementId)
        {
            var transform = view.CropBox.Transform;
            var bb = doc.GetElement(elementId).get_BoundingBox(view);
            if (bb is null) return 0;
            // Mapping both corners into the crop box's coordinate system makes X and Y lie in the
            // view plane before the depth is removed.
            var min = transform.Inverse.OfPoint(bb.Min);
            var max = transform.Inverse.OfPoint(bb.Max);
            min = min - min.Z * XYZ.BasisZ;
            max = max - max.Z * XYZ.BasisZ;
            return min.DistanceTo(max);
        }

        /// <summary>
        /// The as-cast gives null for non-conduits, which the Conduit overload then dereferences,
        /// so callers pass conduits only.
        /// </summary>
        private IEnumerable<Conduit> GetRunConduits(Document doc, Element element)
        {
            var conduit = element as Conduit;
            return this.GetRunConduits(doc, conduit);
        }

        private IEnumerable<Conduit> GetRunConduits(Document doc, Conduit conduit)
        {
            var runId = conduit.RunId;
            var element = doc.GetElement(runId);
            return this.GetRunConduits(doc, runId);
        }

        /// <summary>
        /// Returns a lazy query that runs when enumerated. The -1 check excludes the invalid run
        /// id, so a conduit without a run matches nothing.
        /// </summary>
        private IEnumerable<Conduit> GetRunConduits(Document doc, ElementId RunId)
        {
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_Conduit)
                .OfClass(typeof(Conduit))
                .Cast<Conduit>()
                .Where(w => w.RunId == RunId && w.RunId.GetValue() != -1);
        }

        private IEnumerable<CableTray> GetRunCableTrays(Document doc, Element element)
        {
            var conduit = element as CableTray;
            return this.GetRunCableTrays(doc, conduit);
        }

        private IEnumerable<CableTray> GetRunCableTrays(Document doc, CableTray conduit)
        {
            var runId = conduit.RunId;
            var element = doc.GetElement(runId);
            return this.GetRunCableTrays(doc, runId);
        }

        /// <summary>
        /// Tray counterpart of the conduit run query, with the same lazy evaluation and the same
        /// exclusion of the invalid run id.
        /// </summary>
        private IEnumerable<CableTray> GetRunCableTrays(Document doc, ElementId RunId)
        {
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_CableTray)
                .OfClass(typeof(CableTray))
                .Cast<CableTray>()
                .Where(w => w.RunId == RunId && w.RunId.GetValue() != -1);
        }
    }
}
