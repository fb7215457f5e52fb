/*
 * Caches the view-specific bounding boxes of elements as outlines keyed by element id, then
 * answers which cached elements overlap a given outline or element, or contain a point. Both
 * constructors feed AddElement: AddElementId first resolves ids through the document, and
 * AddElement then builds each outline through TryGetOutline using the view fixed at construction.
 * Elements with no bounding box in that view are skipped without error. Adding an element again
 * replaces its stored outline.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class BoundingBoxViewIntersectsService
    {
        private Document document;
        private View view;
        /// <summary>
        /// Keyed by id, so a duplicate add keeps only the latest outline; holds only elements whose
        /// box was found.
        /// </summary>
        private IDictionary<ElementId, Outline> elementIds = new Dictionary<ElementId, Outline>();

        public BoundingBoxViewIntersectsService(Document document, View view, IEnumerable<ElementId> elementIds)
        {
            this.document = document;
            this.view = view;
            if (elementIds != null)
                this.AddElementId(elementIds.ToArray());
        }
        public BoundingBoxViewIntersectsService(Document document, View view, IEnumerable<Element> element)
        {
            this.document = document;
            this.view = view;
            if (element != null)
                this.AddElement(element.ToArray());
        }
        public void AddElement(params Element[] elements)
        {
            foreach (var element in elements)
            {
                if (TryGetOutline(element, out var outline))
                {
                    this.elementIds[element.Id] = outline;
                }
            }
        }
        public void AddElementId(params ElementId[] elementIds)
        {
            foreach (var elementId in elementIds)
            {
                // An id that resolves to null is ignored, because TryGetOutline returns false for
                // a null element.
                var element = document.GetElement(elementId);
                AddElement(element);
            }
        }
        private bool TryGetOutline(Element element, out Outline outline)
        {
            outline = null;
            if (element == null)
                return false;
            // The box is taken for the stored view, so the same element can give different
            // outlines, or none, in other views.
            var boundingBoxXYZ = element.get_BoundingBox(this.view);
            if (boundingBoxXYZ != null)
            {
                outline = new Outline(boundingBoxXYZ.Min, boundingBoxXYZ.Max);
            }
            return outline != null;
        }
        /// <summary>
        /// The queried element need not be in the cache; its outline is computed the same way, and
        /// an empty array comes back when it has none.
        /// </summary>
        public ElementId[] Intersects(ElementId elementId, double tolerance = 0)
        {
            var element = document.GetElement(elementId);
            if(this.TryGetOutline(element, out var outline))
                return Intersects(outline, tolerance);
            return Array.Empty<ElementId>();
        }
        /// <summary>
        /// Scans every cached entry, and the tolerance goes to Outline.Intersects, so the cost
        /// grows with the number of elements added.
        /// </summary>
        public ElementId[] Intersects(Outline outline, double tolerance = 0)
        {
            return this.elementIds
                .Where(e => e.Value.Intersects(outline, tolerance))
                .Select(e => e.Key)
                .ToArray();
        }
        public ElementId[] Contains(XYZ point, double tolerance = 0)
        {
            return this.elementIds
                .Where(e => e.Value.Contains(point, tolerance))
                .Select(e => e.Key)
                .ToArray();
        }
    }
}
