using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// Provides methods for working with spatial outlines.
    /// </summary>
    public class OutlineService
    {
        /// <summary>
        /// Gets the outline for the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The outline.</returns>
        public Outline Get(Element element)
        {
            // A null view asks for the model bounding box. An element without one gives null, and
            // reading Min then throws.
            var bbox = element.get_BoundingBox(default);
            // Min and Max are taken without the box's Transform, so the outline is axis-aligned in
            // those coordinates.
            var outline = new Outline(bbox.Min, bbox.Max);
            return outline;
        }

        /// <summary>
        /// Determines whether the specified element contains the given point.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="point">The point.</param>
        /// <param name="tolerance">The tolerance.</param>
        /// <returns>True if the element contains the point; otherwise, false.</returns>
        public Boolean Contain(Element element, XYZ point, Double tolerance = 0d)
        {
            // The outline is rebuilt on every call and never cached, so later element changes are
            // always reflected.
            return Get(element).Contains(point, tolerance);
        }

        /// <summary>
        /// Determines whether the specified element contains the outline of another element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="elementOther">The other element.</param>
        /// <param name="tolerance">The tolerance.</param>
        /// <returns>True if the element contains the outline of the other element; otherwise, false.</returns>
        public Boolean Contain(Element element, Element elementOther, Double tolerance = 0d)
        {
            var outlineCurrent = Get(element);
            var outlineOther = Get(elementOther);
            // True only when the other element's box fits inside this one's, within the tolerance.
            return outlineCurrent.ContainsOtherOutline(outlineOther, tolerance);
        }

        /// <summary>
        /// Determines whether the specified element intersects with the outline of another element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="elementOther">The other element.</param>
        /// <param name="tolerance">The tolerance.</param>
        /// <returns>True if the element intersects with the outline of the other element; otherwise, false.</returns>
        public Boolean Intersects(Element element, Element elementOther, Double tolerance = 0d)
        {
            var outlineCurrent = Get(element);
            var outlineOther = Get(elementOther);
            return outlineCurrent.Intersects(outlineOther, tolerance);
        }
    }
}
