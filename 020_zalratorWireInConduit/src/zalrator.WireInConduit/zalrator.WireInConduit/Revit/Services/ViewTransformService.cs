/*
 * Converts points between model space and a view's crop-box coordinate system, and measures an
 * element's bounding box in a view.
 */
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ViewTransformService
    {
        /// <summary>
        /// With the origin set to zero, only the crop box's axes are applied, so the point is
        /// treated as a direction. ScaleBasis then multiplies by the view scale. At scale 100, the
        /// local point (1,0,0) becomes 100 times the view's first axis in model space.
        /// </summary>
        public XYZ OfPointWithScale(View view, XYZ location)
        {
            var transform = view.CropBox.Transform;
            transform.Origin = new XYZ(0, 0, 0);
            return transform.ScaleBasis(view.Scale).OfPoint(location);
        }

        /// <summary>
        /// Same as OfPointWithScale, but with scale 1, so only the rotation into model axes is
        /// applied.
        /// </summary>
        public XYZ OfPoint(View view, XYZ location)
        {
            var transform = view.CropBox.Transform;
            transform.Origin = new XYZ(0, 0, 0);
            return transform.ScaleBasis(1).OfPoint(location);
        }
        /// <summary>
        /// Uses the full inverse, including the origin, to map a model point into the view's
        /// crop-box coordinates.
        /// </summary>
        public XYZ InverseOfPoint(View view, XYZ location)
        {
            return view.CropBox.Transform.Inverse.OfPoint(location);
        }

        /// <summary>
        /// Gives the width, depth and height of the element's box in that view as a vector (Max
        /// minus Min).
        /// </summary>
        public XYZ GetBoxXYZ(View view, Element element)
        {
            var boundingBoxXYZ = GetBoundingBoxXYZ(view, element);
            return boundingBoxXYZ.Max - boundingBoxXYZ.Min;
        }

        public BoundingBoxXYZ GetBoundingBoxXYZ(View view, Element element)
        {
            return element.get_BoundingBox(view);
        }
    }
}
