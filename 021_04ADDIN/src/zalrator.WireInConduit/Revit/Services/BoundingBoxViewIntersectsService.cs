/*
 * Caches view-specific bounding boxes of chosen elements so that repeated overlap and point
 * queries reuse them. Outlines come from each element's bounding box in the one view given to the
 * constructor and are stored by element id. Every query scans the whole cache linearly. Elements
 * can be added after construction, and queries see whatever has been added so far.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class BoundingBoxViewIntersectsService
    {
        Document document;
        View view;
        /// <summary>
        /// Holds one outline per element id; adding an element again replaces its earlier outline.
        /// </summary>
        IDictionary<ElementId, Outline> outlines = new Dictionary<ElementId, Outline>();

        public BoundingBoxViewIntersectsService(Document document, View view, IEnumerable<ElementId> elementIds)
        {
            this.document = document;
            this.view = view;
            // A null sequence yields an empty cache rather than an exception.
            if(elementIds is not null)
                AddElementId(elementIds.ToArray());
        }

        public BoundingBoxViewIntersectsService(Document document, View view, IEnumerable<Element> element)
        {
            this.document = document;
            this.view = view;
            if (element is not null)
                AddElement(element.ToArray());
        }

        public void AddElement(params Element[] elements)
        {
            foreach (var element in elements) 
            {
                // Elements with no box in this view are not cached, so they never appear in query
                // results.
                if(TryGetOutline(element, out var outline))
                    outlines[element.Id] = outline;
            }
        }

        public void AddElementId(params ElementId[] elementIds)
        {
            foreach (var elementId in elementIds)
            {
                // Ids that resolve to no element give null, which TryGetOutline rejects.
                var element = document.GetElement(elementId);
                AddElement(element);
            }
        }

        bool TryGetOutline(Element element, out Outline outline)
        {
            outline = null;
            if (element is null) return false;
            var boundingBox = element.get_BoundingBox (view);
            if(boundingBox is not null)
                outline = new Outline(boundingBox.Min, boundingBox.Max);
            return outline is not null;
        }

        public ElementId[] Intersects(ElementId elementId, double tolerance = 0)
        {
            // The queried element need not be cached. If it is, its own id appears in the result,
            // since its outline overlaps itself.
            var element = document.GetElement(elementId);
            if (TryGetOutline(element, out var outline))
            {
                return Intersects(outline, tolerance);
            }
            return System.Array.Empty<ElementId>();
        }

        public ElementId[] Intersects(Outline outline, double tolerance = 0)
        {
            return outlines
                .Where(e => e.Value.Intersects(outline, tolerance))
                .Select(e => e.Key)
                .ToArray();
        }

        /// <summary>
        /// Returns the ids of cached outlines that contain the point, with the tolerance passed to
        /// Outline.Contains.
        /// </summary>
        public ElementId[] Contains(XYZ point, double tolerance = 0)
        {
            return outlines
                .Where(e => e.Value.Contains(point, tolerance))
                .Select(e => e.Key)
                .ToArray();
        }
    }
}
