using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// OutlineService
    /// </summary>
    public class OutlineService
    {
        /// <summary>
        /// Return outline of element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public Outline Get(Element element)
        {
            // A null view asks for the model-space box; elements without one leave boundingBox
            // null.
            var boundingBox = element.get_BoundingBox(null);
            return new Outline(boundingBox.Min, boundingBox.Max);
        }

        /// <summary>
        /// Outline contain point
        /// </summary>
        /// <param name="element"></param>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public bool Contain(Element element, XYZ point, double tolerance = 0)
        {
            // Tolerance widens the box on every side, so a point just outside can still count.
            return Get(element).Contains(point, tolerance);
        }
        /// <summary>
        /// Outline contain element
        /// </summary>
        /// <param name="element"></param>
        /// <param name="elementOther"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public bool Contain(Element element, Element elementOther, double tolerance = 0)
        {
            var outline = Get(element);
            var outlineOther = Get(elementOther);
            // True only if the first element's box encloses the other's box.
            return outline.ContainsOtherOutline(outlineOther, tolerance);
        }

        /// <summary>
        /// Outline intersects element
        /// </summary>
        /// <param name="element"></param>
        /// <param name="elementOther"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public bool Intersects(Element element, Element elementOther, double tolerance = 0)
        {
            var outline = Get(element);
            var outlineOther = Get(elementOther);
            // Compares axis-aligned boxes, so two elements can count as intersecting while their
            // geometry does not touch.
            return outline.Intersects(outlineOther, tolerance);
        }
    }
}
